/*
 * On first access, lazily creates a GameObject named after T and adds T to it; unlike
 * DDOLSingleton, it does not call DontDestroyOnLoad.
 */
using UnityEngine;

/// <summary>
/// 单例组件：挂在以类型命名的 GameObject 上（SDK 回调按名字找到 GameSdkManager）
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return instance;
        }
    }
}

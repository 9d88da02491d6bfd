/*
 * On first access, lazily creates a GameObject named after T, marks it to survive scene loads and
 * adds T as the one instance.
 */
using UnityEngine;

/// <summary>
/// 切换场景不销毁的单例组件
/// </summary>
public class DDOLSingleton<T> : MonoBehaviour where T : DDOLSingleton<T>
{
    protected static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                instance = go.AddComponent<T>();
            }
            return instance;
        }
    }
}

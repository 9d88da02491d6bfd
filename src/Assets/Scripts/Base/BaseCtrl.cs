/*
 * Base for plain-class controllers that wrap a GameObject. The constructor stores the object and
 * its transform and then calls Start, so an override of Start runs before the subclass constructor
 * body. Destroy routes to the overridable OnDestroy.
 */
using UnityEngine;

/// <summary>
/// 实例控制器基类（由 GameEntityManager 驱动）
/// </summary>
public class BaseCtrl
{
    public GameObject gameobject;

    public Transform transform;

    public BaseCtrl(GameObject _go)
    {
        gameobject = _go;
        transform = _go.transform;
        Start();
    }

    protected virtual void Start() { }

    public virtual void Update() { }

    public virtual void FixedUpdate() { }

    public virtual void LateUpdate() { }

    public virtual void OnPause() { }

    public virtual void OnContinue() { }

    public virtual void SetPosition(Vector3 _pos) { }

    public virtual void SetLocalPosition(Vector3 _pos) { }

    protected virtual void OnDestroy() { }

    /// <summary>
    /// 回收实例
    /// </summary>
    public void Destroy()
    {
        OnDestroy();
    }
}

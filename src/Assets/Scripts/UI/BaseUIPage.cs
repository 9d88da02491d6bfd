/*
 * Base for UI pages driven by UIManager. Load instantiates the prefab from Resources under the
 * given root, names it after the page type and calls Awake once. Show activates the page, moves it
 * in front of its siblings and calls Start on every showing. Hide only deactivates it. isShow
 * reads the object's own active flag, so a page counts as shown even while a parent is inactive.
 */
using System;
using UnityEngine;

/// <summary>
/// 界面基类：UIManager 加载预制、调用生命周期
/// </summary>
public abstract class BaseUIPage
{
    public UIPageType type;
    public UIPageMode mode;
    public UIPageCollider collider;

    public GameObject gameobject;
    public Transform transform;
    /// <summary>
    /// UIManager.ShowPage sets this before each Show, so Start can read the value passed for that
    /// showing.
    /// </summary>
    public object data;

    public bool isShow
    {
        get { return gameobject != null && gameobject.activeSelf; }
    }

    protected BaseUIPage(UIPageType _type, UIPageMode _mode, UIPageCollider _collider)
    {
        type = _type;
        mode = _mode;
        collider = _collider;
    }

    /// <summary>
    /// 预制路径
    /// </summary>
    protected abstract string PrefabPathName();

    /// <summary>
    /// 加载预制并调用 Awake（每个界面一次）
    /// </summary>
    public void Load(Transform _root)
    {
        gameobject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(PrefabPathName()), _root);
        gameobject.name = GetType().Name;
        transform = gameobject.transform;
        Awake();
    }

    /// <summary>
    /// 显示界面并调用 Start（每次显示）
    /// </summary>
    public void Show()
    {
        gameobject.SetActive(true);
        // The last sibling draws above the other pages under the same root.
        transform.SetAsLastSibling();
        Start();
    }

    protected virtual void Awake() { }

    protected virtual void Start() { }

    public virtual void Update() { }

    public virtual void Refresh() { }

    public virtual void Hide()
    {
        gameobject.SetActive(false);
    }

    /// <summary>
    /// 被其他界面覆盖
    /// </summary>
    public virtual void OnMask() { }

    /// <summary>
    /// 覆盖的界面关闭，重新露出
    /// </summary>
    public virtual void OnEmerge() { }

    public void Destroyed()
    {
        OnDestroy();
    }

    protected virtual void OnDestroy() { }

    protected void RunAnimation(GameObject _target, string _clip, Action _action)
    {
        _target.GetComponent<UIAnimator>().RunAnimation(_clip, _action);
    }

    protected void RunAnimation(Transform _target, string _clip, Action _action = null)
    {
        RunAnimation(_target.gameObject, _clip, _action);
    }

    protected void SetTargetActive(GameObject _target, bool _active)
    {
        _target.SetActive(_active);
    }

    protected static void Destroy(UnityEngine.Object _obj)
    {
        UnityEngine.Object.Destroy(_obj);
    }
}

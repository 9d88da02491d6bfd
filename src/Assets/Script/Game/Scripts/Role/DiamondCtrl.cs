using System;
using UnityEngine;

/// <summary>
/// 钻石控制体
/// </summary>
public class DiamondCtrl : BaseCtrl, IUIAnimator
{
    /// <summary>UI动画体</summary>
    UIAnimator uIAnimator;

    #region 构造函数

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="_go"></param>
    public DiamondCtrl(GameObject _go) : base(_go)
    {
        // The prefab must carry a UIAnimator, because RunAnimation calls it without a null check.
        uIAnimator = transform.GetComponent<UIAnimator>();
    }
    #endregion

    /// <summary>
    /// 播放动画
    /// </summary>
    public void RunAnimation(string _name, Action _action = null)
    {
        uIAnimator.RunAnimation(_name, _action);
    }

    /// <summary>
    /// 生命周期结束
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The object returns to the pool after base cleanup.
        GamePoolManager.RecoverDiamond(gameobject);
    }
}

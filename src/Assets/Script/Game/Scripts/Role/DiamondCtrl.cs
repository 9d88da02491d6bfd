using System;
using UnityEngine;

/// <summary>
/// 비寧瞳빻역辜
/// </summary>
public class DiamondCtrl : BaseCtrl, IUIAnimator
{
    /// <summary>UI땐뻣諒</summary>
    UIAnimator uIAnimator;

    #region 뭐芚변鑒

    /// <summary>
    /// 뭐芚변鑒
    /// </summary>
    /// <param name="_go"></param>
    public DiamondCtrl(GameObject _go) : base(_go)
    {
        uIAnimator = transform.GetComponent<UIAnimator>();
    }
    #endregion

    /// <summary>
    /// 꾸鱗땐뻣
    /// </summary>
    public void RunAnimation(string _name, Action _action = null)
    {
        uIAnimator.RunAnimation(_name, _action);
    }

    /// <summary>
    /// 粥츤暠속콘鯤소
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        GamePoolManager.RecoverDiamond(gameobject);
    }
}

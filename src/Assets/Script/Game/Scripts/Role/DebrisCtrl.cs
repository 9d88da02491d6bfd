/*
 * Wraps a debris object that shows a count in its Text_Num child, plays UIAnimator clips on
 * request, and returns its GameObject to GamePoolManager when destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 碎片控制体
/// </summary>
public class DebrisCtrl : BaseCtrl, IUIAnimator
{
    /// <summary>UI动画体</summary>
    UIAnimator uIAnimator;

    /// <summary>数字文本</summary>
    Text numberText;

    /// <summary>数量</summary>
    public int Count { get; set; }

    #region 构造函数

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="_go"></param>
    public DebrisCtrl(GameObject _go, int _nCount) : base(_go)
    {
        uIAnimator = transform.GetComponent<UIAnimator>();
        numberText = transform.Find("Text_Num").GetComponent<Text>();

        Count = _nCount;

        // The label is written only here, so later changes to Count do not show on screen.
        numberText.text = Count.ToString();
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

        GamePoolManager.RecoverDebris(gameobject);
    }
}

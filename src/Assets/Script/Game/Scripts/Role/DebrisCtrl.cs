using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 役猶痰諾諒녜
/// </summary>
public class DebrisCtrl : BaseCtrl, IUIAnimator
{
    /// <summary>UI땐뻣諒</summary>
    UIAnimator uIAnimator;

    /// <summary>鑒俚커눔</summary>
    Text numberText;

    /// <summary>鑒俚</summary>
    public int Count { get; set; }

    #region 뭐芚변鑒

    /// <summary>
    /// 뭐芚변鑒
    /// </summary>
    /// <param name="_go"></param>
    public DebrisCtrl(GameObject _go, int _nCount) : base(_go)
    {
        uIAnimator = transform.GetComponent<UIAnimator>();
        numberText = transform.Find("Text_Num").GetComponent<Text>();

        Count = _nCount;

        numberText.text = Count.ToString();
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

        GamePoolManager.RecoverDebris(gameobject);
    }
}

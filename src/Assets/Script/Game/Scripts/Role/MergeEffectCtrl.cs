using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 브쵱昑鑒
/// </summary>
public class MergeEffectCtrl : BaseCtrl, IUIAnimator
{
    /// <summary>暠뎠暠暠暠暠暠暠暠暠暠</summary>
    Image image;

    /// <summary>UI땐뻣諒</summary>
    UIAnimator uIAnimator;

    #region 뭐芚변鑒

    /// <summary>
    /// 뭐芚변鑒
    /// </summary>
    /// <param name="_go"></param>
    public MergeEffectCtrl(GameObject _go, int _num) : base(_go)
    {
        uIAnimator = transform.GetComponent<UIAnimator>();
        image = transform.GetComponent<Image>();

        image.sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite(GameData.SkinIndex.ToString(), string.Format("Num_{0}", _num.ToString("00")));
    }
    #endregion

    /// <summary>
    /// 꾸鱗땐뻣
    /// </summary>
    public void RunAnimation(string _name, Action _action = null)
    {
        uIAnimator.RunAnimation(_name, () =>
        {
            if (_action != null)
            {
                _action();
            }
            Singletion<GameEntityManager>.Instance.RecoveryMergeEffect(this);
        });
    }

    /// <summary>
    /// 粥츤暠속콘鯤소
    /// </summary>
    protected override void OnDestroy()
    {
        GamePoolManager.RecoverMergeEffect(gameobject);
    }
}

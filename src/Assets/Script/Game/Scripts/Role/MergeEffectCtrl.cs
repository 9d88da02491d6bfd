/*
 * Shows a number sprite from the current skin and plays one UIAnimator clip, after which the
 * effect recovers itself through GameEntityManager. OnDestroy then returns its GameObject to the
 * pool.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 合成数字特效
/// </summary>
public class MergeEffectCtrl : BaseCtrl, IUIAnimator
{
    /// <summary>图片</summary>
    Image image;

    /// <summary>UI动画体</summary>
    UIAnimator uIAnimator;

    #region 构造函数

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="_go"></param>
    public MergeEffectCtrl(GameObject _go, int _num) : base(_go)
    {
        uIAnimator = transform.GetComponent<UIAnimator>();
        image = transform.GetComponent<Image>();

        // The sprite name pads the number to two digits, so 7 becomes Num_07.
        image.sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite(GameData.SkinIndex.ToString(), string.Format("Num_{0}", _num.ToString("00")));
    }
    #endregion

    /// <summary>
    /// 播放动画，结束后回收
    /// </summary>
    public void RunAnimation(string _name, Action _action = null)
    {
        // The caller's callback runs before recovery, so it still sees a live effect. Every
        // RunAnimation call ends in a recovery.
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
    /// 生命周期结束
    /// </summary>
    protected override void OnDestroy()
    {
        GamePoolManager.RecoverMergeEffect(gameobject);
    }
}

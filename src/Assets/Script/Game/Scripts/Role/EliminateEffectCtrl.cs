/*
 * Drives an elimination effect that lives for a fixed 0.9 seconds. Start sets a timer bound to the
 * GameObject, the timer asks GameEntityManager to recover the effect, and OnDestroy returns the
 * object to the eliminate pool.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 消除特效控制体
/// </summary>
public class EliminateEffectCtrl : BaseCtrl
{
    /// <summary>消除时间</summary>
    public const float EliminateTime = 0.9f;

    /// <summary>图片</summary>
    Image image;

    /// <summary>UI动画体</summary>
    UIAnimator uIAnimator;

    #region 构造函数

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="_go"></param>
    public EliminateEffectCtrl(GameObject _go) : base(_go)
    {
    }
    #endregion

    /// <summary>
    /// 生命周期开始（计时后回收）
    /// </summary>
    protected override void Start()
    {
        base.Start();
        var timeReckon = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject); ;
        timeReckon.StartTimerForSecond(EliminateTime, () =>
        {
            Singletion<GameEntityManager>.Instance.RecoveryEliminate(this);
        });
    }

    /// <summary>
    /// 生命周期结束
    /// </summary>
    protected override void OnDestroy()
    {
        // Pools the GameObject without calling base.OnDestroy.
        GamePoolManager.RecoverEliminate(gameobject);
    }
}

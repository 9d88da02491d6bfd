using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 句茶뤼훙
/// </summary>
public class EliminateEffectCtrl : BaseCtrl
{
    /// <summary>句茶珂쇌</summary>
    public const float EliminateTime = 0.9f;

    /// <summary>图片</summary>
    Image image;

    /// <summary>UI动画体</summary>
    UIAnimator uIAnimator;

    #region 뭐芚변鑒

    /// <summary>
    /// 뭐芚변鑒
    /// </summary>
    /// <param name="_go"></param>
    public EliminateEffectCtrl(GameObject _go) : base(_go)
    {
    }
    #endregion

    /// <summary>
    /// Start橄昑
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
    /// 粥츤암鑒
    /// </summary>
    protected override void OnDestroy()
    {
        GamePoolManager.RecoverEliminate(gameobject);
    }
}

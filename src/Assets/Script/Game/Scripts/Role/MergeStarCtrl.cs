/*
 * Runs a four-star burst. RunAnimation replays Init, and in its callback it staggers the four
 * child images 0.15 seconds apart. Each star grows and fades in, then shrinks, partly fades and
 * flies to the effect frame. The last star's finish recovers the whole effect and runs the
 * caller's callback. A separate timer reparents the object under the effect frame after 0.75
 * seconds, and OnDestroy returns the GameObject to GamePoolManager.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 合成星星特效控制体
/// </summary>
public class MergeStarCtrl : BaseCtrl
{
    /// <summary>出现时间</summary>
    public const float AppearTimes = 0.3f;

    /// <summary>出现间隔</summary>
    public const float AppearInterval = 0.15f;

    /// <summary>消失时间</summary>
    public const float DisappearTimes = 0.5f;

    /// <summary>UI动画体</summary>
    UIAnimator uIAnimator;

    /// <summary>图片</summary>
    Image image01;

    /// <summary>图片</summary>
    Image image02;

    /// <summary>图片</summary>
    Image image03;

    /// <summary>图片</summary>
    Image image04;

    /// <summary>特效父节点</summary>
    Transform effectFrame;

    #region 构造函数

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="_go"></param>
    public MergeStarCtrl(GameObject _go, Transform _effectFrame) : base(_go)
    {
        uIAnimator = transform.GetComponent<UIAnimator>();
        // Expects at least four children, each with an Image and, for AppearAnimation, a
        // CanvasGroup.
        image01 = transform.GetChild(0).GetComponent<Image>();
        image02 = transform.GetChild(1).GetComponent<Image>();
        image03 = transform.GetChild(2).GetComponent<Image>();
        image04 = transform.GetChild(3).GetComponent<Image>();
        effectFrame = _effectFrame;

        uIAnimator.RunAnimation("Init", null);
    }
    #endregion

    /// <summary>
    /// 播放动画
    /// </summary>
    public void RunAnimation(System.Action _action = null)
    {
        uIAnimator.RunAnimation("Init", () =>
        {
            Image starImage = image01;

            // Each star's delay is AppearInterval times its index: 0, 0.15, 0.3 and 0.45 seconds.
            for (int i = 0; i < 4; i++)
            {
                switch (i)
                {
                    case 0:
                        starImage = image01;
                        break;
                    case 1:
                        starImage = image02;
                        break;
                    case 2:
                        starImage = image03;
                        break;
                    case 3:
                        starImage = image04;
                        break;
                }
                // Only the last star carries the callback. It has the largest delay and the same
                // durations as the others, so it finishes last, about 0.45 + 0.3 + 0.5 = 1.25
                // seconds after Init ends.
                if (i == 3)
                {
                    AppearAnimation(starImage, AppearInterval * i, () =>
                    {
                        Singletion<GameEntityManager>.Instance.RecoveryEntity(this);

                        if (_action != null)
                        {
                            _action();
                        }
                    });
                }
                else
                {
                    AppearAnimation(starImage, AppearInterval * i);
                }
            }
        });

        // This timer starts at once, not after Init, and borrows MergeItemCtrl.CurveMove (0.75
        // seconds) as its delay.
        var timeReckon = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject);
        timeReckon.StartTimerForSecond(MergeItemCtrl.CurveMove, () => {
            transform.SetParent(effectFrame);
        });
    }

    /// <summary>
    /// 单个图片的出现动画
    /// </summary>
    /// <param name="_image"></param>
    void AppearAnimation(Image _image, float _delayTimes, System.Action _action = null)
    {
        var timeReckon = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(_image.gameObject);
        timeReckon.StartTimerForSecond(_delayTimes, () => {
            // The timer is bound to the star image's GameObject. First the image scales to one and
            // fades alpha to 1 over 0.3 seconds. Then it scales to (0.3, 0.3, 1), fades alpha to
            // 0.5 and moves to effectFrame's world position over 0.5 seconds.
            _image.transform.DOScale(Vector3.one, AppearTimes);
            _image.GetComponent<CanvasGroup>().DOFade(1, AppearTimes).onComplete = () =>
            {
                _image.transform.DOScale(new Vector3(AppearTimes, AppearTimes, 1), DisappearTimes);
                _image.GetComponent<CanvasGroup>().DOFade(DisappearTimes, DisappearTimes);
                // The move's completion, not the scale or fade, triggers the callback.
                _image.transform.DOMove(effectFrame.position, DisappearTimes).onComplete = () =>
                {
                    if (_action != null)
                    {
                        _action();
                    }
                };
            };
        });
    }

    /// <summary>
    /// 生命周期结束
    /// </summary>
    protected override void OnDestroy()
    {
        GamePoolManager.RecoverMergeStar(gameobject);
    }
}

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 브쵱뚜箕昑鑒
/// </summary>
public class MergeStarCtrl : BaseCtrl
{
    /// <summary>遼렛珂쇌</summary>
    public const float AppearTimes = 0.3f;

    /// <summary>뚝던꼇珂변鑒</summary>
    public const float AppearInterval = 0.15f;

    /// <summary>句茶珂쇌</summary>
    public const float DisappearTimes = 0.5f;

    /// <summary>UI땐뻣諒</summary>
    UIAnimator uIAnimator;

    /// <summary>暠뎠</summary>
    Image image01;

    /// <summary>暠뎠</summary>
    Image image02;

    /// <summary>暠뎠</summary>
    Image image03;

    /// <summary>暠뎠</summary>
    Image image04;

    /// <summary>뫘홉昑鑒눔暠</summary>
    Transform effectFrame;

    #region 뭐芚변鑒

    /// <summary>
    /// 뭐芚변鑒
    /// </summary>
    /// <param name="_go"></param>
    public MergeStarCtrl(GameObject _go, Transform _effectFrame) : base(_go)
    {
        uIAnimator = transform.GetComponent<UIAnimator>();
        image01 = transform.GetChild(0).GetComponent<Image>();
        image02 = transform.GetChild(1).GetComponent<Image>();
        image03 = transform.GetChild(2).GetComponent<Image>();
        image04 = transform.GetChild(3).GetComponent<Image>();
        effectFrame = _effectFrame;

        uIAnimator.RunAnimation("Init", null);
    }
    #endregion

    /// <summary>
    /// 꾸鱗땐뻣
    /// </summary>
    public void RunAnimation(System.Action _action = null)
    {
        uIAnimator.RunAnimation("Init", () =>
        {
            Image temp = image01;

            for (int i = 0; i < 4; i++)
            {
                switch (i)
                {
                    case 0:
                        temp = image01;
                        break;
                    case 1:
                        temp = image02;
                        break;
                    case 2:
                        temp = image03;
                        break;
                    case 3:
                        temp = image04;
                        break;
                }
                if (i == 3)
                {
                    AppearAnimation(temp, AppearInterval * i, () =>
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
                    AppearAnimation(temp, AppearInterval * i);
                }
            }
        });

        var timeReckon = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject);
        timeReckon.StartTimerForSecond(MergeItemCtrl.CurveMove, () => {
            transform.SetParent(effectFrame);
        });
    }

    /// <summary>
    /// 角孺寧몸暠뎠돨땐뻣
    /// </summary>
    /// <param name="_image"></param>
    void AppearAnimation(Image _image, float _delayTimes, System.Action _action = null)
    {
        var timeReckon = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(_image.gameObject);
        timeReckon.StartTimerForSecond(_delayTimes, () => {
            _image.transform.DOScale(Vector3.one, AppearTimes);
            _image.GetComponent<CanvasGroup>().DOFade(1, AppearTimes).onComplete = () =>
            {
                _image.transform.DOScale(new Vector3(AppearTimes, AppearTimes, 1), DisappearTimes);
                _image.GetComponent<CanvasGroup>().DOFade(DisappearTimes, DisappearTimes);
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
    /// 粥츤暠속콘鯤소
    /// </summary>
    protected override void OnDestroy()
    {
        GamePoolManager.RecoverMergeStar(gameobject);
    }
}

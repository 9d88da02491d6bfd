/*
 * Plays a diamond reward animation and then refreshes the displayed token balance from the saved
 * value. The int held in the page data selects the form: type 1 flies one diamond to the top-right
 * counter and closes when it lands. Any other value flies four staggered diamonds on timers and
 * closes after a fixed delay. In both cases GameData.GameToken is reloaded from the "PlayerToken"
 * preference, and the old balance is passed to SetCurToken.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class UIGameReward : BaseUIPage
{
    public Transform diamondTrans;
    public const float DiamondAppterTime = 0.5f;
    public const float DiamondMoveTime = 0.5f;
    public const float DiamondDelayTime = 0.1f;
    public UIGameReward() : base(UIPageType.Normal, UIPageMode.NeedBack, UIPageCollider.None)
    {
    }
    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameReward";
    }

    protected override void Awake()
    {
        base.Awake();
        diamondTrans = transform.Find("Anchors_UpRight/Diamond");
    }
    protected override void Start()
    {
        base.Start();
        // The page data chooses the animation: 1 for a single diamond, and any other value for the
        // four-diamond burst.
        int type = (int)data;
        if(type == 1)
        {
            DiamondCtrl diamondCtrl = Singletion<GameEntityManager>.Instance.CreateDiamond(transform, transform.position);
            diamondCtrl.RunAnimation("Appear", () =>
            {
                diamondCtrl.transform.DOMove(diamondTrans.position, DiamondMoveTime)
                .OnComplete(() =>
                {
                    //货币动画
                    int curToken = GameData.GameToken;
                    // The balance is reloaded from the saved "PlayerToken" value, so that value
                    // must already hold the new total when the diamond lands.
                    GameData.GameToken = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("PlayerToken");
                    Singletion<GameManager>.Instance.SetCurToken(curToken);
                    Singletion<GameEntityManager>.Instance.RecoveryDiamond(diamondCtrl);
                    UIManager.Instance.ClosePage(this);
                });
            });

        }
        else
        {
            // The diamonds start 0.1 s apart, at 0, 0.1, 0.2 and 0.3 s, and each one is recycled
            // when its flight ends.
            for(int i = 0; i < 4; i++)
            {
                DiamondCtrl diamondCtrl = Singletion<GameEntityManager>.Instance.CreateDiamond(transform, transform.position);
                TimeReckon tr = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(diamondCtrl.gameobject);
                tr.StartTimerForSecond(i*DiamondDelayTime,()=> {
                    diamondCtrl.RunAnimation("Appear", () =>
                    {
                        diamondCtrl.transform.DOMove(diamondTrans.position, DiamondMoveTime)
                        .OnComplete(() =>
                        {
                            Singletion<GameEntityManager>.Instance.RecoveryDiamond(diamondCtrl);
                        });
                    });
                });

            }

            // After 1 s the balance is refreshed, whether or not every diamond has landed yet.
            TimeReckon reckonAddToken = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject);
            reckonAddToken.StartTimerForSecond(1, () => {
                int curToken = GameData.GameToken;
                GameData.GameToken = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("PlayerToken");
                Singletion<GameManager>.Instance.SetCurToken(curToken);
            });


            // The page closes after 1.4 s on a separate timer, not when the last tween finishes.
            TimeReckon tr2 = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject);
            tr2.StartTimerForSecond(1.4f, () =>
            {
                UIManager.Instance.ClosePage(this);
            });

        }
    }
}

/*
 * Shows a brief game-target page at the start of a round. Awake finds the two target panels and
 * the challenge panel's image and texts, which Start then uses. Start shows the normal panel or
 * fills and shows the challenge panel, depending on the game manager's game type. It then starts a
 * timer that closes the page after DealyTime seconds.
 */
using UnityEngine;using LitJson;
using UnityEngine.UI;
using DG.Tweening;

public class UIGameTarget : BaseUIPage
{
    // 进场的延时时间
    public const float DealyTime = 0.7f;
    private Transform normalTarget;
    private Transform challengeTarget;
    private Image targetImage;
    private Text taskDesText;
    private Text numberValueText;


    public UIGameTarget() : base(UIPageType.Normal, UIPageMode.NeedBack, UIPageCollider.None)
    {
    }

    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameTarget";
    }

    protected override void Awake()
    {
        base.Awake();
        normalTarget = transform.Find("Image_NormalTarget");
        challengeTarget = transform.Find("Image_ChallengeTarget");
        targetImage = transform.Find("Image_ChallengeTarget/Image_NumBox").GetComponent<Image>();
        taskDesText = transform.Find("Image_ChallengeTarget/Text_Target").GetComponent<Text>();
        numberValueText = transform.Find("Image_ChallengeTarget/Text_TargetNum").GetComponent<Text>();
    }

    protected override void Start()
    {
        base.Start();
        // Both panels are hidden first, so a game type other than Normal or Challenge leaves
        // neither visible.
        TestExtend.SetActive(normalTarget, false);
        TestExtend.SetActive(challengeTarget, false);
        if (Singletion<GameManager>.Instance.gameType == GameType.Normal)
        {

            TestExtend.SetActive(normalTarget, true);
        }
        else if (Singletion<GameManager>.Instance.gameType == GameType.Challenge)
        {
            TestExtend.SetActive(challengeTarget, true);
            // The "00" format pads the target to two digits, so a challenge target of 7 asks for
            // sprite "Num_07" under the current skin index.
            targetImage.sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite(GameData.SkinIndex.ToString(), string.Format("Num_{0}", Singletion<GameManager>.Instance.challengeTarget.ToString("00")));
            // EnTargetDes is used as a format string whose {0}, {1} and {2} take OperationUp,
            // BoxNum and BoxValue in that order.
            taskDesText.text = string.Format(GameStaticDataManager.GetChallengeDataBaseIndex(Singletion<GameManager>.Instance.challengeIndex).EnTargetDes,
                GameStaticDataManager.GetChallengeDataBaseIndex(Singletion<GameManager>.Instance.challengeIndex).OperationUp,
            GameStaticDataManager.GetChallengeDataBaseIndex(Singletion<GameManager>.Instance.challengeIndex).BoxNum,
            GameStaticDataManager.GetChallengeDataBaseIndex(Singletion<GameManager>.Instance.challengeIndex).BoxValue);
            // Shows progress as reached over required, for example "3/5".
            numberValueText.text = string.Format("{0}/{1}", Singletion<GameManager>.Instance.challengeReachCount, Singletion<GameManager>.Instance.challengeCondition);
        }
        TimeReckon timeReckon = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject);
        // The page closes itself after 0.7 seconds in every game type.
        timeReckon.StartTimerForSecond(DealyTime, () =>
        {
            UIManager.Instance.ClosePage(this);
        });

    }


}

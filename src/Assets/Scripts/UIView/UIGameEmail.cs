/*
 * Shows the player's pending mail as a list of reward rows and lets them claim every reward at
 * once. Awake caches child objects and wires the buttons, and Start shows the current token count
 * and builds the list from GameManager's mailList. Claiming posts the player's identity to the
 * server. On success, the summed reward is written to the saved PlayerToken first. SetToken then
 * plays the diamond flight and reloads GameData.GameToken from prefs a second later, and the mail
 * list is cleared and redrawn.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIGameEmail : BaseUIPage
{
    public const float DiamondAppterTime = 0.5f;
    public const float DiamondMoveTime = 0.5f;
    public const float DiamondDelayTime = 0.1f;
    private Button backBtn;
    private Button receiveBtn;
    private Text tokenText;
    private Transform contentTrans;
    private Transform tokenPos;
    private GameObject mailPre;
    private GameObject noMail;

    /// <summary>
    /// Opened as a normal page that takes part in back navigation, with no collider.
    /// </summary>
    public UIGameEmail() : base(UIPageType.Normal, UIPageMode.NeedBack, UIPageCollider.None)
    {

    }

    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameEmail";
    }
    protected override void Awake()
    {
        backBtn = transform.Find("Static_Image_Bg/Button_Close").GetComponent<Button>();
        backBtn.onClick.AddListener(delegate ()
        {
            //关闭界面
			//播放音效
            TestExtend.PlayAudio(transform);
            UIManager.Instance.ClosePage(this);
        });

        receiveBtn = transform.Find("Button_Get").GetComponent<Button>();
        receiveBtn.onClick.AddListener(delegate ()
        {
            //领取
			//播放音效
            TestExtend.PlayAudio(receiveBtn);

            WWWForm form = new WWWForm();
            form.AddField("identity", GameData.ID);
            // The callback runs when the request finishes; a failed request returns early, so the
            // mails stay in the list and can be claimed again.
            DDOLSingleton<HttpTaskHelper>.Instance.Http(GameStaticData.ServerUrl + "?cmd=center.receive", form, delegate (bool _success, WWW www) {
                if (_success==false)
                {
                    return;
                }
                // Sums the reward of every mail, e.g. mails worth 5 and 10 give 15; ToArray
                // iterates a snapshot of the list.
                int rewardCount = 0;
                foreach (MailInfo _email in Singletion<GameManager>.Instance.mailList.ToArray())
                {
                    rewardCount += _email.rewardCount;
                }

                //保存Token
                Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerToken", GameData.GameToken + rewardCount);
                //界面表现
                SetToken(rewardCount);
                //清空邮件记录
                Singletion<GameManager>.Instance.mailList.Clear();
                // Redraws with the now empty list, which hides the receive button and shows the
                // no-mail text.
                SetMailInfo();
            });
        });

        mailPre = transform.Find("Static_Image_Bg/Email").gameObject;
        
        contentTrans = transform.Find("Static_Image_Bg/Scroll View/Grid");
        
        tokenText = transform.Find("Anchors_UpRight/Diamond/Text_Num").GetComponent<Text>();
        
        tokenPos = transform.Find("Anchors_UpRight/TokenPos");
        
        noMail = transform.Find("Static_Image_Bg/Text_NoEmail").gameObject;
    }

    protected override void Start()
    {
        tokenText.text = GameData.GameToken.ToString();
        SetMailInfo();
    }

    private void SetMailInfo()
    {
        // The receive button appears only when at least one mail exists; the no-mail label covers
        // the empty case.
        TestExtend.SetActive(receiveBtn, Singletion<GameManager>.Instance.mailList.Count > 0);
        noMail.SetActive(Singletion<GameManager>.Instance.mailList.Count <= 0);
        // Old rows are destroyed before new ones are added, so a redraw does not duplicate
        // entries.
        ClearMail();
        //设置邮件信息
        for (int index = 0; index < Singletion<GameManager>.Instance.mailList.Count; index++)
        {
            MailInfo emailInfo = Singletion<GameManager>.Instance.mailList[index];
            // Each row is cloned from the mailPre template under the scroll grid and activated
            // explicitly below, so it shows even if the template object is kept hidden.
            GameObject mail = Object.Instantiate(mailPre, contentTrans);
            Text rewardCountText = mail.transform.Find("Item/Text_Num").GetComponent<Text>();
            Text emailInfoText = mail.transform.Find("Text_Email").GetComponent<Text>();
            rewardCountText.text = string.Format("x{0}",emailInfo.rewardCount.ToString());
            emailInfoText.text = emailInfo.des;
			mail.SetActive(true);
        }
    }

    private void ClearMail()
    {
        // Walks the children from last to first while destroying them; Destroy itself takes effect
        // at the end of the frame.
        for (int i = contentTrans.childCount - 1; i >= 0; i--)
        {
            Object.Destroy(contentTrans.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Spawns four diamonds at the page position and flies them to tokenPos, each one started 0.1 s
    /// after the previous, then returns them to the pool. After 1 s GameData.GameToken is reloaded
    /// from the saved PlayerToken and GameManager receives the previous total through SetCurToken;
    /// after 1.4 s the page closes. The caller must have saved the new total before calling this.
    /// </summary>
    public void SetToken(int _tokenCount)
    {
        //钻石飞到主界面
        for (int index = 0; index < 4; index++)
        {
            DiamondCtrl diamond = Singletion<GameEntityManager>.Instance.CreateDiamond(tokenPos, transform.position);
            //计时器
            TimeReckon reckon = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(diamond.gameobject);
            reckon.StartTimerForSecond(index * DiamondDelayTime, delegate () {
                //播放出生动画
                diamond.RunAnimation("Appear", delegate ()
                {
                    diamond.transform.DOMove(tokenPos.position, DiamondMoveTime).onComplete += delegate ()
                    {
                        //钻石归池
                        Singletion<GameEntityManager>.Instance.RecoveryDiamond(diamond);
                    };
                });
            });
        }
        //延迟增加Token
        TimeReckon reckonAddToken = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject);
        reckonAddToken.StartTimerForSecond(1f, delegate () {
            int curToken = GameData.GameToken;
            GameData.GameToken = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("PlayerToken");
            Singletion<GameManager>.Instance.SetCurToken(curToken);
        });
        //延迟关闭界面
        TimeReckon reckonClose = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject);
        reckonClose.StartTimerForSecond(1.4f, delegate () {
            UIManager.Instance.ClosePage(this);
        });
    }

    /// <summary>
    /// While isUpdateToken is set, each call raises GameManager.curToken by interval, clamps it at
    /// GameData.GameToken and clears the flag there; the label shows the floored value. E.g.
    /// curToken 10, interval 2.5 and a target of 15 show 12, then 15, and then it stops.
    /// </summary>
    private void UpdateToken()
    {
        if (Singletion<GameManager>.Instance.isUpdateToken)
        {
            Singletion<GameManager>.Instance.curToken += Singletion<GameManager>.Instance.interval;
            if (Singletion<GameManager>.Instance.curToken >= GameData.GameToken)
            {
                Singletion<GameManager>.Instance.curToken = GameData.GameToken;
                Singletion<GameManager>.Instance.isUpdateToken = false;
            }
            int token = Mathf.FloorToInt(Singletion<GameManager>.Instance.curToken);
            tokenText.text = token.ToString();
        }
    }
}

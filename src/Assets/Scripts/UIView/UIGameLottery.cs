/*
 * Runs a six-sector prize wheel while the saved spin count is below three: the first spin is free,
 * the second follows a rewarded ad and the third costs LotteryPrice tokens. StartLottery draws the
 * prize from a weighted pool, saves the new token total and spin count to prefs at once, and
 * starts the timers. TurnUpdate, driven by Update each frame, accelerates the wheel, and after
 * TurnTimes it decelerates the wheel so it stops inside the prize sector and then calls SetToken.
 * SetToken flies diamonds to the counter, reloads GameData.GameToken from prefs and reveals the
 * control for the next spin.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using LitJson;
using System;
using DG.Tweening;

public class UIGameLottery : BaseUIPage
{
    public const float DiamondAppterTime = 0.5f;
    public const float DiamondMoveTime = 0.5f;
    public const float DiamondDelayTime = 0.1f;
    public const float SaveDelayTime = 7F;

    /// <summary>
    /// Centre angle in degrees of each prize sector, indexed by the drawn prize from 0 to 5.
    /// </summary>
    private List<float> AngleList;
    /// <summary>
    /// Top wheel speed in degrees per second; the stopping math also uses it as one full turn of
    /// 360 degrees.
    /// </summary>
    private const float maxSpeed = 360f;
    /// <summary>
    /// Spin-up acceleration in degrees per second squared; from rest, top speed is reached after 2
    /// s.
    /// </summary>
    private const float aSpeed = 180f;
    /// <summary>
    /// Stopping deceleration; from 360 deg/s it takes 2 s and covers 360 degrees, which is why
    /// slowing begins once 360 degrees remain.
    /// </summary>
    private const float slowSpeed = -180f;

    /// <summary>
    /// Seconds after a spin starts when the stop is planned.
    /// </summary>
    private const float TurnTimes = 3F;
    private const float StopTimes = 1F;
    /// <summary>
    /// Width of one sector; the landing angle is jittered by up to half of it on either side of the
    /// centre.
    /// </summary>
    private const float AverageAngle = 40f;

    //按钮
    private Button freeBtn;
    private Button watchadsBtn;
    private Button diamondBtn;
    private Button closeBtn;

    private Transform turntableTrans;
    private Transform diamond01;
    private Transform diamond02;
    private Transform diamond03;
    private Transform diamond04;
    private Transform diamond05;
    private Transform tokenPos;
    private GameObject Tips;

    /// <summary>
    /// isTurn gates TurnUpdate, isAcc marks the spin-up phase and isSlow marks the final
    /// deceleration.
    /// </summary>
    bool isTurn;
    bool isAcc;
    bool isSlow;
    float curSpeed;
    float curASpeed;
    /// <summary>
    /// Degrees still to turn before the wheel must be at rest.
    /// </summary>
    float slowInterval;
    /// <summary>
    /// The drawn prize, used both as the sector index and as the number of tokens awarded.
    /// </summary>
    int lotteryIndex;

    public UIGameLottery() : base(UIPageType.Normal, UIPageMode.NeedBack, UIPageCollider.None)
    {
        AngleList = new List<float>()
        {
            0, 60, 120, 180,240,300
        };
    }

    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameLottery";
    }
    protected override void Awake()
    {
        freeBtn = transform.Find("Button_Anchors/Button_FreeSpin").GetComponent<Button>();
        freeBtn.onClick.AddListener(delegate ()
        {
            TestExtend.PlayAudio(freeBtn);
            StartLottery();
            SetTargetActive(freeBtn.gameObject, false);
        });

        watchadsBtn = transform.Find("Button_Anchors/Button_WatchAds").GetComponent<Button>();
        watchadsBtn.onClick.AddListener(delegate ()
        {
            TestExtend.PlayAudio(watchadsBtn);
            if (GameLogic.isDebug)
            {
                Singleton<GameSdkManager>.Instance.SDKCallBack(string.Format("{0} 1 {1}", "Rewarded", "Lottery"));
            }
            else
            {
                PlatformUtil.Instance().OnTDEvent("观看抽奖视频");
                PlatformUtil.Instance().OnShowAdRewarded("Lottery");
            }
        });

        diamondBtn = transform.Find("Button_Anchors/Button_Diamond").GetComponent<Button>();
        diamondBtn.onClick.AddListener(delegate ()
        {
            TestExtend.PlayAudio(diamondBtn);
            // Third spin: with too few tokens the shop opens instead. Otherwise the price is
            // deducted and saved, GameManager receives the previous total, and the spin starts.
            if (GameData.GameToken < GameStaticData.LotteryPrice)
            {
                //购买Token
                UIManager.Instance.ShowPage<UIGameShop>();
            }
            else
            {
                int curToken = GameData.GameToken;
                GameData.GameToken -= GameStaticData.LotteryPrice;
                Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerToken", GameData.GameToken);
                Singletion<GameManager>.Instance.SetCurToken(curToken);
                StartLottery();
                SetTargetActive(diamondBtn.gameObject, false);
            }
        });
        
        closeBtn = transform.Find("Button_Close").GetComponent<Button>();
        closeBtn.onClick.AddListener(delegate ()
        {
            TestExtend.PlayAudio(closeBtn);
            // Clearing isTurn makes TurnUpdate return early, so the wheel stops rotating.
            isTurn = false;
            UIManager.Instance.ClosePage(this);
        });

        turntableTrans = transform.Find("Lottery/Image_Lottery");
        diamond01 = transform.Find("Lottery/Image_Lottery/Image_1Diamond");
        diamond02 = transform.Find("Lottery/Image_Lottery/Image_2Diamond");
        diamond03 = transform.Find("Lottery/Image_Lottery/Image_3Diamond");
        diamond04 = transform.Find("Lottery/Image_Lottery/Image_4Diamond");
        diamond05 = transform.Find("Lottery/Image_Lottery/Image_5Diamond");
        tokenPos = transform.Find("Anchors_UpRight/TokenPos");

        Tips = transform.Find("Button_Anchors/Static_Text").gameObject;
    }

    protected override void Start()
    {
        base.Start();
        TestExtend.SetActive(freeBtn, false);
        TestExtend.SetActive(watchadsBtn, false);
        TestExtend.SetActive(diamondBtn, false);
        Tips.SetActive(false);
        // Only the control for the next spin is shown: a count of 0 or less shows free, 1 shows
        // the ad, 2 shows tokens, and 3 or more shows the tips text.
        if (Singletion<GameManager>.Instance.lotteryCount <= 0)
        {
            TestExtend.SetActive(freeBtn, true);
        }
        else if (Singletion<GameManager>.Instance.lotteryCount == 1)
        {
            TestExtend.SetActive(watchadsBtn, true);
        }
        else if (Singletion<GameManager>.Instance.lotteryCount == 2)
        {
            TestExtend.SetActive(diamondBtn, true);
        }
        else
        {
            Tips.SetActive(true);
        }
    }


    // Update is called once per frame
    public override void Update()
    {
        base.Update();
        TurnUpdate();
    }


    /// <summary>
    /// Called when a rewarded ad completes; it hides the ad button and spins.
    /// </summary>
    public void WatchAdsCallback()
    {
        SetTargetActive(watchadsBtn.gameObject, false);
        StartLottery();
    }
    void StartLottery()
    {
        // The pool holds 100 entries as weights. The first spin gives 60 for 1, 15 for 2, 12 for
        // 3, 8 for 4 and 5 for 5 tokens, and never 0. The second and third spins give 35 for 0,
        // then 25, 15, 12, 8 and 5 for 1 to 5.
        List<int> poolList = new List<int>();
        if (Singletion<GameManager>.Instance.lotteryCount <= 0)
        {
            for (int i = 0; i < 60; i++)
            {
                poolList.Add(1);
            }
            for (int i = 0; i < 15; i++)
            {
                poolList.Add(2);
            }
            for (int i = 0; i < 12; i++)
            {
                poolList.Add(3);
            }
            for (int i = 0; i < 8; i++)
            {
                poolList.Add(4);
            }
            for (int i = 0; i < 5; i++)
            {
                poolList.Add(5);
            }
        }
        else if (Singletion<GameManager>.Instance.lotteryCount == 1 || Singletion<GameManager>.Instance.lotteryCount == 2)
        {
            for (int i = 0; i < 35; i++)
            {
                poolList.Add(0);
            }
            for (int i = 0; i < 25; i++)
            {
                poolList.Add(1);
            }
            for (int i = 0; i < 15; i++)
            {
                poolList.Add(2);
            }
            for (int i = 0; i < 12; i++)
            {
                poolList.Add(3);
            }
            for (int i = 0; i < 8; i++)
            {
                poolList.Add(4);
            }
            for (int i = 0; i < 5; i++)
            {
                poolList.Add(5);
            }
        }
        else
        {
            // Any later spin draws nothing and the wheel does not move.
            return;
        }
        
		//初始速度为0
        curSpeed = 0;
		//角速度
        curASpeed = aSpeed;

        isTurn = true;
        isAcc = true;
        isSlow = false;
        
        lotteryIndex = poolList[RandomTool.RandomRange(0, poolList.Count)];

        float target = AngleList[lotteryIndex];

        // The spin count and the new total go to prefs before the wheel turns; GameData.GameToken
        // itself is updated from prefs later by the timers.
        Singletion<GameManager>.Instance.lotteryCount += 1;
        Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerToken", GameData.GameToken + lotteryIndex);
        Singleton<GamePlayerPrefsManager>.Instance.SaveData("LotteryCount", Singletion<GameManager>.Instance.lotteryCount);

        //输赢后第7秒
        TimeReckon reckonSlowReward = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject);
        // 7 s after the start, GameData.GameToken is reloaded from the saved value and saved back,
        // and GameManager receives the prior total.
        reckonSlowReward.StartTimerForSecond(SaveDelayTime, delegate () {
            int curToken = GameData.GameToken;
            GameData.GameToken = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("PlayerToken");
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerToken", GameData.GameToken);
            Singletion<GameManager>.Instance.SetCurToken(curToken);
        });

        //Stop开始后
        TimeReckon reckonSlow = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject);
        // By TurnTimes (3 s) the wheel is already at top speed, so this timer plans the stop.
        reckonSlow.StartTimerForSecond(TurnTimes, delegate () {
            //当前角度
            float curRotation = turntableTrans.rotation.eulerAngles.z;

            // Degrees to the next zero angle plus one extra turn. eulerAngles.z lies from 0 to
            // below 360, so only exactly 0 takes the first branch, which gives 360. E.g. at 90
            // degrees the result is 360 - 90 + 360 = 630.
            float sInterval = curRotation <= 0 ? maxSpeed - curRotation : maxSpeed - curRotation + maxSpeed;

            // Picks the landing angle within the sector: prize 2, centred on 120, lands between
            // 100 and 140. A non-positive result for sector 0 wraps, e.g. -10 becomes 350.
            target = RandomTool.RandomRange(target - AverageAngle/2, target + AverageAngle / 2);
            target = target <= 0 ? target + maxSpeed : target;

            // Total remaining rotation: with 630 and a target of 120, the wheel turns 750 more
            // degrees and comes to rest at about 120.
            slowInterval = target + sInterval;
            curASpeed = slowSpeed;
            isAcc = false;
        });
    }

    void TurnUpdate()
    {

        if (!isTurn)
        {
            return;
        }
        // During spin-up, speed grows by 180 deg/s each second and is clamped at 360.
        if (isAcc && curSpeed < maxSpeed)
        {
            curSpeed +=(Time.deltaTime * curASpeed);
            if (curSpeed >= maxSpeed)
            {
                curSpeed = maxSpeed;
            }
        }
        if (!isAcc)
        {
            // Subtracts the degrees turned this frame.
            slowInterval -= Time.deltaTime * curSpeed;
            // Deceleration starts in the last 360 degrees, which matches the distance the wheel
            // needs to stop from full speed.
            if (slowInterval <= maxSpeed)
            {
                isSlow = true;
            }
            // The spin ends when either the speed or the remaining distance reaches zero. Clearing
            // isTurn makes later frames return early, so SetToken runs once per spin.
            if (curSpeed <= 0 || slowInterval <= 0)
            {
                curSpeed = 0;
                isSlow = false;
                isTurn = false;
                SetToken(lotteryIndex, lotteryIndex);

            }
            // Deceleration comes after the stop check, so on the stopping frame the speed is
            // already zero and the rotate below moves nothing.
            if (isSlow)
            {
                curSpeed +=(Time.deltaTime * curASpeed);
            }
        }
        turntableTrans.transform.Rotate(new Vector3(0, 0, curSpeed * Time.deltaTime));
    }

    /// <summary>
    /// Spawns _tokenCount diamonds at the screen position of the won sector's icon and flies them
    /// to tokenPos. Index 0 keeps the zero position and, with a count of 0, spawns none. After 1 s
    /// GameData.GameToken is reloaded from prefs. After 1.4 s the control for the next spin, or the
    /// tips text, appears according to the already incremented count.
    /// </summary>
    public void SetToken(int _index, int _tokenCount)
    {
        Vector3 pos = Vector3.zero;
        if (_index == 1)
        {
            pos = diamond01.transform.position;
        }
        else if (_index == 2)
        {
            pos = diamond02.transform.position;
        }
        else if (_index == 3)
        {
            pos = diamond03.transform.position;
        }
        else if (_index == 4)
        {
            pos = diamond04.transform.position;
        }
        else if (_index == 5)
        {
            pos = diamond05.transform.position;
        }
		//播放音效
        Singleton<SoundManage>.Instance.PlayMusic(SoundManage.GetToken);
        // E.g. three diamonds start at 0, 0.1 and 0.2 s; each plays Appear, moves for 0.5 s and is
        // returned to the pool.
        for (int index = 0; index < _tokenCount; index++)
        {
            DiamondCtrl diamond = Singletion<GameEntityManager>.Instance.CreateDiamond(tokenPos, pos);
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
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerToken",GameData.GameToken);
            Singletion<GameManager>.Instance.SetCurToken(curToken);
        });
        TimeReckon reckonShowBtn = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject);
        reckonShowBtn.StartTimerForSecond(1.4f, delegate () {

            if (Singletion<GameManager>.Instance.lotteryCount == 1)
            {
                SetTargetActive(watchadsBtn.gameObject, true);
            }
            else if (Singletion<GameManager>.Instance.lotteryCount == 2)
            {
                SetTargetActive(diamondBtn.gameObject, true);
            }
            else
            {
                SetTargetActive(Tips, true);
            }
        });
    }
}

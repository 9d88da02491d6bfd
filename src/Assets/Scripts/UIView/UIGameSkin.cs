/*
 * Builds the skin page: one card per SkinData entry, each cloned from a hidden template and kept
 * in skinDic by skin index. A skin is unlocked either by player level (UnlockType 1) or by
 * spending gems (UnlockType 2). Using or buying a skin adds it to GameData.SkinIndexs and stores
 * it as the current skin. After any change, ResetSkinInfo redraws every card so that only the
 * current skin shows "in use". Update animates the gem counter from GameManager.curToken toward
 * GameData.GameToken.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class UIGameSkin : BaseUIPage
{
    private Button closeBtn;
    private Button tokenBtn;
    private GameObject skinPre;
    private Text tokenText;
    /// <summary>
    /// Keyed by SkinData.Index; Dictionary.Add throws if two entries share an index.
    /// </summary>
    private Dictionary<int, GameObject> skinDic = new Dictionary<int, GameObject>();
    private Transform content;

    public UIGameSkin() : base(UIPageType.Normal, UIPageMode.HideOther, UIPageCollider.None)
    { }

    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameSkin";
    }

    protected override void Awake()
    {
        base.Awake();
        tokenText = transform.Find("Anchors_UpRight/Diamond/Text_Num").GetComponent<Text>();
        tokenBtn = transform.Find("Anchors_UpRight/Diamond/Button_Buy").GetComponent<Button>();
        tokenBtn.onClick.AddListener(() => {
            tokenBtn.PlayAudio();
            UIManager.Instance.ShowPage<UIGameShop>();
        });

        closeBtn = transform.Find("Button_Close").GetComponent<Button>();
        closeBtn.onClick.AddListener(() =>
        {
            closeBtn.PlayAudio();
            UIManager.Instance.ClosePage<UIGameSkin>();
        });
        // The template stays in the hierarchy as it is; only the clones are set active.
        skinPre = transform.Find("Skin").gameObject;
        content = transform.Find("ScrollView/Content");
        foreach (SkinData item in GameStaticDataManager.skinDataDic.Values)
        {

            GameObject skin = GameObject.Instantiate(skinPre,content);
            skin.SetActive(true);
            skin.transform.Find("Image_Bg").GetComponent<Image>().sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite("SkinIcon", item.SkinBg);
            skin.transform.Find("Image_Skin").GetComponent<Image>().sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite("SkinIcon", item.SkinIcon);
            skin.transform.Find("Static_Text_Name").GetComponent<Text>().text = item.SkinName;
            skin.transform.Find("Static_Text_Name").GetComponent<Text>().color = ColorTool.HexToColor(item.SkinNameColor);
            // The Use button is shown for owned skins and for level skins whose level is already
            // reached. Clicking it adds the skin to the owned list if needed, because a level skin
            // may not be in it yet.
            skin.transform.Find("Unlock/Button_Use").GetComponent<Button>().onClick.AddListener(() => {
                skin.transform.PlayAudio();
                if (!GameData.SkinIndexs.Contains(item.Index))
                {
                    GameData.SkinIndexs.Add(item.Index);
                    Singleton<GamePlayerPrefsManager>.Instance.SaveSkinData(GameData.SkinIndexs);
                }
                GameData.SkinIndex = item.Index;
                Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerSkin", GameData.SkinIndex);
                // Every card is refreshed because the card that was in use must switch back to its
                // Use button.
                ResetSkinInfo();
            });
            //等级解锁
            if (item.UnlockType == 1)
            {
                skin.transform.Find("Lock/LevelUnlock/Static_Text_Name").GetComponent<Text>().text = string.Format("LEVEL {0}",item.UnlockCondition);
            }
            //宝钻解锁
            else if (item.UnlockType == 2)
            {
                skin.transform.Find("Lock/GemsUnlock/Text_Gems").GetComponent<Text>().text = item.UnlockCondition.ToString();
                skin.transform.Find("Lock/GemsUnlock/Button_Get").GetComponent<Button>().onClick.AddListener(() => {
                    skin.transform.PlayAudio();
                    // When the gems are short, the shop opens and nothing is spent or saved.
                    if (GameData.GameToken < item.UnlockCondition)
                    {
                        UIManager.Instance.ShowPage<UIGameShop>();
                        return;
                    }
                    if (!GameLogic.isDebug)
                    {
                        PlatformUtil.Instance().OnTDEvent(string.Format("购买\"{0}\"", item.SkinName));
                    }

                    if (!GameData.SkinIndexs.Contains(item.Index))
                    {
                        GameData.SkinIndexs.Add(item.Index);
                        Singleton<GamePlayerPrefsManager>.Instance.SaveSkinData(GameData.SkinIndexs);
                    }
                    GameData.SkinIndex = item.Index;
                    Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerSkin", GameData.SkinIndex);
                    // The old total is kept so SetCurToken can start from it. For example, 120
                    // gems and a 100 cost leave 20 saved under "PlayerToken".
                    int beforeToken = GameData.GameToken;
                    GameData.GameToken -= item.UnlockCondition;
                    Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerToken", GameData.GameToken);
                    Singletion<GameManager>.Instance.SetCurToken(beforeToken);

                    SetSkinInfo(item.Index, skin.transform);
                    ResetSkinInfo();
                });
            }
            skinDic.Add(item.Index, skin);
        }

    }

    protected override void Start()
    {
        base.Start();
        ResetSkinInfo();
        // Sets the counter text once; after that only UpdateToken changes it, and only while
        // isUpdateToken is set.
        tokenText.text = GameData.GameToken.ToString();
    }

    public override void Update()
    {
        base.Update();
        UpdateToken();
    }

    private void ResetSkinInfo()
    {
        foreach (int key in skinDic.Keys)
        {
            SetSkinInfo(key, skinDic[key].transform);
        }

    }
    /// <summary>
    /// Shows either the Lock or the Unlock panel of one card. An owned skin shows "in use" if it is
    /// current and a Use button if not. An unowned skin is decided by its UnlockType.
    /// </summary>
    private void SetSkinInfo(int _skinIndex, Transform _target)
    {
        Transform lockTrans = _target.Find("Lock");
        Transform unlockTrans = _target.Find("Unlock");
        //是否已拥有该皮肤
        if (GameData.SkinIndexs.Contains(_skinIndex))
        {
            TestExtend.SetActive(lockTrans, false);
            TestExtend.SetActive(unlockTrans, true);
            TestExtend.SetActive(unlockTrans.Find("Image_InUse"), false);
            TestExtend.SetActive(unlockTrans.Find("Button_Use"), false);
            if (GameData.SkinIndex == _skinIndex)
            {
                TestExtend.SetActive(unlockTrans.Find("Image_InUse"), true);
            }
            else
            {
                TestExtend.SetActive(unlockTrans.Find("Button_Use"), true);
            }
            return;
        }

        TestExtend.SetActive(lockTrans, true);
        TestExtend.SetActive(unlockTrans, false);

        Transform gemsUnlock = lockTrans.Find("GemsUnlock");
        Transform levelUnlock = lockTrans.Find("LevelUnlock");
        SkinData skinData = GameStaticDataManager.GetSkinDataBaseIndex(_skinIndex);

        //等级解锁
        if (skinData.UnlockType == 1)
        {
            //解锁条件符合情况下
            if (skinData.UnlockCondition <= GameData.Level)
            {
                TestExtend.SetActive(lockTrans, false);
                TestExtend.SetActive(unlockTrans, true);
                TestExtend.SetActive(unlockTrans.Find("Image_InUse"), false);
                TestExtend.SetActive(unlockTrans.Find("Button_Use"), true);

                return;
            }
            TestExtend.SetActive(levelUnlock, true);
            TestExtend.SetActive(gemsUnlock, false);
        }
            
        //宝石解锁
        else if (skinData.UnlockType == 2)
        {

            TestExtend.SetActive(levelUnlock, false);
            TestExtend.SetActive(gemsUnlock, true);

        }

    }

    private void UpdateToken()
    {
        if (Singletion<GameManager>.Instance.isUpdateToken)
        {
            // When the remaining gap is smaller than one step, the step is cut to the gap so the
            // last step lands on GameData.GameToken. For example, curToken 30, GameToken 20 and
            // interval -30 give interval -10 and then 20. This overwrites the interval shared
            // through GameManager.
            if (Mathf.Abs(GameData.GameToken - Singletion<GameManager>.Instance.curToken) < 
                Mathf.Abs(Singletion<GameManager>.Instance.interval))
            {
                Singletion<GameManager>.Instance.interval = GameData.GameToken - Singletion<GameManager>.Instance.curToken;
            }
            Singletion<GameManager>.Instance.curToken += Singletion<GameManager>.Instance.interval; 
            // Stops the animation once the counter equals the real total.
            if (Singletion<GameManager>.Instance.curToken == GameData.GameToken)
            {
                Singletion<GameManager>.Instance.curToken = GameData.GameToken;
                Singletion<GameManager>.Instance.isUpdateToken = false;
            }
            tokenText.text = Mathf.FloorToInt(Singletion<GameManager>.Instance.curToken).ToString();
        }
    }
}

/*
 * Builds the settings page, which toggles sound, music and vibration and links to the guide and
 * mail pages. Each setting has two buttons, and only one of them is visible at a time. Start reads
 * the three stored flags from GamePlayerPrefsManager and shows the matching button for each one. A
 * click calls the matching SetXState method. That method swaps which button is visible, saves the
 * new value under the same key, and passes it on to SoundManage. The user ID label and the
 * new-mail badge are filled from GameData and GameManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class UIGameSetting : BaseUIPage
{
    private Button closeBtn;
    private Button soundOpen;
    private Button soundClose;
    private Button musicOpen;
    private Button musicClose;
    private Button shockOpen;
    private Button shockClose;
    private Button restoreBtn;
    private Button helpBtn;
    private Button mailBtn;
    private Text idText;

    /// <summary>
    /// Badge on the mail button, active only while GameManager.mailList has at least one entry.
    /// </summary>
    private GameObject newMail;

    /// <summary>
    /// HideOther asks UIManager to hide the other pages while this one is shown.
    /// </summary>
    public UIGameSetting() : base(UIPageType.Normal, UIPageMode.HideOther, UIPageCollider.None)
    {}

    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameSetting";
    }

    protected override void Awake()
    {           
        // Every child is looked up by its path in the prefab, so renaming a node there makes Find
        // return null and the chained GetComponent throw.
        idText = transform.Find("Text_UserID").GetComponent<Text>();
        newMail = transform.Find("Button_Email/Image_Prompt").gameObject;
        closeBtn = transform.Find("Button_Black").GetComponent<Button>();
        closeBtn.onClick.AddListener(() =>
        {
            closeBtn.PlayAudio();
            UIManager.Instance.ClosePage();
        });

        soundOpen = transform.Find("Button_SoundOpen").GetComponent<Button>();
        // The "Open" button is the one visible while the setting is on, so clicking it passes 0
        // and turns the setting off; each "Close" button does the reverse with 1.
        soundOpen.onClick.AddListener(() =>
        {
            soundOpen.PlayAudio();
            SetSoundState(0);
        });

        soundClose = transform.Find("Button_SoundClose").GetComponent<Button>();
        soundClose.onClick.AddListener(() =>
        {
            soundClose.PlayAudio();
            SetSoundState(1);
        });

        musicOpen = transform.Find("Button_MusicOpen").GetComponent<Button>();
        musicOpen.onClick.AddListener(() =>
        {
            musicOpen.PlayAudio();
            SetMusicState(0);
        });

        musicClose = transform.Find("Button_MusicClose").GetComponent<Button>();
        musicClose.onClick.AddListener(() =>
        {
            musicClose.PlayAudio();
            SetMusicState(1);
        });

        shockOpen = transform.Find("Button_ShockOpen").GetComponent<Button>();
        shockOpen.onClick.AddListener(() =>
        {
            shockOpen.PlayAudio();
            SetShockState(0);
        });

        shockClose = transform.Find("Button_ShockClose").GetComponent<Button>();
        shockClose.onClick.AddListener(() =>
        {
            shockClose.PlayAudio();
            SetShockState(1);
        });

        helpBtn = transform.Find("Button_BeginnerGuide").GetComponent<Button>();
        helpBtn.onClick.AddListener(() =>
        {
            helpBtn.PlayAudio();
            UIManager.Instance.ShowPage<UIGameTeach>();
        });

        mailBtn = transform.Find("Button_Email").GetComponent<Button>();
        mailBtn.onClick.AddListener(() =>
        {
            mailBtn.PlayAudio();
            UIManager.Instance.ShowPage<UIGameEmail>();
        });
    }

    protected override void Start()
    {
        // These three keys are the same ones SetSoundState, SetMusicState and SetShockState write,
        // so a choice made on this page is restored here next time.
        int soundState = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("SoundOpen");
        int musicState = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("MusicOpen");
        int shockState = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("ShockOpen");


        // Only a stored value of exactly 1 counts as on; 0 or any other value shows the "Close"
        // button.
        bool isSoundOpen = (soundState == 1);
        soundOpen.gameObject.SetActive(isSoundOpen);
        soundClose.gameObject.SetActive(!isSoundOpen);

        bool isMusicOpen = (musicState == 1);
        musicOpen.gameObject.SetActive(isMusicOpen);
        musicClose.gameObject.SetActive(!isMusicOpen);

        bool isShockOpen = (shockState == 1);
        shockOpen.gameObject.SetActive(isShockOpen);
        shockClose.gameObject.SetActive(!isShockOpen);

        idText.text = string.Format("UID:{0}", GameData.ID);
        newMail.SetActive(Singletion<GameManager>.Instance.mailList.Count > 0);
    }

    public override void OnEmerge()
    {
        base.OnEmerge();
        // Repeats the mail check from Start whenever the base page calls OnEmerge, so the badge
        // follows changes to mailList made while this page was away.
        newMail.SetActive(Singletion<GameManager>.Instance.mailList.Count > 0);
    }

    //设置音效状态（0为关闭，1为开启）
    private void SetSoundState(int _state)
    {
        // Any nonzero value counts as on here, but the buttons only ever pass 0 or 1, which keeps
        // this in step with the == 1 test in Start.
        bool isOpen = _state == 0 ? false : true;
        soundOpen.gameObject.SetActive(isOpen);
        soundClose.gameObject.SetActive(!isOpen);

        // The raw 0/1 is stored rather than the bool, because Start compares the stored int with
        // 1.
        Singleton<GamePlayerPrefsManager>.Instance.SaveData("SoundOpen", _state);
        Singleton<SoundManage>.Instance.SetSoundOpen(isOpen);
    }

    //设置大厅背景音乐状态（0为关闭，1为开启）
    private void SetMusicState(int _state)
    {
        bool isOpen = _state == 0 ? false : true;
        musicOpen.gameObject.SetActive(isOpen);
        musicClose.gameObject.SetActive(!isOpen);

        Singleton<GamePlayerPrefsManager>.Instance.SaveData("MusicOpen", _state);
        Singleton<SoundManage>.Instance.SetMusicOpen(isOpen);
    }

    //设置震动状态（0为关闭，1为开启）
    private void SetShockState(int _state)
    {
        bool isOpen = _state == 0 ? false : true;
        shockOpen.gameObject.SetActive(isOpen);
        shockClose.gameObject.SetActive(!isOpen);

        Singleton<GamePlayerPrefsManager>.Instance.SaveData("ShockOpen", _state);
        Singleton<SoundManage>.Instance.SetShockOpen(isOpen);
    }
}

/*
 * Pop-up that shows the sprite of the current maximum number for the active skin and plays a
 * sound, then runs the Enable animation. When that animation finishes, a timer waits DelayTimes
 * seconds, then the Disable animation plays and the page closes itself. The nested callbacks keep
 * these steps in that order.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;


public class UIGameMaxBox : BaseUIPage
{
    public static List<int> NewNumberList = new List<int>() { 10, 15, 20, 25, 30, 35, 40,45,50};

    public Image numberImage;
    public const float DelayTimes = 3F;

    public UIGameMaxBox() : base(UIPageType.PopUp, UIPageMode.NeedBack, UIPageCollider.None)
    {

    }

    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameMaxBox";
    }
    protected override void Awake()
    {
        base.Awake();
        numberImage = transform.Find("MaxBox/Image_Box").GetComponent<Image>();
    }

    protected override void Start()
    {
        base.Start();
		//播放音效
        Singleton<SoundManage>.Instance.PlayMusic(SoundManage.LevelUp);
        // The number is zero-padded to two digits, so 7 looks up "Num_07" and 15 looks up "Num_15"
        // in the skin's sprites.
        numberImage.sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite(GameData.SkinIndex.ToString(), "Num_" + Singletion<GameManager>.Instance.curMaxNumber.ToString("00"));
        RunAnimation(gameobject, "Enable", delegate ()
        {
            TimeReckon addReckon = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject);
            addReckon.StartTimerForSecond(DelayTimes, delegate ()
            {
                //播放动画
                RunAnimation(gameobject, "Disable", delegate ()
                {

                    //关闭
                    UIManager.Instance.ClosePage<UIGameMaxBox>();

                });

            });
        });
    }
}

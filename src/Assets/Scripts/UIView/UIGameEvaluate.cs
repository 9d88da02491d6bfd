/*
 * Shows a rating prompt whose prefab supplies two buttons. The OK button closes the page and,
 * unless debug mode is on, opens an app store page through PlatformUtil. The close button only
 * closes the page.
 */
using UnityEngine.UI;
using UnityEngine.Events;

public class UIGameEvaluate : BaseUIPage
{
    private Button okBtn;
    private Button closeBtn;

    public UIGameEvaluate() : base(UIPageType.Normal, UIPageMode.NeedBack, UIPageCollider.None)
    {

    }

    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameEvaluate";
    }
    protected override void Awake()
    {
        okBtn = transform.Find("Static_Image_Bg/Star/Button_Ok").GetComponent<Button>();

        okBtn.onClick.AddListener(delegate ()
        {
            // The page is closed before the debug check, so in debug mode OK acts just like the
            // close button.
            UIManager.Instance.ClosePage<UIGameEvaluate>();
            if(GameLogic.isDebug)
            {
                return;
            }
            PlatformUtil.Instance().OnGoAppStore("https://play.google.com/store/apps/details?id=com.example.blockpuzzle");
        });

        closeBtn = transform.Find("Static_Image_Bg/Button_Close").GetComponent<Button>();

        closeBtn.onClick.AddListener(delegate ()
        {
            //关闭界面
            UIManager.Instance.ClosePage<UIGameEvaluate>();
        });
    }
}

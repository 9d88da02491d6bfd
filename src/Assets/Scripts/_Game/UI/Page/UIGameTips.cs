/*
 * Shows a popup tip page whose text comes from the page data, closing it when the mask image is
 * clicked.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIGameTips : BaseUIPage
{
    public const float DelayTimes = 3.0f;

    public Text tipsText;

    #region 构建

    /// <summary>
    /// Popup page with back navigation and no collider.
    /// </summary>
    public UIGameTips() : base(UIPageType.PopUp, UIPageMode.NeedBack, UIPageCollider.None)
    {

    }

    #endregion

    #region 初始化

    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameTips";
    }

    /// <summary>
    /// 界面初始化
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        tipsText = transform.Find("Text/Text_Tips").GetComponent<Text>(); // 提示框
        //赋值遮罩按钮
        Button maskBtn = transform.Find("Static_Image").GetComponent<Button>();
        // Clicking the mask closes the page through the UI manager.
        maskBtn.onClick.AddListener(() =>
        {
            UIManager.Instance.ClosePage(this);
        });
    }

    /// <summary>
    /// 界面开始，做数据初始化
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // Data from the base page must be non-null; ToString lets any object serve as the tip.
        tipsText.text = data.ToString(); // 提示
    }


    #endregion
}

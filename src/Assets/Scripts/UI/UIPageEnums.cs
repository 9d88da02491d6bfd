/// <summary>
/// 界面类型
/// </summary>
public enum UIPageType
{
    Normal,
    Fixed,
    PopUp,
}

/// <summary>
/// 界面显示方式：DoNothing 不入栈；HideOther 隐藏其他界面，关闭时恢复；NeedBack 入栈，可返回
/// </summary>
public enum UIPageMode
{
    DoNothing,
    HideOther,
    NeedBack,
}

/// <summary>
/// 界面背景遮挡
/// </summary>
public enum UIPageCollider
{
    None,
}

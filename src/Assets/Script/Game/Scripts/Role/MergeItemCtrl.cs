/*
 * Controls one numbered tile of the merge board: it shows the number's sprite and highlight for
 * the current skin, can carry a diamond icon, and plays UIAnimator clips. The constructor wires
 * child objects, attaches a MergeRaycast that points back to this controller, and hides highlight
 * and diamond. Merging raises Number either instantly by one or by a given amount behind a shrink,
 * effect and expand sequence. CurveMovePos flies the tile along a curve. OnDestroy strips the
 * raycast component and click listeners before pooling.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;
using DG.Tweening;

/// <summary>
/// 合成数字项控制体
/// </summary>
public class MergeItemCtrl : BaseCtrl, IUIAnimator
{
    /// <summary>数字项尺寸</summary>
    public static Vector2 size = new Vector2(238, 238);

    /// <summary>数字图片名</summary>
    public const string numberName = "Num_{0}";

    /// <summary>数字高亮图片名</summary>
    public const string numberHighLightName = "NumHighlight_{0}";

    /// <summary>缩放动画时间</summary>
    public const float UpdateScale = 0.5f;

    /// <summary>曲线移动时间</summary>
    public const float CurveMove = 0.75f;

    /// <summary>是否带钻石</summary>
    public bool isDiamond;

    /// <summary>图片</summary>
    Image image;

    /// <summary>高亮图片</summary>
    Image highLight;

    /// <summary>按钮</summary>
    Button button;

    /// <summary>UI动画体</summary>
    UIAnimator uIAnimator;

    /// <summary>钻石图标</summary>
    GameObject diamond;

    /// <summary>特效父节点</summary>
    Transform effectFrame;

    #region 属性

    /// <summary>列下标</summary>
    public int ColumnIndex { get; set; }

    /// <summary>行下标</summary>
    public int LineIndex { get; set; }

    /// <summary>合成检测回调</summary>
    public Action<MergeItemCtrl> detectionAction { get; private set; }

    /// <summary>数字</summary>
    public int Number { get; private set; }
    #endregion

    #region 构造函数

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="_go"></param>
    public MergeItemCtrl(GameObject _go, int _num, Transform _effParent) : base(_go)
    {
        // Number must be set before the sprite lookups below, which build their names from it.
        Number = _num;

        image = transform.GetComponent<Image>();
        // The prefab needs children named HighLight and Diamond. If either is missing, Find
        // returns null and the constructor throws.
        highLight = transform.Find("HighLight").GetComponent<Image>();
        uIAnimator = transform.GetComponent<UIAnimator>();
        button = transform.GetComponent<Button>();
        diamond = transform.Find("Diamond").gameObject;
        effectFrame = _effParent;

        // For example, Number 3 gives Num_03 and NumHighlight_03, while values of 100 or more
        // print all their digits.
        image.sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite(GameData.SkinIndex.ToString(), string.Format(numberName, Number.ToString("00")));
        highLight.sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite(GameData.SkinIndex.ToString(), string.Format(numberHighLightName, Number.ToString("00")));

        // The MergeRaycast keeps a back-reference, so code that finds the component on this
        // GameObject can reach its controller.
        AddTriggerComponent<MergeRaycast>(this);

        // Every new controller starts with highlight and diamond hidden, whatever state its
        // GameObject held before.
        SetHighLight(false);
        SetDiamond(false);

        uIAnimator.RunAnimation("Init");
    }
    #endregion

    /// <summary>
    /// 设置合成检测回调
    /// </summary>
    /// <param name="_action"></param>
    public void SetMergeDetection(Action<MergeItemCtrl> _action)
    {
        // Replaces any earlier callback; this class only stores it and never invokes it.
        detectionAction = _action;
    }

    /// <summary>
    /// 设置按钮点击
    /// </summary>
    public void SetButtonClick(UnityAction _action)
    {
        // Listeners accumulate, so calling this twice makes a click fire both; OnDestroy removes
        // them all.
        button.onClick.AddListener(_action);
    }

    /// <summary>
    /// 设置是否带钻石
    /// </summary>
    /// <param name="_isdiamond"></param>
    public void SetDiamond(bool _isdiamond)
    {
        isDiamond = _isdiamond;

        diamond.SetActive(isDiamond);
    }

    /// <summary>
    /// 设置世界坐标
    /// </summary>
    public override void SetPosition(Vector3 _pos)
    {
        base.SetPosition(_pos);

        transform.position = _pos;
    }

    /// <summary>
    /// 设置本地坐标
    /// </summary>
    public override void SetLocalPosition(Vector3 _pos)
    {
        base.SetLocalPosition(_pos);

        transform.localPosition = _pos;
    }

    /// <summary>
    /// 生命周期结束
    /// </summary>
    protected override void OnDestroy()
    {
        // Clears what the constructor added (the MergeRaycast and any click listeners) before
        // pooling; base.OnDestroy is not called.
        RemoveComponent<MergeRaycast>();
        button.onClick.RemoveAllListeners();
        GamePoolManager.RecoverMergeItem(gameobject);
    }

    #region TriggerComponent

    /// <summary>
    /// 添加触发组件
    /// </summary>
    T AddTriggerComponent<T>(MergeItemCtrl _ctrl) where T : MergeRaycast
    {
        // The back-reference is set right after AddComponent, so the component is never seen
        // without its tile.
        T triggerComponent = gameobject.AddComponent<T>();

        triggerComponent.mergeItem = _ctrl;

        return triggerComponent;
    }

    /// <summary>
    /// 移除触发组件
    /// </summary>
    void RemoveComponent<T>() where T : MergeRaycast
    {
        T triggerComponent = gameobject.GetComponent<T>();

        // A missing component is tolerated, and Destroy takes effect at the end of the frame.
        if (triggerComponent != null)
        {
            UnityEngine.Object.Destroy(triggerComponent);
        }
    }

    /// <summary>
    /// 设置高亮
    /// </summary>
    public void SetHighLight(bool _isHighlight)
    {
        // Skips SetActive when the state already matches.
        if (highLight.gameObject.activeSelf == _isHighlight)
        {
            return;
        }

        highLight.gameObject.SetActive(_isHighlight);
    }

    /// <summary>
    /// 合成：数字加1
    /// </summary>
    public void MergeNumber(Action _action = null)
    {
        // Raises the number by one, vibrates, and swaps both sprites at once with no animation,
        // then runs the callback synchronously.
        Number++;

        //震动
        Singleton<SoundManage>.Instance.PlayShock();

        //更新图片
        image.sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite(GameData.SkinIndex.ToString(), string.Format(numberName, Number.ToString("00")));
        highLight.sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite(GameData.SkinIndex.ToString(), string.Format(numberHighLightName, Number.ToString("00")));

        if (_action != null)
        {
            _action();
        }
    }

    /// <summary>
    /// 合成：数字加上指定值
    /// </summary>
    public void MergeNumber(int _number, Action _action = null)
    {
        // Adds a possibly negative amount. A result of zero or below runs the callback at once and
        // leaves sprites and animation untouched; for example, Number 2 plus -2 gives 0, and only
        // the callback fires.
        this.Number += _number;

        if (Number <= 0)
        {
            if (_action != null)
            {
                _action();
            }

            return;
        }
        //播放缩小动画
        RunAnimation("Narrow", () =>
        {
            //更新图片
            image.sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite(GameData.SkinIndex.ToString(), string.Format(numberName, Number.ToString("00")));
            highLight.sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite(GameData.SkinIndex.ToString(), string.Format(numberHighLightName, Number.ToString("00")));
            // While shrunk by Narrow, the sprites swap and a MergeEffectCtrl showing the new
            // number plays Eliminate at this tile's world position; that effect recovers itself.
            MergeEffectCtrl effctrl = Singletion<GameEntityManager>.Instance.CreateMergeEffect(effectFrame, Number, transform.position);
            effctrl.RunAnimation("Eliminate");

            // The callback waits for Expand to finish, so the order is Narrow, swap, Expand,
            // callback.
            RunAnimation("Expand", () =>
            {
                if (_action != null)
                {
                    _action();
                }
            });
        });
    }
    #endregion

    /// <summary>
    /// 合成后回收
    /// </summary>
    public void MergeRecovery()
    {
        // Returns the tile through GameEntityManager rather than destroying it here.
        Singletion<GameEntityManager>.Instance.RecoveryMergeItem(this);
    }

    #region 动画

    /// <summary>
    /// 播放动画
    /// </summary>
    /// <param name="_name"></param>
    public void RunAnimation(string _name, Action _action = null)
    {
        uIAnimator.RunAnimation(_name, _action);
    }

    /// <summary>
    /// 曲线移动坐标
    /// </summary>
    public void CurveMovePos(Vector3 _pos, Action _action)
    {
        //路径点数组
        Vector3[] waypoints = new Vector3[3];

        //起点
        waypoints[0] = transform.localPosition;
        //先移到目标世界坐标
        SetPosition(_pos);
        //终点（本地坐标）
        waypoints[2] = transform.localPosition;
        // Restoring the start before tweening keeps the path from beginning at the target.
        SetLocalPosition(waypoints[0]);

        //方向向量
        Vector3 dir = waypoints[2] - waypoints[0];

        //向量长度
        float length = Vector3.Distance(waypoints[0], waypoints[2]);
        //中点
        Vector3 center = dir / 2;

        //归一化
        dir.Normalize();

        //控制点
        waypoints[1] = waypoints[0] + center - new Vector3(-dir.y, dir.x, 0) * (length / 4);

        // Takes 0.75 seconds and never flips the bulge side. A zero-length move leaves dir at
        // zero, so the control point equals the start.
        transform.DOLocalPath(waypoints, CurveMove, PathType.CatmullRom, PathMode.Full3D).onComplete = () =>
        {
            if (_action != null)
            {
                _action();
            }
        };
    }
    #endregion
}

/// <summary>
/// 数字项射线检测组件
/// </summary>
public class MergeRaycast : MonoBehaviour
{
    /// <summary>所属数字项</summary>
    public MergeItemCtrl mergeItem { get; set; }
}

/*
 * Runs a three-stage drag-and-merge tutorial page. Three merge items (2, 1, 2) drop into a
 * one-row, three-column board, and a hand of five cards waits below with only the front card
 * draggable. Dropping that card on the one column the current stage allows hands it to the card's
 * merge action. That action shifts the hand forward and starts a chain detection from that column,
 * whose links slide into the target before empty columns refill from above and stepNumber
 * advances. The isDrag flag gates the pointer handlers between these timed phases. After the third
 * merge the continue button appears, and it and the skip button both end the tutorial the same
 * way.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIGameTeach : BaseUIPage
{
    #region 成员

    public const float MergeItemDropTimes = 0.3f; // 掉落时间
    public const float SurplusDropTimes = 0.3f; // 掉落时间
    public const float CardMoveTimes = 0.1f; // 移动时间
    /// <summary>
    /// Per-column stagger for drops: the item at drop order i waits i × 0.025s, so three items
    /// start at 0, 0.025 and 0.05s.
    /// </summary>
    public const float MergeDropColumnInterval = 0.025f; // 合成掉落列间隔时间
    public const float MergeDropLineInterval = 0.025f; // 合成掉落行间隔时间
    public const float EliminateTime = 0.3f; // 合成效果持续时间
    public const float MergeTimes = 0.3f; // 合成效果持续时间
    public const float MergeScale = 0.5f; // 合成缩放

    #region 界面信息

    #region 成员变量

    #region 游戏区域

    private RectTransform MergeFrame; // 合成区域
    private Transform CardFrame; // 牌区域
    private Transform MergeEffectFrame; // 合成特效

    private Button continueBtn; // 继续
    private Button skipBtn; // 跳过

    private Animator teachAni; // 教学动画

    private GameObject arrow1; // 箭头1
    private GameObject arrow2; // 箭头2
    private GameObject tips1; // 文本1
    private GameObject tips2; // 文本2
    private GameObject tips3; // 文本3

    private GameObject dragCardBg; // 拖动卡牌背景

    private bool isDrag; // 是否可以拖动
    /// <summary>
    /// Set while dragging to the highlighted item under the card, or null; OnPointerUp uses it to
    /// decide between merging and snapping the card back.
    /// </summary>
    private MergeRaycast curMerge; // 当前投射对象的合成控制器

    #endregion

    #region 其他数据

    /// <summary>
    /// Tutorial stage, 1 to 3; it decides which column accepts the card, which numbers refill the
    /// board and which finger, arrow and text cues show.
    /// </summary>
    private int stepNumber;

    private Dictionary<int, MergeItemCtrl> mergeItemCtrls = new Dictionary<int, MergeItemCtrl>(); // 合成物体控制器
    private List<CardCtrl> cardCtrls = new List<CardCtrl>(); // 卡牌控制器

    /// <summary>
    /// Links found by the last detection: each pairs an item already reached with the neighbour it
    /// led to and the step depth.
    /// </summary>
    private List<MergeStepData> mergetStepDataList = new List<MergeStepData>();
    /// <summary>
    /// Items already visited by the current detection, so no item is linked twice.
    /// </summary>
    private List<MergeItemCtrl> detectionMergeList = new List<MergeItemCtrl>();
    /// <summary>
    /// Deepest step reached by the current detection; MergeAnimation uses it to order the links and
    /// time the final merge.
    /// </summary>
    private int stepCount;

    #endregion

    #region 计算参数

    /// <summary>
    /// 合成界面--左上角的位置
    /// </summary>
    private Vector2 MergeFrameLeftTop
    {
        get
        {
            // Local position of the column-0 spawn cell, assuming a centred frame: with a 600×400
            // frame and 200×200 cells this gives (-200, 300), half a cell above the top edge, so
            // new items fall into place.
            return new Vector2((-MergeFrame.sizeDelta.x + MergeItemCtrl.size.x) / 2,
                (MergeFrame.sizeDelta.y + MergeItemCtrl.size.y) / 2);
        }
    }

    /// <summary>
    /// 拖动卡牌的位置
    /// </summary>
    public static List<Vector2> DragCardPosition
    {
        get
        {
            // Slot 0 is the front, draggable card; slots 1 to 4 queue leftwards 121 units apart. A
            // new list is built on every read.
            List<Vector2> list = new List<Vector2>
            {
                new Vector2(0, 46),
                new Vector2(-166, 0),
                new Vector2(-287, 0),
                new Vector2(-408, 0),
                new Vector2(-529, 0),
            };
            return list;
        }
    }

    /// <summary>
    /// 偏移量
    /// </summary>
    public static Vector2 Deviation
    {
        get
        {
            // Added in world units to the pointer position so the dragged card sits slightly above
            // the finger.
            return new Vector2(0, 1);
        }
    }

    #endregion

    #endregion

    #region 基础

    #region UI资源

    /// <summary>
    /// 预制名字 and 图集资源名字
    /// </summary>
    /// <returns></returns>
    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameTeach";
    }

    #endregion

    #region 构建

    public UIGameTeach() : base(UIPageType.Normal, UIPageMode.HideOther, UIPageCollider.None)
    {

    }

    #endregion

    #region 初始化

    protected override void Awake()
    {
        base.Awake();

        MergeFrame = transform.Find("Anchors_Center/MergeFrame").GetComponent<RectTransform>(); // 合成区域
        CardFrame = transform.Find("Anchors_Center/CardFrame"); // 牌区域
        MergeEffectFrame = transform.Find("Anchors_Center/MergeEffectFrame"); // 合成特效

        continueBtn = transform.Find("Button_Continue").GetComponent<Button>(); // 到下一个教学按键
        // Continue and skip both go straight to TeachOver, which clears the board and leaves the
        // tutorial.
        continueBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(continueBtn); // 播放音效
            TeachOver();

        });
        skipBtn = transform.Find("Anchors_UpRight/Button_Skip").GetComponent<Button>(); // 跳过按钮
        skipBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(skipBtn); // 播放音效
            TeachOver();
        });

        teachAni = transform.Find("Image_Finger").GetComponent<Animator>(); // 教学动画

        arrow1 = transform.Find("Anchors_Center/Image_Arrow01").gameObject; // 箭头1
        arrow2 = transform.Find("Anchors_Center/Image_Arrow02").gameObject; // 箭头2
        tips1 = transform.Find("Static_Text_01").gameObject; // 文本1
        tips2 = transform.Find("Static_Text_02").gameObject; // 文本2
        tips3 = transform.Find("Static_Text_03").gameObject; // 文本3

        dragCardBg = transform.Find("Anchors_Center/DragCard").gameObject; // 拖动卡牌背景
    }

    /// <summary>
    /// 隐藏文本提示框
    /// </summary>
    private void HideTips()
    {
        arrow1.SetActive(false);
        arrow2.SetActive(false);
        tips1.SetActive(false);
        tips2.SetActive(false);
        tips3.SetActive(false);
    }

    protected override void Start()
    {
        base.Start();
        dragCardBg.SetActive(true);

        CardFrame.gameObject.SetActive(true);
        // Hidden until the third merge finishes, when MergeAnimation shows it.
        continueBtn.SetActive(false);

        stepNumber = 1;
        SetMergeAndCardInfo();
    }

    #endregion

    #region 结束

    /// <summary>
    /// 推出界面
    /// </summary>
    public override void Hide()
    {
        base.Hide();

        // Hide and OnDestroy both clear; the second call finds empty collections and does nothing
        // more.
        ClearCards();
        ClearMergeItems();
    }

    /// <summary>
    /// 销毁界面
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        ClearCards();
        ClearMergeItems();
    }

    #endregion

    #endregion

    #region 游戏

    /// <summary>
    /// 设置地图和卡片数据
    /// </summary>
    private void SetMergeAndCardInfo()
    {
        CreateCourseMergeItems(); // 创建课程合成物体
        CreateCourseCards(); // 创建课程卡牌
        MergeItemsDrop(); // 合成物体掉落
    }

    /// <summary>
    /// 清理合成控制器
    /// </summary>
    public void ClearMergeItems()
    {
        if (mergeItemCtrls == null) return;
        // Each controller goes back through GameEntityManager before the dictionary is emptied.
        foreach (var key in mergeItemCtrls.Keys) Singletion<GameEntityManager>.Instance.RecoveryMergeItem(mergeItemCtrls[key]);
        mergeItemCtrls.Clear();
    }

    /// <summary>
    /// 清理手牌控制器
    /// </summary>
    public void ClearCards()
    {
        if (cardCtrls == null) return;
        for (int i = 0; i < cardCtrls.Count; i++) Singletion<GameEntityManager>.Instance.RecoveryCard(cardCtrls[i]);
        cardCtrls.Clear();
    }

    /// <summary>
    /// 创建初始化的合成物品
    /// </summary>
    private void CreateCourseMergeItems()
    {
        ClearMergeItems();
        // Starting board numbers, one per column from left to right.
        List<int> initMergeList = new List<int>
        {
            2,
            1,
            2
        };
        for (int i = 0; i < initMergeList.Count; i++)
        {
            MergeItemCtrl mic = Singletion<GameEntityManager>.Instance.CreateMergeItem(MergeFrame, initMergeList[i], MergeEffectFrame);
            mic.ColumnIndex = i;
            mic.LineIndex = 0; // 默认第一行

            // Placed in the spawn row above the frame; MergeItemsDrop later tweens each one down.
            mic.transform.localPosition = MergeFrameLeftTop + new Vector2(MergeItemCtrl.size.x * i, MergeItemCtrl.size.y * mic.LineIndex);

            mergeItemCtrls.Add(i, mic);
        }
    }

    /// <summary>
    /// 创建课程卡牌
    /// </summary>
    private void CreateCourseCards()
    {
        ClearCards();
        List<int> initCardList = new List<int>
        {
            1,
            2,
            -1,
            1,
            1
        };

        for (int i = 0; i < initCardList.Count; i++)
        {
            // Equals i because ClearCards has just emptied the list, so each card takes the slot
            // matching its hand order.
            int cardIndex = cardCtrls.Count;
            int number = initCardList[i];

            CardCtrl cc = Singletion<GameEntityManager>.Instance.CreateCard(CardFrame, number);
            cc.transform.localPosition = DragCardPosition[cardIndex];
            cardCtrls.Add(cc);

            // Only the front card is enlarged and wired for dragging; the others wait until
            // SurplusCardReplace moves them to slot 0.
            if (cardIndex == 0)
            {
                cc.transform.localScale = Vector3.one * 2;
                cc.SetDrag((_merge) =>
                {
                    // The card's number goes to the item it was dropped on; when that finishes,
                    // the hand shifts forward and chain detection starts from that column.
                    _merge.MergeNumber(cc.Number, () =>
                    {
                        SurplusCardReplace();
                        if (GetMergeItemsBaseTarget(_merge.ColumnIndex))
                            return;
                        isDrag = true;
                    });
                }, OnDrag, OnPointerDown, OnPointerUp);
            }
        }
    }

    /// <summary>
    /// 合成物品掉落到合成区域
    /// </summary>
    private void MergeItemsDrop()
    {
        float maxEndTimes = 0;
        for (int i = 0; i < mergeItemCtrls.Count; i++)
        {
            MergeItemCtrl mic = mergeItemCtrls[i];
            // Bottom-row centre: with a 400-high frame and 200-high cells this is -100, one full
            // cell below the spawn height of 300.
            float posY = (-MergeFrame.sizeDelta.y + MergeItemCtrl.size.y) / 2 + MergeItemCtrl.size.y * 0;
            float delay = MergeDropColumnInterval * i;
            if (delay > maxEndTimes) maxEndTimes = delay;
            TimeReckon tr = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(mic.gameobject);
            tr.StartTimerForSecond(delay, () =>
            {
                mic.transform.DOLocalMoveY(posY, MergeItemDropTimes);
            });
        }

        TimeReckon trr = Singletion<TimeReckonManager>.Instance.CreateTimeReckon("InitDetectionTime", gameobject);
        // Fires once the last column has landed: with three columns, 0.05 + 0.3 = 0.35s, and only
        // then is dragging enabled.
        trr.StartTimerForSecond(maxEndTimes + MergeItemDropTimes, () =>
        {
            if (stepNumber == 1)
            {
                HideTips();
                teachAni.SetTrigger("1");
                arrow1.SetActive(true);
                RunAnimation(arrow1.transform, "箭头01起始");
                tips1.SetActive(true);
                RunAnimation(tips1.transform, "文字01起始");
            }
            isDrag = true;
        });
    }

    /// <summary>
    /// 牌组替补
    /// </summary>
    private void SurplusCardReplace()
    {
        for (int i = 0; i < cardCtrls.Count; i++)
        {
            CardCtrl cc = cardCtrls[i];
            // Stops at the first inactive card, leaving any later cards where they are.
            if (!cc.gameobject.activeSelf) return;
            cc.transform.DOLocalMove(DragCardPosition[i], CardMoveTimes);
            if (i == 0)
            {
                // 替补牌组即将拖动
                cc.transform.DOScale(new Vector3(2, 2, 1), CardMoveTimes);
                // The new front card gets the same merge callback, so each merge keeps handing the
                // drag role down the hand.
                cc.SetDrag((_merge) =>
                {
                    _merge.MergeNumber(cc.Number, () =>
                    {
                        SurplusCardReplace(); // 牌组替补
                        if (GetMergeItemsBaseTarget(_merge.ColumnIndex))
                            return;
                        isDrag = true; // 转到可拖动状态
                    });
                }, OnDrag, OnPointerDown, OnPointerUp);
            }
        }
    }

    /// <summary>
    /// 补充合成物品位置
    /// </summary>
    private void SupplyMergeItem()
    {
        float maxEndTimes = 0; // 计算最长时间
        List<MergeItemCtrl> mics = new List<MergeItemCtrl>(); // 新建的合成物体
        int dropIndex = 0;

        // Refills only the columns the last merge chain emptied; dropIndex, not the column, sets
        // the stagger, so a single gap drops at once.
        for (int i = 0; i < 3; i++)
        {
            if (mergeItemCtrls.ContainsKey(i)) continue;

            int number = 5;
            // Stage 1 refills with 5, stage 2 with 6 in column 0 and 7 elsewhere; any other stage
            // falls back to 5.
            if (stepNumber == 1) number = 5;
            else if (stepNumber == 2) number = i == 0 ? 6 : 7;

            MergeItemCtrl mic = Singletion<GameEntityManager>.Instance.CreateMergeItem(MergeFrame, number, MergeEffectFrame);
            mic.ColumnIndex = i;
            mic.LineIndex = 0;

            mic.transform.localPosition = MergeFrameLeftTop + new Vector2(MergeItemCtrl.size.x * i, MergeItemCtrl.size.y * 0);
            mergeItemCtrls.Add(i, mic);
            mics.Add(mic);

            float posY = (-MergeFrame.sizeDelta.y + MergeItemCtrl.size.y) / 2 + MergeItemCtrl.size.y * 0;
            float delay = MergeDropColumnInterval * dropIndex;
            if (delay > maxEndTimes) maxEndTimes = delay;
            TimeReckon tr = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(mic.gameobject);
            tr.StartTimerForSecond(delay, () =>
            {
                mic.transform.DOLocalMoveY(posY, MergeItemDropTimes);
            });
            dropIndex++;
        }

        // Advanced before the timer, so the callback below already sees the new stage: 1→2 after
        // the first merge, 2→3 after the second.
        stepNumber++;

        TimeReckon trr = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject);
        trr.StartTimerForSecond(maxEndTimes + MergeItemDropTimes, () =>
        {
            // Stage 3 swaps the first arrow and text for the second set, steering the player to
            // the next target column.
            if (stepNumber == 2)
            {
                teachAni.SetTrigger("1");
            }
            else if (stepNumber == 3)
            {
                teachAni.SetTrigger("2");
                RunAnimation(arrow1.transform, "箭头01结束", () =>
                {
                    arrow1.SetActive(false);
                });
                arrow2.SetActive(true);
                RunAnimation(arrow2.transform, "箭头02起始");
                RunAnimation(tips1.transform, "文字01结束", () =>
                {
                    tips1.SetActive(false);
                });
                tips2.SetActive(true);
                RunAnimation(tips2.transform, "文字02起始");
            }

            isDrag = true;
        });
    }

    #region 拖动操作

    /// <summary>
    /// 拖动
    /// </summary>
    /// <param name="eventData"></param>
    private void OnDrag(PointerEventData eventData)
    {
        if (!isDrag) return;

        CardCtrl cc = cardCtrls[0];
        // The pointer is converted through the UI camera so the card follows the finger in world
        // space.
        Vector3 worldPos = UIManager.Instance.uiCamera.ScreenToWorldPoint(eventData.position);
        cc.transform.position = new Vector2(worldPos.x, worldPos.y) + Deviation;

        // The raycast uses the card's own screen position, offset included, not the raw pointer.
        MergeRaycast merge = GetRaycastLine(UIManager.Instance.uiCamera.WorldToScreenPoint(cc.transform.position));

        // Nothing changes while hovering the same target, which avoids re-toggling its highlight
        // on every drag event.
        if (curMerge == merge) return;

        // 高亮处理
        if (curMerge != null) curMerge.mergeItem.SetHighLight(false);
        curMerge = merge;
        if (curMerge == null) { return; }
        // Stages 1 and 2 accept only column 1 and stage 3 only column 2; any other hit clears
        // curMerge, so releasing there snaps the card back.
        if (stepNumber == 1 || stepNumber == 2)
        {
            if (merge.mergeItem.ColumnIndex != 1)
            {
                curMerge = null;
                return;
            }
        }
        else if (stepNumber == 3)
        {
            if (merge.mergeItem.ColumnIndex != 2)
            {
                curMerge = null;
                return;
            }
        }
        curMerge.mergeItem.SetHighLight(true);
    }

    /// <summary>
    /// 开始点击按住
    /// </summary>
    /// <param name="eventData"></param>
    private void OnPointerDown(PointerEventData eventData)
    {
        if (!isDrag) return;
        teachAni.SetTrigger("Hide");
    }

    /// <summary>
    /// 点击弹起
    /// </summary>
    /// <param name="eventData"></param>
    private void OnPointerUp(PointerEventData eventData)
    {
        if (!isDrag) return;

        CardCtrl cardCtrl = cardCtrls[0];

        // No valid target: the card returns to slot 0 and the finger hint for the current stage
        // reappears.
        if (curMerge == null)
        {
            cardCtrl.transform.DOLocalMove(DragCardPosition[0], SurplusDropTimes);
            if (stepNumber == 2 || stepNumber == 1)
            {
                teachAni.SetTrigger("1");
            }
            else if (stepNumber == 3)
            {
                teachAni.SetTrigger("2");
            }
            return;
        }

        // Dragging is locked from here until a refill timer re-enables it, so a second card can't
        // be dropped mid-merge.
        isDrag = false;
        // Removed before SurplusCardReplace runs, so the remaining cards move up one slot.
        cardCtrls.RemoveAt(0);
        curMerge.mergeItem.SetHighLight(false);

        Singleton<SoundManage>.Instance.PlayMusic(SoundManage.CardMerge);
        cardCtrl.transform.DOMove(curMerge.transform.position, SurplusDropTimes);
        cardCtrl.RunAnimation("Merge", () =>
        {
            Singletion<GameEntityManager>.Instance.RecoveryCard(cardCtrl);
        });
        // Hands the target item to the action the card was given; for the front card this is the
        // callback that merges and starts detection.
        if(cardCtrl.MergeAction != null)
            cardCtrl.MergeAction.Invoke(curMerge.mergeItem);
    }

    /// <summary>
    /// 投射检测
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public static MergeRaycast GetRaycastLine(Vector2 position)
    {
        PointerEventData pointerEventData = new PointerEventData(EventSystem.current) { position = position };
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerEventData, results);
        // Returns the first hit that carries a MergeRaycast, in the order RaycastAll returns them;
        // null when nothing matches.
        if (results.Count > 0)
        {
            for (int i = 0; i < results.Count; i++)
            {
                MergeRaycast r = results[i].gameObject.GetComponent<MergeRaycast>();
                if (r != null) return r;
            }

            return null;
        }

        return null;
    }

    #endregion

    #region 合成检测

    /// <summary>
    /// 向两边合成检测
    /// </summary>
    /// <param name="_column">开始列</param>
    /// <returns></returns>
    public bool GetMergeItemsBaseTarget(int _column = 0)
    {
        // Detection state is shared fields, so each call resets it before walking from the start
        // column.
        mergetStepDataList.Clear();
        detectionMergeList.Clear();
        stepCount = 0;

        int step = 0;
        // Expects every column key to be present; all three are, since the previous refill
        // completed before dragging was re-enabled.
        MergeItemCtrl currMerge = mergeItemCtrls[_column];
        detectionMergeList.Add(currMerge);
        // Count - 1 is treated as the last column index, which relies on keys running 0..Count-1.
        if (_column < mergeItemCtrls.Count - 1) GetNextMergeBaseTarget(currMerge, step + 1, _column + 1);
        if (_column > 0) GetNextMergeBaseTarget(currMerge, step + 1, _column - 1);
        MergeAnimation(currMerge);
        return true;
    }

    /// <summary>
    /// Follows a neighbour only when its number equals the item it came from, then keeps spreading
    /// from there.
    /// </summary>
    private void GetNextMergeBaseTarget(MergeItemCtrl _last, int _step, int _column = 0)
    {
        MergeItemCtrl mergeItemCtrl = mergeItemCtrls[_column];
        if (mergeItemCtrl.Number == _last.Number)
        {
            if (_step > stepCount) stepCount = _step;
            if (!detectionMergeList.Contains(mergeItemCtrl))
            {
                detectionMergeList.Add(mergeItemCtrl);
                mergetStepDataList.Add(new MergeStepData(_last, mergeItemCtrl, _step));
                // Continues through the overload below, which links further neighbours without
                // comparing numbers.
                GetMergeItemsBaseTarget(mergeItemCtrl, _step + 1, _column);
            }
        }
    }

    /// <summary>
    /// Links the unvisited neighbours on both sides of _column at depth _step and recurses from
    /// each one.
    /// </summary>
    private void GetMergeItemsBaseTarget(MergeItemCtrl _last, int _step, int _column = 0)
    {
        MergeItemCtrl mergeItemCtrl;
        if (_column < mergeItemCtrls.Count - 1)
        {
            mergeItemCtrl = mergeItemCtrls[_column + 1];
            if (_step > stepCount) stepCount = _step;
            if (!detectionMergeList.Contains(mergeItemCtrl))
            {
                detectionMergeList.Add(mergeItemCtrl);
                mergetStepDataList.Add(new MergeStepData(_last, mergeItemCtrl, _step));
                GetMergeItemsBaseTarget(mergeItemCtrl, _step + 1, _column + 1);
            }
        }

        if (_column > 0)
        {
            mergeItemCtrl = mergeItemCtrls[_column - 1];
            if (_step > stepCount) stepCount = _step;
            if (!detectionMergeList.Contains(mergeItemCtrl))
            {
                detectionMergeList.Add(mergeItemCtrl);
                mergetStepDataList.Add(new MergeStepData(_last, mergeItemCtrl, _step));
                GetMergeItemsBaseTarget(mergeItemCtrl, _step + 1, _column - 1);
            }
        }
    }

    /// <summary>
    /// 合成动画
    /// </summary>
    private void MergeAnimation(MergeItemCtrl _target)
    {
        Singleton<SoundManage>.Instance.PlayMusic(SoundManage.Merge);
        foreach (MergeStepData item in mergetStepDataList)
        {
            // The delay argument is stepCount minus the link's depth: with stepCount 2, depth-2
            // links pass 0 and depth-1 links pass 1.
            item.RunAnimation(stepCount - item.StepNumber, () =>
            {
                // 合成逻辑动画第一帧开始
                int sibling = item.target.transform.GetSiblingIndex() - 1;
                sibling = sibling < 0 ? 0 : sibling;
                // Moved just below the target in sibling order so the target draws over it while
                // it slides in.
                item.merge.transform.SetSiblingIndex(sibling);

                // Removed from the board at slide start, leaving a gap that SupplyMergeItem
                // refills.
                mergeItemCtrls.Remove(item.merge.ColumnIndex);
                item.merge.transform.DOLocalMove(item.target.transform.localPosition, MergeStepData.MergeTime)
                    .onComplete = () =>
                {
                    item.merge.MergeRecovery(); // 回收列表回收
                };
            });
        }

        TimeReckon trr = Singletion<TimeReckonManager>.Instance.CreateTimeReckon("MergeAnimationTime", gameobject);
        // Waits for every link's slide plus 0.1s: stepCount 2 waits two merge times plus 0.1s, and
        // with no links only 0.1s.
        trr.StartTimerForSecond(stepCount * MergeStepData.MergeTime + CardMoveTimes, () =>
        {
            // 合成动画全部结束
            _target.MergeNumber();
            MergeEffectCtrl mec = Singletion<GameEntityManager>.Instance.CreateMergeEffect(MergeEffectFrame,
                _target.Number, _target.transform.position);
            mec.RunAnimation("Eliminate");
            // 进行补充合成物的逻辑
            if (stepNumber == 3)
            {
                // Third-stage merge ends the guided play: hints switch to the final text and the
                // hand is hidden instead of refilling.
                continueBtn.SetActive(true);
                teachAni.SetTrigger("3");
                RunAnimation(arrow2.transform, "箭头02结束", () =>
                {
                    arrow2.SetActive(false);
                });
                RunAnimation(tips2.transform, "文字02结束", () =>
                {
                    tips2.SetActive(false);
                });
                tips3.SetActive(true);
                RunAnimation(tips3.transform, "文字03起始");
                dragCardBg.SetActive(false);
                CardFrame.gameObject.SetActive(false);
                return;
            }

            // Refills the emptied columns, advances the stage and re-enables dragging.
            SupplyMergeItem();
        });
    }

    #endregion

    /// <summary>
    /// 教程结束
    /// </summary>
    private void TeachOver()
    {
        ClearCards();
        ClearMergeItems();

        // Switches the game type back to normal before entering the run state.
        Singletion<GameManager>.Instance.gameType = GameType.Normal;
        GameStateManager.Instance.EnterNextState(GameStateEnum.Run);
    }

    #endregion

    #endregion

    #endregion
}

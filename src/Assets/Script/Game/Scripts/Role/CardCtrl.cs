/*
 * Wraps a number card's GameObject so it can be dragged onto a merge item. A CardRaycast component
 * added to the object forwards pointer down, drag and up events to this controller. Custom drag,
 * down or up callbacks given to SetDrag take over those events. Otherwise the card follows the
 * pointer and highlights the MergeRaycast under it that GameManager.DetectionCourse accepts. On
 * release it either slides back to its slot or flies to the item, plays "Merge" and calls
 * MergeAction. OnDestroy clears the callbacks and returns the object to GamePoolManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// 卡牌：拖到数字项上改变它的数字
/// </summary>
public class CardCtrl : BaseCtrl, IUIAnimator
{
    /// <summary>数字</summary>
    public int Number { get; private set; }

    /// <summary>合成回调</summary>
    public Action<MergeItemCtrl> MergeAction { get; private set; }

    UIAnimator uIAnimator;

    /// <summary>
    /// Added in the constructor and destroyed in OnDestroy before the object goes back to the pool;
    /// it links Unity's event system to this controller.
    /// </summary>
    CardRaycast raycast;

    /// <summary>
    /// When set, each of these replaces the card's own handling of that event entirely, because the
    /// handler returns right after calling it.
    /// </summary>
    Action<PointerEventData> dragAction;
    Action<PointerEventData> downAction;
    Action<PointerEventData> upAction;

    /// <summary>是否按住</summary>
    bool isPress;

    /// <summary>当前投射的数字项</summary>
    MergeRaycast curMerge;

    public CardCtrl(GameObject _go, int _num) : base(_go)
    {
        Number = _num;
        uIAnimator = transform.GetComponent<UIAnimator>();
        // Positive numbers get a leading plus sign: 3 shows "+3", while -2 and 0 show "-2" and
        // "0".
        transform.Find("Text_Num").GetComponent<Text>().text = Number > 0 ? "+" + Number : Number.ToString();
        raycast = gameobject.AddComponent<CardRaycast>();
        raycast.card = this;
    }

    public void RunAnimation(string _name, Action _action = null)
    {
        uIAnimator.RunAnimation(_name, _action);
    }

    /// <summary>
    /// 设置拖动：只给合成回调时由卡牌自己处理拖动
    /// </summary>
    public void SetDrag(Action<MergeItemCtrl> _merge, Action<PointerEventData> _drag = null, Action<PointerEventData> _down = null, Action<PointerEventData> _up = null)
    {
        MergeAction = _merge;
        dragAction = _drag;
        downAction = _down;
        upAction = _up;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (downAction != null) { downAction(eventData); return; }
        // A press only counts when a merge callback is set and GameManager allows dragging;
        // otherwise the drag and up handlers do nothing.
        if (MergeAction == null || !Singletion<GameManager>.Instance.isDrag) return;
        isPress = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (dragAction != null) { dragAction(eventData); return; }
        if (!isPress) return;
        Vector3 worldPos = UIManager.Instance.uiCamera.ScreenToWorldPoint(eventData.position);
        // The card follows the pointer shifted by UIGameTeach.Deviation, and the ray test below
        // uses the card's new screen position, not the raw pointer.
        transform.position = new Vector2(worldPos.x, worldPos.y) + UIGameTeach.Deviation;

        MergeRaycast merge = UIGameTeach.GetRaycastLine(UIManager.Instance.uiCamera.WorldToScreenPoint(transform.position));
        // An item rejected by DetectionCourse is treated like no item, so it is never highlighted
        // or merged into.
        if (merge != null && !Singletion<GameManager>.Instance.DetectionCourse(merge)) merge = null;
        // The highlight changes only when the item under the card changes, and the old item is
        // turned off before the new one is turned on.
        if (curMerge == merge) return;
        if (curMerge != null) curMerge.mergeItem.SetHighLight(false);
        curMerge = merge;
        if (curMerge != null) curMerge.mergeItem.SetHighLight(true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (upAction != null) { upAction(eventData); return; }
        if (!isPress) return;
        isPress = false;
        if (curMerge == null)
        {
            // Dropped on nothing: the card tweens back to the first drag slot position and stays
            // in play.
            transform.DOLocalMove(UIGameRun.DragCardPosition[0], UIGameRun.SurplusDropTimes);
            return;
        }

        MergeItemCtrl merge = curMerge.mergeItem;
        curMerge = null;
        // Once this is false, OnPointerDown ignores presses on every card until the flag is set
        // again.
        Singletion<GameManager>.Instance.isDrag = false;
        if (Singletion<GameManager>.Instance.isCourse)
        {
            UIManager.Instance.ClosePage<UIGameCourse>();
        }
        Singletion<GameManager>.Instance.cardCtrls.Remove(this);
        if (Singletion<GameManager>.Instance.gameType == GameType.Normal)
        {
            Singletion<GameManager>.Instance.mergeStep++;
        }
        merge.SetHighLight(false);

        Singleton<SoundManage>.Instance.PlayMusic(SoundManage.CardMerge);
        transform.DOMove(merge.transform.position, UIGameRun.SurplusDropTimes);
        RunAnimation("Merge", () =>
        {
            // The card is handed to GameEntityManager only after the Merge animation ends.
            Singletion<GameEntityManager>.Instance.RecoveryCard(this);
        });
        // The merge callback runs at once, while the move tween and the animation are still
        // playing.
        MergeAction(merge);
    }

    protected override void OnDestroy()
    {
        MergeAction = null;
        dragAction = downAction = upAction = null;
        isPress = false;
        UnityEngine.Object.Destroy(raycast);
        GamePoolManager.RecoverCard(gameobject);
    }
}

/// <summary>
/// 卡牌接收拖动事件
/// </summary>
public class CardRaycast : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public CardCtrl card { get; set; }

    public void OnPointerDown(PointerEventData eventData) { card.OnPointerDown(eventData); }

    public void OnDrag(PointerEventData eventData) { card.OnDrag(eventData); }

    public void OnPointerUp(PointerEventData eventData) { card.OnPointerUp(eventData); }
}

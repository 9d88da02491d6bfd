// Stand-in for Unity's UnityEngine.EventSystems: EventSystem (RaycastAll over the active graphics, topmost first),
// pointer event data, raycast results and the pointer handler interfaces.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unlike Unity, where EventSystem.current stays null until an EventSystem is enabled, this
    /// stub creates one on the first read. It is a persistent object, and the getter never returns
    /// null.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public abstract class BaseRaycaster : UIBehaviour { }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual bool used => m_Used;
        public virtual void Use() => m_Used = true;
        public virtual void Reset() => m_Used = false;
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
        internal EventSystem eventSystem;
        public GameObject selectedObject { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject pointerEnter { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
        public int pointerId { get; set; }
        public int clickCount { get; set; }
        public float clickTime { get; set; }
        public InputButton button { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public BaseRaycaster module;
        public float distance;
        public int index, depth, sortingLayer, sortingOrder;
        public Vector2 screenPosition;
        public bool isValid => gameObject != null;
        public override string ToString() => gameObject == null ? "" : $"Name: {gameObject.name}, sortingOrder: {sortingOrder}, index: {index}";
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class EventSystem : UIBehaviour
    {
        static EventSystem cur;
        public static EventSystem current
        {
            get
            {
                if (cur == null)
                {
                    var g = new GameObject("EventSystem");
                    DontDestroyOnLoad(g);
                    cur = (EventSystem)g.AddInternal(typeof(EventSystem));
                }
                return cur;
            }
            set => cur = value;
        }
        void OnEnable() { if (cur == null) cur = this; }
        void OnDisable() { if (ReferenceEquals(cur, this)) cur = null; }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var hits = new List<(Graphic g, int order, int draw)>();
            int draw = 0;
            foreach (var r in Player.Roots()) Walk(r, eventData.position, 0, false, false, hits, ref draw);
            // Results have no raycaster module and no distance, unlike Unity's. They are ordered
            // only by canvas sortingOrder, highest first, and then by visit order, with graphics
            // visited later coming first.
            hits.Sort((a, b) => a.order != b.order ? b.order.CompareTo(a.order) : b.draw.CompareTo(a.draw));
            for (int i = 0; i < hits.Count; i++)
                raycastResults.Add(new RaycastResult { gameObject = hits[i].g.gameObject, index = i, depth = hits[i].draw, sortingOrder = hits[i].order, screenPosition = eventData.position });
        }

        static void Walk(GameObject g, Vector2 p, int order, bool inCanvas, bool blocked, List<(Graphic, int, int)> hits, ref int draw)
        {
            if (g.destroyed || !g.activeSelf) return;
            foreach (var c in g.components)
            {
                if (c is Canvas cv && cv.enabled) { if (cv.overrideSorting || !inCanvas) order = cv.sortingOrder; inCanvas = true; }
                if (c is CanvasGroup cg && cg.enabled && !cg.blocksRaycasts) blocked = true;
            }
            foreach (var c in g.components)
                if (c is Graphic gr && !blocked && gr.enabled && gr.raycastTarget && Hit(gr, p)) hits.Add((gr, order, draw));
            draw++;
            foreach (var ch in g.tr.children.ToArray()) Walk(ch.go, p, order, inCanvas, blocked, hits, ref draw);
        }

        static bool Hit(Graphic g, Vector2 p)
        {
            var t = g.rectTransform;
            var c = Engine.WorldToScreen(t.position);
            var s = Vector2.Scale(t.sizeDelta, t.lossyScale);
            // A graphic is hit when the point lies inside an axis-aligned box of its scaled size,
            // centered on its projected position. Unlike Unity, this test ignores the pivot and
            // rotation.
            return Math.Abs(p.x - c.x) <= Math.Abs(s.x) / 2f && Math.Abs(p.y - c.y) <= Math.Abs(s.y) / 2f;
        }
    }
}

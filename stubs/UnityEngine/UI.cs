// Stand-in for Unity's UI (UnityEngine.UI: Graphic, Image, Text, RawImage, Button, Slider, GraphicRaycaster)
// and UnityEngine.Events (UnityAction, UnityEvent).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> calls = new List<Delegate>();
        protected void Add(Delegate d) { if (d != null) calls.Add(d); }
        protected void Remove(Delegate d) { int i = calls.LastIndexOf(d); if (i >= 0) calls.RemoveAt(i); }
        public void RemoveAllListeners() => calls.Clear();
        /// <summary>
        /// Always 0 here, while Unity counts listeners serialized in the Inspector; only listeners
        /// added in code exist in this stub.
        /// </summary>
        public int GetPersistentEventCount() => 0;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (var d in calls.ToArray()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (var d in calls.ToArray()) ((UnityAction<T0>)d)(arg0); }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Color col = Color.white;
        public virtual Color color { get => col; set => col = value; }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        float fill = 1f;
        public Sprite sprite { get; set; }
        /// <summary>
        /// Aliases sprite, so setting it replaces sprite, while in Unity overrideSprite is kept
        /// apart and only shadows sprite while it is set.
        /// </summary>
        public Sprite overrideSprite { get => sprite; set => sprite = value; }
        public Type type { get; set; }
        public bool preserveAspect { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        public override void SetNativeSize()
        {
            if (sprite != null && sprite.rect.width > 0f && rectTransform != null) rectTransform.sizeDelta = sprite.rect.size;
        }
    }

    public class Text : MaskableGraphic
    {
        string t = "";
        public virtual string text { get => t; set => t = value ?? ""; }
        public int fontSize { get; set; } = 14;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
        public override void SetNativeSize()
        {
            if (texture != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.components)
                    if (c is CanvasGroup g && g.enabled) { if (!g.interactable) return false; if (g.ignoreParentGroups) return true; }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent click = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => click; set => click = value; }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // eventData is ignored, so a click from any pointer button invokes onClick, while
            // Unity's Button reacts only to the left button.
            if (!IsActive() || !IsInteractable()) return;
            click.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float v;
        public float minValue { get; set; } = 0f;
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public virtual float value
        {
            get => v;
            set
            {
                var n = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) n = Mathf.Round(n);
                if (n == v) return;
                v = n;
                onValueChanged?.Invoke(n);
            }
        }
        public float normalizedValue { get => Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, v); set => this.value = Mathf.Lerp(minValue, maxValue, value); }
    }

    public class GraphicRaycaster : BaseRaycaster { }
}

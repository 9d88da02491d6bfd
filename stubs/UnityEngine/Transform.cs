// Stand-in for Unity's engine (hierarchy): Transform and RectTransform (every GameObject's transform is a RectTransform).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => parentT == null ? lp : parentT.TransformPoint(lp);
            set => lp = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? lr : parentT.rotation * lr;
            set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p) { for (var t = this; t != null; t = t.parentT) p = t.lp + t.lr * Vector3.Scale(t.ls, p); return p; }
        public Vector3 InverseTransformPoint(Vector3 w)
        {
            if (parentT != null) w = parentT.InverseTransformPoint(w);
            var d = Quaternion.Inverse(lr) * (w - lp);
            return new Vector3(Div(d.x, ls.x), Div(d.y, ls.y), Div(d.z, ls.z));
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public void Translate(Vector3 v) => lp += lr * v;
        public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void Rotate(Vector3 eulers, Space relativeTo) { if (relativeTo == Space.Self) Rotate(eulers); else rotation = Quaternion.Euler(eulers) * rotation; }

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (ReferenceEquals(t, p)) return true; return false; }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (Dead(p)) p = null;
            if (ReferenceEquals(p, parentT) || destroyed) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("Can't set a transform as its own descendant's child."); return; }
            bool was = go.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            Detach();
            parentT = p;
            if (p != null) p.children.Add(this); else if (!go.asset) Engine.roots.Add(go);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            bool now = go.activeInHierarchy;
            if (was != now) Engine.Activation(go, now);
        }
        internal void Detach()
        {
            if (parentT != null) parentT.children.Remove(this); else Engine.roots.Remove(go);
            parentT = null;
        }

        public Transform GetChild(int index)
        {
            // Unity throws for any index past the last child, but here a placeholder object first
            // creates children named "Child" plus their index until the index exists, so only
            // non-placeholder or destroyed transforms reach the throw.
            if (index >= children.Count && go.placeholder && !destroyed) while (children.Count <= index) Engine.MakeChild(this, "Child" + children.Count);
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }
        public Transform Find(string n) => Find(n, true);
        internal Transform FindReal(string n) => Find(n, false);
        Transform Find(string n, bool make)
        {
            if (n == null) return null;
            var cur = this;
            foreach (var seg in n.Split('/'))
            {
                if (seg.Length == 0) continue;
                Transform next = null;
                foreach (var c in cur.children) if (c.go.objName == seg) { next = c; break; }
                if (next == null)
                {
                    // Unity's Find returns null when a segment matches no child, while this stub
                    // does so only for non-placeholder or destroyed parents and otherwise creates
                    // the missing child with that segment's name.
                    if (!make || !cur.go.placeholder || cur.destroyed) return null;
                    next = Engine.MakeChild(cur, seg);
                }
                cur = next;
            }
            return cur;
        }

        List<Transform> Siblings => parentT != null ? parentT.children : null;
        public int GetSiblingIndex()
        {
            if (Siblings != null) return Siblings.IndexOf(this);
            int i = 0; foreach (var r in Engine.roots) { if (ReferenceEquals(r, go)) return i; if (!r.destroyed) i++; }
            return 0;
        }
        public void SetSiblingIndex(int index)
        {
            if (Siblings != null) { var s = Siblings; s.Remove(this); s.Insert(Math.Clamp(index, 0, s.Count), this); return; }
            if (go.asset) return;
            var roots = Engine.roots; roots.Remove(go); roots.Insert(Math.Clamp(index, 0, roots.Count), go);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition { get => new Vector2(lp.x, lp.y); set => lp = new Vector3(value.x, value.y, lp.z); }
        public Vector3 anchoredPosition3D { get => lp; set => lp = value; }
        /// <summary>
        /// Size comes from sizeDelta alone, and anchorMin and anchorMax are stored but never read,
        /// whereas in Unity the rect also grows by the anchor spread times the parent's size.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
    }
}

// Stand-in for DOTween (DG.Tweening): tweens, callbacks and the Transform shortcuts the game calls. Own code.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Every tween is advanced by one hidden runner object kept across scene loads. A tween reads
    /// its start value on its first update, not when it is created. After that, Advance sets the
    /// property each frame from elapsed over duration, and once the end is reached it runs
    /// onComplete.
    /// </summary>
    public delegate void TweenCallback();

    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sideways2D }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal UnityEngine.Object target;
        internal float duration, elapsed;
        internal bool started;
        internal abstract void Begin();
        internal abstract void Apply(float t);
    }

    public class Tweener : Tween
    {
        readonly Action begin;
        readonly Action<float> apply;
        internal Tweener(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
        {
            this.target = target; this.duration = Math.Max(0f, duration); this.begin = begin; this.apply = apply;
        }
        internal override void Begin() => begin();
        internal override void Apply(float t) => apply(t);
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }
    }

    // The hidden runner: advances every live tween by Time.deltaTime once per frame.
    public class DOTweenComponent : MonoBehaviour
    {
        void Update() { if (TweenManager.runner == this) TweenManager.Advance(Time.deltaTime); }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> live = new List<Tween>();
        internal static DOTweenComponent runner;

        internal static Tweener Add(Tweener t)
        {
            if (runner == null)
            {
                live.Clear(); // tweens of a world whose runner was destroyed (Player.Reset) are gone with it
                var go = new GameObject("[DOTween]");
                runner = go.AddComponent<DOTweenComponent>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
            live.Add(t);
            return t;
        }

        internal static void Advance(float dt)
        {
            foreach (var t in live.ToArray())
            {
                if (t.target == null) { live.Remove(t); continue; }
                if (!t.started) { t.started = true; t.Begin(); }
                t.elapsed += dt;
                // Progress is elapsed/duration with no ease curve. Halfway through a 2 s DOMove
                // the object sits at the midpoint, where DOTween's default OutQuad ease would
                // already have covered three quarters of the way.
                if (t.elapsed < t.duration) { t.Apply(t.elapsed / t.duration); continue; }
                t.Apply(1f);
                live.Remove(t);
                var cb = t.onComplete;
                if (cb == null) continue;
                try { cb(); }
                catch (Exception e) { Player.log?.Invoke("[DOTween] error inside onComplete: " + e); } // DOTween safe mode
            }
        }

        internal static Tweener To<T>(UnityEngine.Object target, Func<T> get, Action<T> set, Func<T, T, float, T> lerp, T end, float duration)
        {
            T from = default;
            return Add(new Tweener(target, duration, () => from = get(), t => set(t >= 1f ? end : lerp(from, end, t))));
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
        internal static float Lerp(float a, float b, float t) => a + (b - a) * t;
        internal static Color Lerp(Color a, Color b, float t) => new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));
        internal static float Snap(float v, bool snapping) => snapping ? (float)Math.Round(v) : v;
        internal static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v;
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => TweenManager.To(target, () => target.position, v => target.position = TweenManager.Snap(v, snapping), TweenManager.Lerp, endValue, duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => TweenManager.To(target, () => target.localPosition, v => target.localPosition = TweenManager.Snap(v, snapping), TweenManager.Lerp, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => TweenManager.To(target, () => target.localPosition.x, x =>
            {
                var p = target.localPosition; p.x = TweenManager.Snap(x, snapping); target.localPosition = p;
            }, TweenManager.Lerp, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => TweenManager.To(target, () => target.localPosition.y, y =>
            {
                var p = target.localPosition; p.y = TweenManager.Snap(y, snapping); target.localPosition = p;
            }, TweenManager.Lerp, endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => TweenManager.To(target, () => target.localScale, v => target.localScale = v, TweenManager.Lerp, endValue, duration);

        // Moves at constant speed along the path from the current local position through the waypoints.
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // pathMode and gizmoColor are never read here, whereas DOTween uses gizmoColor to draw
            // the path in the editor Scene view.
            Vector3[] pts = null;
            float[] dist = null;
            Vector3 end = path != null && path.Length > 0 ? path[path.Length - 1] : default;
            return TweenManager.Add(new Tweener(target, duration, () =>
            {
                var nodes = new List<Vector3> { target.localPosition };
                if (path != null) nodes.AddRange(path);
                end = nodes[nodes.Count - 1];
                pts = pathType == PathType.CatmullRom ? Spline(nodes, Math.Max(1, resolution)) : nodes.ToArray();
                dist = new float[pts.Length];
                for (int i = 1; i < pts.Length; i++) dist[i] = dist[i - 1] + Vector3.Distance(pts[i - 1], pts[i]);
            }, t =>
            {
                float total = dist[dist.Length - 1];
                if (t >= 1f || total <= 0f) { target.localPosition = end; return; }
                float d = t * total;
                int i = 1;
                while (i < dist.Length - 1 && dist[i] < d) i++;
                float seg = dist[i] - dist[i - 1];
                target.localPosition = seg > 0f ? TweenManager.Lerp(pts[i - 1], pts[i], (d - dist[i - 1]) / seg) : pts[i];
            }));
        }

        static Vector3[] Spline(List<Vector3> n, int res)
        {
            var o = new List<Vector3> { n[0] };
            for (int i = 0; i < n.Count - 1; i++)
            {
                Vector3 p0 = n[Math.Max(0, i - 1)], p1 = n[i], p2 = n[i + 1], p3 = n[Math.Min(n.Count - 1, i + 2)];
                for (int s = 1; s <= res; s++)
                {
                    float u = (float)s / res, u2 = u * u, u3 = u2 * u;
                    o.Add((p1 * 2f + (p2 - p0) * u + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * u2 + (p1 * 3f - p0 - p2 * 3f + p3) * u3) * 0.5f);
                }
            }
            return o.ToArray();
        }
    }
}

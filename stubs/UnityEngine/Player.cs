// Stand-in for Unity's engine (the player loop): the host API Player, life cycle messages, coroutines and yield
// instructions, deferred Destroy, scene loading and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Player
    {
        public static float frameStep = 1f / 60f;
        public static string prefsPath;
        public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static Action<int> sceneLoader;
        public static float time;
        public static int frameCount;
        public static Action<string> log = Console.WriteLine;

        public static void Frame()
        {
            if (Engine.inFrame) throw new InvalidOperationException("Player.Frame() called inside a frame");
            // Time advances by the fixed frameStep on each call rather than by wall-clock time, so
            // deltaTime, Time.time and unscaledTime are deterministic; in Unity they follow real
            // elapsed time.
            Time.unscaledDeltaTime = frameStep;
            Time.deltaTime = frameStep * Time.timeScale;
            time += Time.deltaTime;
            Time.unscaledTime += frameStep;
            frameCount++;
            Engine.inFrame = true;
            try
            {
                Engine.RunStarts();
                // FixedUpdate runs exactly once per frame here, whereas Unity runs it zero or more
                // times per frame depending on fixedDeltaTime and elapsed time.
                Engine.Each(m => m.FixedUpdate);
                Engine.RunStarts();
                Engine.Each(m => m.Update);
                Engine.ResumeCoroutines(false);
                Engine.Each(m => m.LateUpdate);
                Engine.eof = true;
                Engine.ResumeCoroutines(true);
                Engine.eof = false;
                Engine.FlushDestroys();
            }
            finally { Engine.inFrame = Engine.eof = false; }
            Engine.LoadPendingScene();
            Engine.Cleanup();
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Ceiling(seconds / frameStep - 1e-4);
            for (int i = 0; i < n; i++) Frame();
        }

        public static void Pause(bool paused)
        {
            foreach (var mb in Engine.scripts.ToArray())
                if (mb.msgs.Pause != null && mb.awoken && !mb.destroyed && mb.go.activeInHierarchy) Engine.Call(mb, mb.msgs.Pause, new object[] { paused });
        }

        public static void Reset() => Engine.Reset();

        public static IEnumerable<GameObject> Roots() { var l = new List<GameObject>(); foreach (var r in Engine.roots) if (!r.destroyed) l.Add(r); return l; }

        public static Vector2 ScreenPosition(Transform t) => Engine.WorldToScreen(t.position);

        public static bool Click(GameObject go)
        {
            if (Object.Dead(go) || !go.activeInHierarchy) return false;
            var target = Engine.Bubble<IPointerClickHandler>(go);
            if (target == null) return false;
            var p = ScreenPosition(go.transform);
            var ed = new PointerEventData(EventSystem.current) { position = p, pressPosition = p, pointerPress = target, clickCount = 1 };
            bool any = false;
            foreach (var c in target.components.ToArray())
            {
                if (!(c is IPointerClickHandler h) || !Engine.Live(c)) continue;
                if (c is Selectable s && !s.IsInteractable()) continue;
                any = true;
                Engine.Safe(() => h.OnPointerClick(ed));
            }
            return any;
        }

        public static void Drag(GameObject go, Vector2 screenTo, int steps = 10)
        {
            if (Object.Dead(go) || !go.activeInHierarchy) return;
            if (steps < 1) steps = 1;
            Vector2 start = ScreenPosition(go.transform), prev = start;
            var ed = new PointerEventData(EventSystem.current) { position = start, pressPosition = start };
            var down = Engine.Bubble<IPointerDownHandler>(go);
            ed.pointerPress = down ?? Engine.Bubble<IPointerClickHandler>(go);
            Engine.Send<IPointerDownHandler>(down, h => h.OnPointerDown(ed));
            Frame();
            var drag = Engine.Bubble<IDragHandler>(go);
            ed.pointerDrag = drag;
            for (int i = 1; i <= steps; i++)
            {
                var p = Vector2.Lerp(start, screenTo, i / (float)steps);
                ed.position = p; ed.delta = p - prev; prev = p;
                if (i == 1) { ed.dragging = true; Engine.Send<IBeginDragHandler>(drag, h => h.OnBeginDrag(ed)); }
                Engine.Send<IDragHandler>(drag, h => h.OnDrag(ed));
                Frame();
            }
            ed.position = screenTo; ed.delta = Vector2.zero;
            Engine.Send<IPointerUpHandler>(ed.pointerPress, h => h.OnPointerUp(ed));
            Engine.Send<IEndDragHandler>(drag, h => h.OnEndDrag(ed));
            ed.dragging = false;
            Frame();
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Falls through to the default case in Step and resumes after the next frame's Update like a
    /// null yield, unlike Unity, which resumes it after the next FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction { readonly Func<bool> p; public WaitUntil(Func<bool> predicate) { p = predicate; } public override bool keepWaiting => !p(); }
    public sealed class WaitWhile : CustomYieldInstruction { readonly Func<bool> p; public WaitWhile(Func<bool> predicate) { p = predicate; } public override bool keepWaiting => p(); }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
        /// <summary>
        /// unscaledTime only advances by frameStep in Player.Frame, so this waits a number of
        /// simulated frames, unlike Unity, where it measures real time.
        /// </summary>
        public override bool keepWaiting => Time.unscaledTime + 1e-4f < until;
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, inEof;
        internal int kind, frame; // kind: 0 next frame, 1 seconds, 2 end of frame, 3 another coroutine
        internal float until;
        internal Coroutine waitFor;
    }

    internal sealed class Msgs
    {
        public MethodInfo Awake, Start, Update, FixedUpdate, LateUpdate, OnEnable, OnDisable, OnDestroy, Pause;
        public bool Loop => Start != null || Update != null || FixedUpdate != null || LateUpdate != null || Pause != null;
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly HashSet<Type> addedTypes = new HashSet<Type>();
        internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pending = new List<Object>();
        static readonly List<(Object obj, float at)> timed = new List<(Object, float)>();
        static readonly Dictionary<Type, Msgs> msgCache = new Dictionary<Type, Msgs>();
        internal static bool inFrame, eof;
        static bool allowAssets;
        static int? pendingScene;

        internal static void Log(string s) => Player.log?.Invoke(s);
        internal static void LogException(Exception e) => Log("[Exception] " + e);
        internal static void Safe(Action a) { try { a(); } catch (Exception e) { LogException(e); } }
        internal static bool Live(Component c) => !c.destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled);
        internal static Vector2 WorldToScreen(Vector3 w) => new Vector2(w.x + Screen.width / 2f, w.y + Screen.height / 2f);

        // ---- messages ----
        static MethodInfo FindMethod(Type t, string name, Type[] sig)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, sig, null);
                if (m != null) return m;
            }
            return null;
        }
        internal static Msgs For(Type t)
        {
            if (msgCache.TryGetValue(t, out var m)) return m;
            var none = Type.EmptyTypes;
            m = new Msgs
            {
                Awake = FindMethod(t, "Awake", none), Start = FindMethod(t, "Start", none), Update = FindMethod(t, "Update", none),
                FixedUpdate = FindMethod(t, "FixedUpdate", none), LateUpdate = FindMethod(t, "LateUpdate", none),
                OnEnable = FindMethod(t, "OnEnable", none), OnDisable = FindMethod(t, "OnDisable", none), OnDestroy = FindMethod(t, "OnDestroy", none),
                Pause = FindMethod(t, "OnApplicationPause", new[] { typeof(bool) }),
            };
            msgCache[t] = m;
            return m;
        }
        internal static MethodInfo FindMessage(Type t, string name, object value)
        {
            MethodInfo zero = null, one = null;
            for (; t != null && t != typeof(object); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0) zero ??= m;
                    else if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) one ??= m;
                }
            return value != null ? one ?? zero : zero ?? one;
        }
        internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args = null)
        {
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
            return null;
        }
        internal static void Message(MonoBehaviour mb, string name)
        {
            var ms = mb.msgs ?? For(mb.GetType());
            var m = name == "OnEnable" ? ms.OnEnable : ms.OnDisable;
            if (m != null) Call(mb, m);
        }

        // ---- activation ----
        internal static void Awaken(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.go.activeInHierarchy) return;
            var ms = mb.msgs ??= For(mb.GetType());
            if (!mb.awoken)
            {
                mb.awoken = true;
                if (ms.Loop) scripts.Add(mb);
                if (ms.Awake != null) Call(mb, ms.Awake);
            }
            if (mb.en && !mb.destroyed && mb.go.activeInHierarchy && ms.OnEnable != null) Call(mb, ms.OnEnable);
        }
        internal static void Activation(GameObject go, bool on) => Visit(go, on, true);
        static void Visit(GameObject g, bool on, bool first)
        {
            if (g.destroyed || (!first && !g.active) || (on && !g.activeInHierarchy)) return;
            foreach (var c in g.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (on) Awaken(mb);
                else
                {
                    if (mb.awoken && mb.en) Message(mb, "OnDisable");
                    StopCoroutines(co => co.owner == mb);
                }
            }
            foreach (var ch in g.tr.children.ToArray()) Visit(ch.go, on, false);
        }
        internal static Transform MakeChild(Transform parent, string name)
        {
            var g = GameObject.Make(name, parent.go.asset);
            g.placeholder = true;
            g.tr.parentT = parent;
            parent.children.Add(g.tr);
            return g.tr;
        }
        internal static IEnumerable<Component> SceneComponents(Type type)
        {
            var stack = new Stack<GameObject>();
            for (int i = roots.Count - 1; i >= 0; i--) stack.Push(roots[i]);
            while (stack.Count > 0)
            {
                var g = stack.Pop();
                if (g.destroyed || !g.activeInHierarchy) continue;
                foreach (var c in g.components.ToArray()) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
                for (int i = g.tr.children.Count - 1; i >= 0; i--) stack.Push(g.tr.children[i].go);
            }
        }

        // ---- frame phases ----
        internal static void RunStarts()
        {
            for (int pass = 0; pass < 32; pass++)
            {
                bool any = false;
                foreach (var mb in scripts.ToArray())
                {
                    if (mb.started || mb.destroyed || !mb.en || !mb.go.activeInHierarchy) continue;
                    any = true;
                    mb.started = true;
                    if (mb.msgs.Start != null && Call(mb, mb.msgs.Start) is IEnumerator it && !mb.destroyed && mb.go.activeInHierarchy) StartCoroutine(mb, it, "Start");
                    if (mb.msgs.Pause != null && !mb.destroyed) Call(mb, mb.msgs.Pause, new object[] { false });
                }
                if (!any) break;
            }
        }
        internal static void Each(Func<Msgs, MethodInfo> pick)
        {
            foreach (var mb in scripts.ToArray())
            {
                if (!mb.started || !mb.en || mb.destroyed || !mb.go.activeInHierarchy) continue;
                var m = pick(mb.msgs);
                if (m != null) Call(mb, m);
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (Object.Dead(mb) || !mb.go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{mb?.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, routine = routine, method = method };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }
        internal static void StopCoroutines(Predicate<Coroutine> which)
        {
            foreach (var co in coroutines.ToArray()) if (!co.done && which(co)) { co.done = true; co.stack.Clear(); }
        }
        static void Step(Coroutine co)
        {
            while (!co.done && co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e); break; }
                if (co.done) return;
                if (!more) { co.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.frame = Player.frameCount; co.inEof = eof; co.waitFor = null;
                switch (y)
                {
                    case WaitForSeconds w: co.kind = 1; co.until = Player.time + w.seconds; break;
                    case WaitForEndOfFrame _: co.kind = 2; break;
                    case Coroutine other: co.kind = 3; co.waitFor = other; break;
                    default: co.kind = 0; break;
                }
                return;
            }
            co.done = true; co.stack.Clear();
        }
        internal static void ResumeCoroutines(bool endOfFrame)
        {
            int f = Player.frameCount;
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (Object.Dead(co.owner) || !co.owner.go.activeInHierarchy) { co.done = true; co.stack.Clear(); continue; }
                bool ready = endOfFrame
                    ? co.kind == 2 && (co.frame < f || !co.inEof)
                    : co.kind == 0 ? co.frame < f
                    : co.kind == 1 ? co.frame < f && Player.time + 1e-4f >= co.until
                    : co.kind == 3 && (co.waitFor == null || co.waitFor.done);
                if (ready) Step(co);
            }
        }

        // ---- destroy ----
        internal static void Destroy(Object obj, float t)
        {
            if (Object.Dead(obj)) return;
            if (t > 0f) timed.Add((obj, Player.time + t)); else pending.Add(obj);
        }
        internal static void FlushDestroys()
        {
            for (int i = timed.Count - 1; i >= 0; i--) if (Player.time + 1e-4f >= timed[i].at) { pending.Add(timed[i].obj); timed.RemoveAt(i); }
            for (int guard = 0; pending.Count > 0 && guard < 100; guard++)
            {
                var batch = pending.ToArray();
                pending.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }
        static void Gather(GameObject g, List<GameObject> all) { all.Add(g); foreach (var c in g.tr.children) Gather(c.go, all); }
        internal static void DestroyNow(Object obj)
        {
            if (Object.Dead(obj)) return;
            switch (obj)
            {
                case GameObject g:
                    {
                        if (g.asset && !allowAssets) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
                        var all = new List<GameObject>();
                        Gather(g, all);
                        foreach (var x in all)
                            if (x.activeInHierarchy)
                                foreach (var c in x.components.ToArray()) if (c is MonoBehaviour mb && mb.awoken && mb.en && !mb.destroyed) Message(mb, "OnDisable");
                        foreach (var x in all)
                            foreach (var c in x.components.ToArray()) if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed && mb.msgs.OnDestroy != null) Call(mb, mb.msgs.OnDestroy);
                        if (!g.destroyed) g.tr.Detach();
                        foreach (var x in all)
                        {
                            x.destroyed = true;
                            foreach (var c in x.components) c.destroyed = true;
                        }
                        StopCoroutines(co => co.owner.destroyed);
                        break;
                    }
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    {
                        if (c.go != null && c.go.asset && !allowAssets) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
                        if (c is MonoBehaviour mb && mb.awoken)
                        {
                            if (mb.en && mb.go.activeInHierarchy) Message(mb, "OnDisable");
                            if (mb.msgs.OnDestroy != null) Call(mb, mb.msgs.OnDestroy);
                        }
                        c.go?.components.Remove(c);
                        c.destroyed = true;
                        StopCoroutines(co => ReferenceEquals(co.owner, c));
                        break;
                    }
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        // ---- scenes and reset ----
        internal static void LoadScene(int index)
        {
            // Outside a frame the old roots are destroyed and the loader invoked at once; inside a
            // frame the load waits until the frame ends. Unity always completes LoadScene in the
            // next frame.
            if (inFrame) { pendingScene = index; return; }
            foreach (var r in roots.ToArray()) if (!r.ddol) DestroyNow(r);
            Player.sceneLoader?.Invoke(index);
        }
        internal static void LoadPendingScene()
        {
            if (pendingScene is int i) { pendingScene = null; LoadScene(i); }
        }
        internal static void Cleanup()
        {
            scripts.RemoveAll(m => m.destroyed);
            coroutines.RemoveAll(c => c.done);
        }
        internal static void Reset()
        {
            inFrame = eof = false;
            pendingScene = null;
            allowAssets = true;
            try
            {
                foreach (var r in roots.ToArray()) DestroyNow(r);
                foreach (var o in pending.ToArray()) DestroyNow(o);
            }
            finally { allowAssets = false; }
            pending.Clear(); timed.Clear(); coroutines.Clear(); scripts.Clear(); roots.Clear();
            Resources.ClearCache();
            PlayerPrefs.ClearCache();
            EventSystem.current = null;
            Player.time = 0f; Player.frameCount = 0;
            Time.ResetClock();
        }

        // ---- pointer events ----
        static bool Handles<T>(GameObject g) where T : class { foreach (var c in g.components) if (c is T && Live(c)) return true; return false; }
        internal static GameObject Bubble<T>(GameObject go) where T : class
        {
            for (Transform t = go?.tr; t != null; t = t.parentT) if (!t.destroyed && Handles<T>(t.go)) return t.go;
            return null;
        }
        internal static void Send<T>(GameObject g, Action<T> call) where T : class
        {
            if (Object.Dead(g) || !g.activeInHierarchy) return;
            foreach (var c in g.components.ToArray()) if (c is T h && Live(c)) Safe(() => call(h));
        }
    }

    internal static class Cloner
    {
        static readonly HashSet<Type> skip = new HashSet<Type> { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform) };
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (Object.Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (Object.Dead(parent)) parent = null;
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) { var c = original.ShallowCopy(); c.objName = original.name + "(Clone)"; return c; }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var comps = new List<Component>();
            var root = CopyTree(src, map, comps);
            foreach (var c in comps) Remap(c, map);
            root.objName = src.objName + "(Clone)";
            Transform rt = root.tr, st = src.tr;
            if (parent == null)
            {
                rt.lp = pos ?? st.position; rt.lr = rot ?? st.rotation;
                Engine.roots.Add(root);
            }
            else
            {
                if (parent.go.asset) root.asset = true;
                rt.parentT = parent; parent.children.Add(rt);
                if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
                else if (worldStays) { rt.position = st.position; rt.rotation = st.rotation; }
            }
            if (root.activeInHierarchy) Engine.Activation(root, true);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<Component> comps)
        {
            var g = GameObject.Bare(src.objName, false);
            g.active = src.active; g.placeholder = src.placeholder; g.tag = src.tag; g.layer = src.layer;
            map[src] = g;
            foreach (var c in src.components)
            {
                var cc = (Component)c.ShallowCopy();
                cc.go = g;
                if (cc is MonoBehaviour m) { m.awoken = m.started = false; }
                if (cc is Transform t) { t.children = new List<Transform>(); t.parentT = null; if (t is RectTransform r) g.tr = r; }
                g.components.Add(cc);
                map[c] = cc;
                comps.Add(cc);
            }
            foreach (var ch in src.tr.children)
            {
                var cg = CopyTree(ch.go, map, comps);
                cg.tr.parentT = g.tr;
                g.tr.children.Add(cg.tr);
            }
            return g;
        }

        static FieldInfo[] Fields(Type t)
        {
            if (fieldCache.TryGetValue(t, out var f)) return f;
            var l = new List<FieldInfo>();
            foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!fi.FieldType.IsValueType && fi.FieldType != typeof(string) && !fi.FieldType.IsPointer && !typeof(Delegate).IsAssignableFrom(fi.FieldType)) l.Add(fi);
            return fieldCache[t] = l.ToArray();
        }

        static void Remap(object obj, Dictionary<object, object> map)
        {
            for (var t = obj.GetType(); t != null; t = t.BaseType)
            {
                if (skip.Contains(t)) continue;
                foreach (var f in Fields(t))
                {
                    var v = f.GetValue(obj);
                    if (v == null) continue;
                    var nv = MapValue(v, map);
                    if (!ReferenceEquals(nv, v)) f.SetValue(obj, nv);
                }
            }
        }

        static object MapOne(object x, Dictionary<object, object> map) => x is Object && map.TryGetValue(x, out var r) ? r : x;
        static object MapValue(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                case Object _: return MapOne(v, map);
                // The copy gets a fresh, empty event of the same type, so persistent listeners are
                // lost, whereas Unity's Instantiate copies serialized listeners.
                case Events.UnityEventBase e: return Activator.CreateInstance(e.GetType(), true);
                case Array a when a.Rank == 1:
                    {
                        var b = (Array)a.Clone();
                        if (!a.GetType().GetElementType().IsValueType) for (int i = 0; i < b.Length; i++) b.SetValue(MapOne(b.GetValue(i), map), i);
                        return b;
                    }
            }
            var ty = v.GetType();
            // Other reference values, such as instances of serializable classes, stay shared with
            // the original, whereas Unity's Instantiate gives the clone its own deep copy of
            // serialized class fields.
            if (!ty.IsGenericType) return v;
            var gd = ty.GetGenericTypeDefinition();
            try
            {
                if (gd == typeof(List<>)) { var l = (IList)Activator.CreateInstance(ty); foreach (var x in (IList)v) l.Add(MapOne(x, map)); return l; }
                if (gd == typeof(Dictionary<,>) || gd == typeof(HashSet<>)) return Activator.CreateInstance(ty, v);
            }
            catch (Exception) { }
            return v;
        }
    }
}

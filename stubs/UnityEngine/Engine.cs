// Plain stand-in for Unity's player loop (UnityEngine): the host steps frames; scripts get their
// messages by name (Awake, Start, FixedUpdate, Update, LateUpdate, OnGUI), coroutines resume, and
// destroyed objects go at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>What a host (the example, a test) uses to run the engine stand-in.</summary>
    public static class Host
    {
        /// <summary>Scene asked for by the last Application.LoadLevel.</summary>
        public static string requestedScene;
        /// <summary>Receives Application.OpenURL; by default prints the address.</summary>
        public static Action<string> openURL = url => Debug.Log("OpenURL " + url);
        /// <summary>Exceptions the scripts threw; the loop goes on, as Unity's does.</summary>
        public static readonly List<Exception> errors = new List<Exception>();
        internal static readonly HashSet<string> clicks = new HashSet<string>();

        /// <summary>An empty scene: objects (but those kept by DontDestroyOnLoad), time, input and requests
        /// cleared; PlayerPrefs stay. Objects built before the first Step wake together then, as a loaded scene's do.</summary>
        public static void NewScene()
        {
            Engine.loading = true;
            foreach (var g in Engine.objects.Where(g => !g.Kept).ToList()) Engine.DestroyNow(g);
            Engine.objects.RemoveAll(g => !g.Kept); Engine.pending.Clear(); Physics.contacts.Clear();
            Time.time = 0; Time.frameCount = 0; Time.timeScale = 1; Time.deltaTime = 0;
            Input.Clear(); clicks.Clear(); errors.Clear(); requestedScene = null;
            Application.platform = RuntimePlatform.WindowsPlayer;
        }

        /// <summary>A prefab: an object outside the scene that Instantiate copies into it.</summary>
        public static GameObject Prefab(string name) => new GameObject(name) { asset = true };

        /// <summary>GUI.Button with this label answers true in the next OnGUI pass.</summary>
        public static void Click(string label) => clicks.Add(label);

        /// <summary>One frame of dt real seconds.</summary>
        public static void Step(float dt = 0.02f) => Engine.Frame(dt);
        /// <summary>Frames of dt real seconds until the given real time has passed.</summary>
        public static void Run(float seconds, float dt = 0.02f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += dt) Engine.Frame(dt);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Read-only in this stub, unlike Unity, where Time.fixedDeltaTime can be set; 0.02 matches
        /// Unity's default.
        /// </summary>
        public static float fixedDeltaTime { get; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Something a coroutine can wait on until it is done (WWW).</summary>
    internal interface IWaitable { bool isDone { get; } }

    public sealed class Coroutine
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingOn;
        float resumeAt;
        int yieldFrame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        bool Ready()
        {
            if (Time.frameCount <= yieldFrame) return false;
            switch (waitingOn)
            {
                case WaitForSeconds _: return Time.time >= resumeAt - 1e-5f;
                case Coroutine c: return c.done;
                case IWaitable w: return w.isDone;
                default: return true;
            }
        }

        internal void Step()
        {
            if (done) return;
            if (owner == null || !owner.gameObject.activeInHierarchy) { done = true; return; }
            if (stack.Count == 0 || !Ready()) return;
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Engine.Report(e); done = true; return; }
                if (!moved) { stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                waitingOn = y;
                yieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                return;
            }
            done = true;
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool loading;
        internal static readonly List<(Object obj, float at)> pending = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static IEnumerable<Component> Components() => objects.ToList().SelectMany(g => g.components.ToList()).Where(c => !c.destroyed);
        static IEnumerable<MonoBehaviour> Live() => Components().OfType<MonoBehaviour>()
            .Where(m => !m.destroyed && m.awoken && m.enabled && m.gameObject.activeInHierarchy);

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Host.errors.Add(e);
            Console.Error.WriteLine(e);
        }

        static MethodInfo Find(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out var found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
            return methods[(type, name, args)] = found;
        }

        /// <summary>Calls a message by name; one returning IEnumerator runs as a coroutine.</summary>
        internal static bool Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = Find(mb.GetType(), name, args.Length);
            if (m == null && args.Length > 0) { m = Find(mb.GetType(), name, 0); args = new object[0]; }
            if (m == null) return false;
            try
            {
                object r = m.Invoke(mb, args);
                if (r is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (Exception e) { Report(e); }
            return true;
        }

        /// <summary>A message to every script on the object, enabled or not, as for physics messages.</summary>
        internal static void Send(GameObject go, string name, object[] args)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                if (!mb.destroyed && mb.awoken) Call(mb, name, args);
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy) Awake(mb);
        }

        static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken || loading) return;
            mb.awoken = true;
            Call(mb, "Awake");
        }

        internal static void WakeTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var t in go.transform.SelfAndDescendants().ToList())
                foreach (var mb in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                    if (t.gameObject.activeInHierarchy) Awake(mb);
        }

        internal static void Frame(float dt)
        {
            if (loading)
            {
                loading = false;
                foreach (var g in objects.Where(g => g.transform.parent == null).ToList()) WakeTree(g);
            }
            Time.frameCount++;
            // Not capped here, unlike Unity, which limits deltaTime to Time.maximumDeltaTime (a
            // third of a second by default). For example, Step(1) at timeScale 1 gives a deltaTime
            // of 1 here, but no more than about 0.333 in Unity.
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (var mb in Live().Where(m => !m.started).ToList())
            {
                mb.started = true;
                Call(mb, "Start");
            }
            if (Time.timeScale > 0)
            {
                // FixedUpdate runs once per frame here, and physics advances by the frame's
                // deltaTime. Unity instead runs FixedUpdate zero or more times per frame, each in
                // steps of fixedDeltaTime.
                foreach (var mb in Live().ToList()) Call(mb, "FixedUpdate");
                Physics.Simulate(Time.deltaTime);
            }
            foreach (var mb in Live().Where(m => m.started).ToList()) Call(mb, "Update");
            foreach (var mb in Components().OfType<MonoBehaviour>().ToList())
            {
                foreach (var co in mb.coroutines.ToList()) co.Step();
                mb.coroutines.RemoveAll(c => c.done);
            }
            foreach (var mb in Live().Where(m => m.started).ToList()) Call(mb, "LateUpdate");
            // OnGUI gets one call per frame here, unlike Unity, which calls it several times per
            // frame (a layout pass, then one call for each event, repaint among them).
            foreach (var mb in Live().Where(m => m.started).ToList()) Call(mb, "OnGUI");
            Host.clicks.Clear();
            foreach (var p in pending.Where(p => p.at <= Time.time + 1e-5f).ToList())
            {
                pending.Remove(p);
                DestroyNow(p.obj);
            }
            Input.EndFrame();
        }

        internal static void ScheduleDestroy(Object obj, float at) => pending.Add((obj, at));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) { c.destroyed = true; c.OnDestroyed(); }
                go.transform.parent?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); c.OnDestroyed(); }
            else obj.destroyed = true;
        }

        /// <summary>Copies an object; a GameObject with its children and components, references
        /// inside the copied tree pointing at the copies, as Unity's Instantiate does.</summary>
        internal static Object Clone(Object original, Transform parent)
        {
            GameObject root = original as GameObject ?? (original as Component)?.gameObject;
            if (root == null) { var copy = (Object)original.MemberwiseCloneObject(); return copy; }
            var map = new Dictionary<object, object>();
            GameObject Copy(GameObject src, Transform into)
            {
                // The copied root keeps the original's exact name, unlike Unity's Instantiate,
                // which appends "(Clone)" to the top object's name.
                var dst = new GameObject(src.name) { tag = src.tag, layer = src.layer };
                dst.SetActiveSilently(src.activeSelf);
                map[src] = dst; map[src.transform] = dst.transform;
                dst.transform.SetParent(into, false);
                dst.transform.localPosition = src.transform.localPosition;
                dst.transform.localRotation = src.transform.localRotation;
                dst.transform.localScale = src.transform.localScale;
                foreach (var c in src.components.Skip(1).Where(c => !c.destroyed))
                {
                    var k = (Component)c.MemberwiseCloneObject();
                    k.gameObject = dst;
                    if (k is MonoBehaviour mb) mb.ResetClone();
                    map[c] = k;
                    dst.components.Add(k);
                }
                foreach (Transform child in src.transform.children.ToList()) Copy(child.gameObject, dst.transform);
                return dst;
            }
            GameObject top = Copy(root, parent);
            if (parent == null) top.transform.SetParent(null, false);
            foreach (var pair in map.ToList())
                if (pair.Value is Component k && !(k is Transform)) Remap(k, map);
            foreach (var t in top.transform.SelfAndDescendants().ToList())
                foreach (var c in t.gameObject.components.Skip(1).ToList()) { c.Cloned(); Added(c); }
            return original is GameObject ? top : (Object)map[original];
        }

        static void Remap(object target, Dictionary<object, object> map)
        {
            for (Type t = target.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly) continue;
                    object v = f.GetValue(target);
                    if (v is Object o && map.TryGetValue(o, out var copy)) f.SetValue(target, copy);
                    else if (v is Array a && !(v is string))
                    {
                        var arr = (Array)a.Clone();
                        for (int i = 0; i < arr.Length; i++)
                            if (arr.GetValue(i) is Object e && map.TryGetValue(e, out var ec)) arr.SetValue(ec, i);
                        f.SetValue(target, arr);
                    }
                }
        }
    }
}

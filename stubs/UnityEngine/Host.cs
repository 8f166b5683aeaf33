// Stand-in for the Unity engine's player loop: messages by reflection, coroutines, invokes,
// destruction, scene loads and a simulated clock. The start (example/) drives it frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal class Pending { public object owner; public string method; public float at; public Object target; }

        static List<GameObject> objects = new List<GameObject>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Pending> invokes = new List<Pending>();
        static List<Pending> destroys = new List<Pending>();
        static List<Component> pendingAwake = new List<Component>();
        static int suspended;
        static int order;
        internal static long frame;
        internal static long fixedStep;
        static float fixedTime;
        internal static float levelLoadTime;
        static bool inEndOfFrame;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MainLoopScheduler scheduler = new MainLoopScheduler();

        /// <summary>The folder that stands for Application.persistentDataPath.</summary>
        public static string DataPath { get { return Application.persistentDataPath; } set { Application.persistentDataPath = value; } }

        /// <summary>Forgets every object and pending call, and restarts the clock.</summary>
        public static void Reset()
        {
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); pendingAwake.Clear();
            suspended = 0; frame = 0; fixedStep = 0; fixedTime = 0; levelLoadTime = 0;
            Time.time = 0;
            scheduler = new MainLoopScheduler();
            Resources.cache.Clear();
            PlayerPrefs.loaded = null;
            // Reseeding with 1 makes every reset give the same random sequence; Unity seeds its
            // generator differently at each start.
            Random.rng = new System.Random(1);
            Input.touch = null;
            SceneManagement.SceneManager.pending = null;
        }

        /// <summary>Builds objects whose fields are all set before any Awake, as a scene or prefab file gives them.</summary>
        public static void Build(Action build)
        {
            suspended++;
            try { build(); }
            finally { suspended--; }
            if (suspended == 0) WakePending();
        }

        /// <summary>A prefab: an asset outside the scene that gets no messages until copied.</summary>
        public static GameObject NewPrefab(string name, params Type[] comps)
        {
            suspended++;
            var go = new GameObject(name, comps) { isAsset = true };
            suspended--;
            return go;
        }

        internal static void Register(GameObject go) { go.order = order++; objects.Add(go); }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (var root in objects.Where(o => o.InScene && o.transform.parent == null).ToList())
                foreach (var go in Walk(root.transform)) yield return go;
        }

        static IEnumerable<GameObject> Walk(Transform t)
        {
            yield return t.gameObject;
            foreach (var c in t.children.ToList())
                foreach (var g in Walk(c)) yield return g;
        }

        internal static List<(GameObject, bool)> ActiveStates(GameObject go) =>
            Walk(go.transform).Select(g => (g, g.activeInHierarchy && g.InScene)).ToList();

        internal static void AfterActivityChange(List<(GameObject, bool)> before)
        {
            if (suspended > 0) return;
            foreach (var (g, was) in before)
            {
                bool now = g.activeInHierarchy && g.InScene;
                if (now == was) continue;
                if (!now) foreach (var a in g.components.OfType<Animator>()) a.Forget();
                foreach (var c in g.components.ToList())
                {
                    if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                    if (now)
                    {
                        if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
                        if (mb.enabledField && !c.destroyed) Call(mb, "OnEnable");
                    }
                    else
                    {
                        if (mb.enabledField && mb.awoken) Call(mb, "OnDisable");
                        StopCoroutines(mb, x => true);
                    }
                }
            }
        }

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour)) return;
            if (suspended > 0) { pendingAwake.Add(c); return; }
            Wake(c);
        }

        static void Wake(Component c)
        {
            var mb = (MonoBehaviour)c;
            if (mb.awoken || c.destroyed || !c.go.InScene || !c.go.activeInHierarchy) return;
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb.enabledField && !c.destroyed) Call(mb, "OnEnable");
        }

        static void WakePending()
        {
            var list = pendingAwake.ToList();
            pendingAwake.Clear();
            foreach (var c in list) Wake(c);
        }

        internal static void WakeTree(GameObject root)
        {
            if (suspended > 0) { pendingAwake.AddRange(Walk(root.transform).SelectMany(g => g.components).Where(c => c is MonoBehaviour)); return; }
            foreach (var g in Walk(root.transform).ToList())
                foreach (var c in g.components.ToList())
                    if (c is MonoBehaviour) Wake(c);
        }

        static MethodInfo FindMethod(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
            return methods[key] = found;
        }

        /// <summary>Calls a message by name, private ones too; an exception is logged and ends only that call.</summary>
        public static object Call(object target, string method, object arg = null)
        {
            var mi = (arg != null ? FindMethod(target.GetType(), method, 1) : null) ?? FindMethod(target.GetType(), method, 0);
            if (mi == null && arg == null) mi = FindMethod(target.GetType(), method, 1);
            if (mi == null) return null;
            try
            {
                var ps = mi.GetParameters();
                object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) };
                var result = mi.Invoke(target, args);
                if (method == "Start" && result is IEnumerator e && target is MonoBehaviour mb) return StartCoroutine(mb, e);
                return result;
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); return null; }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList()) { c.done = true; coroutines.Remove(c); }
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.readyFrame = frame + 1;
                switch (y)
                {
                    case WaitForSeconds w: c.kind = 1; c.until = Time.time + w.seconds; break;
                    case WaitForEndOfFrame _: c.kind = 2; c.readyFrame = inEndOfFrame ? frame + 1 : frame; break;
                    case WaitForFixedUpdate _: c.kind = 3; c.readyFrame = fixedStep + 1; break;
                    case Coroutine other: c.kind = 4; c.waiting = () => !other.done; break;
                    case IEngineWait wait: c.kind = 4; c.waiting = () => wait.keepWaiting; break;
                    default: c.kind = 0; break;
                }
                return;
            }
        }

        static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (var c in coroutines.ToList())
                if (!c.done && c.owner && ready(c)) Step(c);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null) return;
            destroys.Add(new Pending { target = obj, at = Time.time + t });
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                var before = ActiveStates(go);
                foreach (var (g, was) in before)
                    foreach (var c in g.components.ToList())
                        if (c is MonoBehaviour mb && was && mb.enabledField && mb.awoken) Call(mb, "OnDisable");
                foreach (var (g, _) in before)
                {
                    foreach (var c in g.components.ToList())
                    {
                        if (c is MonoBehaviour mb) { StopCoroutines(mb, x => true); invokes.RemoveAll(i => i.owner == (object)mb); if (mb.awoken) Call(mb, "OnDestroy"); }
                        c.destroyed = true;
                    }
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.parentField?.children.Remove(go.transform);
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    if (mb.awoken && mb.enabledField && comp.go.activeInHierarchy) Call(mb, "OnDisable");
                    StopCoroutines(mb, x => true);
                    invokes.RemoveAll(i => i.owner == (object)mb);
                }
                // Destroying a single behaviour calls no OnDestroy here; Unity calls it after
                // OnDisable when the behaviour had been awoken.
                comp.destroyed = true;
                comp.go.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        /// <summary>Replaces the objects of the current scene with a new one; those kept on load stay.</summary>
        internal static void LoadScene(Action build)
        {
            foreach (var root in objects.Where(o => o.InScene && o.transform.parent == null && !o.keepOnLoad).ToList())
                DestroyNow(root);
            levelLoadTime = Time.time;
            Build(build);
        }

        static IEnumerable<MonoBehaviour> Live() =>
            SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(m => m.enabledField && m.awoken && !m.destroyed).ToList();

        /// <summary>Calls a message on every live behaviour; frame messages go only to those started.</summary>
        static void Broadcast(string message, bool startedOnly = true, object arg = null)
        {
            foreach (var mb in Live())
                if ((!startedOnly || mb.started) && mb && mb.isActiveAndEnabled) Call(mb, message, arg);
        }

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void Frame() => Dispatch(FrameBody);

        /// <summary>Runs host work (a frame, a tap) on the main loop, where the game's task continuations are queued.</summary>
        public static void Dispatch(Action work)
        {
            var task = new Task(work);
            task.RunSynchronously(scheduler);
            if (task.Exception != null) Debug.LogException(task.Exception);
        }

        static void FrameBody()
        {
            frame++;
            // Every frame is exactly 1/60 s here; Unity measures deltaTime from real elapsed time,
            // so it varies from frame to frame.
            Time.deltaTime = 1f / 60;
            Time.time += Time.deltaTime;
            scheduler.RunQueued();
            SceneManagement.SceneManager.Tick();
            foreach (var mb in Live())
                if (!mb.started && mb && mb.isActiveAndEnabled) { mb.started = true; Call(mb, "Start"); }
            while (fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                fixedTime += Time.fixedDeltaTime;
                fixedStep++;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Resume(c => c.kind == 3 && c.readyFrame <= fixedStep);
            }
            Time.deltaTime = 1f / 60;
            Input.BeginFrame();
            Broadcast("Update");
            Resume(c => c.kind == 0 && c.readyFrame <= frame || c.kind == 1 && c.until <= Time.time + 1e-5f || c.kind == 4 && !c.waiting());
            foreach (var i in invokes.Where(i => i.at <= Time.time + 1e-5f).ToList())
            {
                invokes.Remove(i);
                if (((Object)i.owner)) Call(i.owner, i.method);
            }
            foreach (var g in SceneObjects().Where(g => g.activeInHierarchy).ToList())
                foreach (var c in g.components.ToList())
                    if (!c.destroyed && (!(c is Behaviour b) || b.enabledField)) c.EngineUpdate();
            Broadcast("LateUpdate");
            inEndOfFrame = true;
            Resume(c => c.kind == 2 && c.readyFrame <= frame);
            inEndOfFrame = false;
            // Delayed destruction runs after the end-of-frame coroutines here; Unity destroys
            // before rendering, so its end-of-frame coroutines already find the objects gone.
            foreach (var d in destroys.Where(d => d.at <= Time.time + 1e-5f).ToList()) { destroys.Remove(d); DestroyNow(d.target); }
        }

        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds * 60);
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>Tells what is live that the app gains or loses focus.</summary>
        public static void Focus(bool focus) => Dispatch(() => Broadcast("OnApplicationFocus", false, focus));

        /// <summary>Active objects of the scene, parents before children.</summary>
        public static IEnumerable<GameObject> ActiveObjects() => SceneObjects().Where(g => g.activeInHierarchy);

        public static string PathOf(GameObject go) => go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
    }

    /// <summary>Runs task continuations that the game starts on the main loop, at the next frame.</summary>
    internal class MainLoopScheduler : TaskScheduler
    {
        readonly List<Task> queued = new List<Task>();
        protected override void QueueTask(Task task) { lock (queued) queued.Add(task); }
        protected override bool TryExecuteTaskInline(Task task, bool wasPreviouslyQueued) => !wasPreviouslyQueued && TryExecuteTask(task);
        protected override IEnumerable<Task> GetScheduledTasks() { lock (queued) return queued.ToList(); }
        internal void RunQueued()
        {
            List<Task> now;
            lock (queued) { now = queued.ToList(); queued.Clear(); }
            foreach (var t in now) TryExecuteTask(t);
        }
    }

    /// <summary>Copies a hierarchy with its components, pointing references inside the copy at the copy.</summary>
    internal static class Cloner
    {
        internal static Dictionary<object, object> Clone(GameObject src, Transform parent)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var root = Copy(src, map, pairs);
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            root.isAsset = false;
            root.name = src.name + "(Clone)";
            if (parent != null) { root.transform.parentField = parent; parent.children.Add(root.transform); }
            EngineHost.WakeTree(root);
            return map;
        }

        static GameObject Copy(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, (Transform)Activator.CreateInstance(src.transform.GetType(), true));
            go.layer = src.layer; go.tag = src.tag; go.activeSelfField = src.activeSelfField;
            map[src] = go; map[src.transform] = go.transform; pairs.Add((src.transform, go.transform));
            foreach (var c in src.components.Skip(1))
            {
                var n = go.AddComponentSilently(c.GetType());
                map[c] = n; pairs.Add((c, n));
            }
            foreach (var child in src.transform.children)
            {
                var cg = Copy(child.gameObject, map, pairs);
                cg.transform.parentField = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            var t = v.GetType();
            // Delegates are handed to the copy as they are; Unity does not serialize delegates, so
            // its copy keeps the value its own construction gave.
            if (t.IsValueType || v is string || v is Delegate || v is Type) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var item in list) nl.Add(CopyValue(item, map));
                return nl;
            }
            // Objects of types not marked serializable are shared with the original here; Unity
            // skips such fields, so its copy keeps what its own construction gave them.
            if (!t.IsSerializable) return v;
            var copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, copy, map);
            return copy;
        }
    }
}

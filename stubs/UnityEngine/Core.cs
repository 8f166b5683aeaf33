// Stand-in for the Unity engine's object model: objects, components, hierarchy and the
// attributes the scripts use. The frame loop that drives them is EngineHost (Host.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    /// <summary>
    /// The header text is dropped here; Unity's HeaderAttribute keeps it in its header field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
    /// <summary>
    /// The limits are dropped here; Unity's RangeAttribute keeps them as min and max.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float a, float b) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public Type[] types;
        public RequireComponent(params Type[] types) { this.types = types; }
    }

    public class Object
    {
        [SerializeField] internal string objectName = "";
        [NonSerialized] internal bool destroyed;

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() => objectName;
        internal virtual void SetName(string v) { objectName = v; }

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : (o == null && destroyed);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        public static void Destroy(Object obj, float t = 0f) => EngineHost.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in EngineHost.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components)
                    if (c is T t && !c.destroyed) return t;
            }
            return null;
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject src = original as GameObject ?? (original as Component).gameObject;
            var map = Cloner.Clone(src, parent);
            return (T)map[original];
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // In this stub, Awake and OnEnable of the copy run before the position and rotation
            // below are set, so they see the original's placement; Unity places the copy first.
            T copy = Instantiate(original, null);
            Transform t = (copy as GameObject)?.transform ?? (copy as Component).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool keepOnLoad;
        [NonSerialized] internal bool isAsset;
        [NonSerialized] internal int order;
        [SerializeField] internal bool activeSelfField = true;
        [NonSerialized] Transform _transform;
        public int layer;
        public string tag = "Untagged";

        public GameObject(string name, params Type[] comps)
        {
            this.name = name;
            bool rect = comps.Contains(typeof(RectTransform));
            AttachTransform(rect ? new RectTransform() : new Transform());
            EngineHost.Register(this);
            foreach (var t in comps) if (t != typeof(RectTransform)) AddComponent(t);
        }
        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            AttachTransform(transform);
            EngineHost.Register(this);
        }
        void AttachTransform(Transform t)
        {
            t.go = this;
            _transform = t;
            components.Insert(0, t);
        }
        internal void EnsureRect()
        {
            if (_transform is RectTransform) return;
            var r = new RectTransform();
            var old = _transform;
            r.localPositionField = old.localPositionField; r.localScaleField = old.localScaleField; r.rotationField = old.rotationField;
            r.children = old.children;
            foreach (var c in r.children) c.parentField = r;
            r.parentField = old.parentField;
            if (old.parentField != null) old.parentField.children[old.parentField.children.IndexOf(old)] = r;
            components.Remove(old);
            AttachTransform(r);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool InScene => !destroyed && !transform.root.gameObject.isAsset;

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            var before = EngineHost.ActiveStates(this);
            activeSelfField = value;
            EngineHost.AfterActivityChange(before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in req.types)
                {
                    if (t == typeof(RectTransform)) { EnsureRect(); continue; }
                    if (GetComponent(t) == null) AddComponent(t);
                }
            if (type.Namespace == "UnityEngine.UI" || type == typeof(Canvas) || type == typeof(CanvasGroup)) EnsureRect();
            var c = AddComponentSilently(type);
            EngineHost.Added(c);
            return c;
        }
        internal Component AddComponentSilently(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            return c;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        /// <summary>This object's own component even when it is inactive, else the first in its active children.</summary>
        public T GetComponentInChildren<T>() => (T)(object)Find(transform, typeof(T), true);
        static Component Find(Transform t, Type type, bool self = false)
        {
            if (!self && !t.gameObject.activeInHierarchy) return null;
            var c = t.gameObject.GetComponent(type);
            if (c != null) return c;
            foreach (var ch in t.children) { c = Find(ch, type); if (c != null) return c; }
            return null;
        }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        /// <summary>
        /// Nothing is logged when no behaviour has the method, unlike Unity's SendMessage, whose
        /// default options log an error.
        /// </summary>
        public void SendMessage(string method, object arg = null)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) EngineHost.Call(c, method, arg);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        internal override string GetName() => go.name;
        internal override void SetName(string v) { go.name = v; }
        public T GetComponent<T>() => go.GetComponent<T>();
        internal virtual void EngineUpdate() { }
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool enabledField = true;
        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (this is MonoBehaviour mb && go.activeInHierarchy && go.InScene && mb.awoken)
                    EngineHost.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => enabledField && go.activeInHierarchy;
    }

    public class Transform : Component, IEnumerable
    {
        [SerializeField] internal Vector3 localPositionField;
        [SerializeField] internal Vector3 localScaleField = Vector3.one;
        [SerializeField] internal Quaternion rotationField;
        [NonSerialized] internal Transform parentField;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get { return localPositionField; } set { localPositionField = value; } }
        public Vector3 localScale { get { return localScaleField; } set { localScaleField = value; } }
        /// <summary>
        /// Only this object's own rotation is kept; Unity's rotation is in world space and includes
        /// every parent's.
        /// </summary>
        public Quaternion rotation { get { return rotationField; } set { rotationField = value; } }
        public Vector3 lossyScale => parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField);
        public Vector3 position
        {
            // Parent rotation is not applied here, unlike Unity, which rotates the local offset by
            // the parent's rotation both when reading and when setting position.
            get { return parentField == null ? localPositionField : parentField.position + Vector3.Scale(parentField.lossyScale, localPositionField); }
            set
            {
                if (parentField == null) { localPositionField = value; return; }
                var s = parentField.lossyScale;
                var d = value - parentField.position;
                localPositionField = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
            }
        }
        public Transform parent { get { return parentField; } set { SetParent(value); } }
        public Transform root => parentField == null ? this : parentField.root;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        /// <summary>
        /// Euler angles are added here; Unity's Rotate turns about the object's own axes, which
        /// gives other results once several axes are turned.
        /// </summary>
        public void Rotate(float x, float y, float z) { rotationField.eulerAngles = rotationField.eulerAngles + new Vector3(x, y, z); }
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        /// <summary>
        /// worldPositionStays is ignored: the local values are kept, so the world position follows
        /// the new parent, whereas Unity with true changes the local values to keep it.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            var before = EngineHost.ActiveStates(gameObject);
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
            EngineHost.AfterActivityChange(before);
        }
    }

    public class RectTransform : Transform
    {
        [SerializeField] internal Vector2 sizeDeltaField = new Vector2(100, 100);
        public Vector2 sizeDelta { get { return sizeDeltaField; } set { sizeDeltaField = value; } }
        /// <summary>
        /// Without anchors or pivot this is plain local position; in Unity it is measured from the
        /// anchors.
        /// </summary>
        public Vector2 anchoredPosition { get { return localPositionField; } set { localPositionField = new Vector3(value.x, value.y, localPositionField.z); } }
        public Vector3 anchoredPosition3D { get { return localPositionField; } set { localPositionField = value; } }
        /// <summary>Corners in world space, the pivot at the centre: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            var p = position;
            var s = lossyScale;
            float hw = sizeDeltaField.x * s.x / 2, hh = sizeDeltaField.y * s.y / 2;
            corners[0] = new Vector3(p.x - hw, p.y - hh, p.z);
            corners[1] = new Vector3(p.x - hw, p.y + hh, p.z);
            corners[2] = new Vector3(p.x + hw, p.y + hh, p.z);
            corners[3] = new Vector3(p.x + hw, p.y - hh, p.z);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine c) => EngineHost.StopCoroutines(this, x => x == c);
        /// <summary>As in the engine, stops only what was started by name: the scripts start nothing by name.</summary>
        public void StopCoroutine(string methodName) { }
        public void StopAllCoroutines() => EngineHost.StopCoroutines(this, x => true);
        public void Invoke(string methodName, float time) => EngineHost.invokes.Add(new EngineHost.Pending { owner = this, method = methodName, at = Time.time + time });
        public void CancelInvoke() => EngineHost.invokes.RemoveAll(i => i.owner == (object)this);
        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    /// <summary>Something a coroutine waits on until it says it is done.</summary>
    public interface IEngineWait { bool keepWaiting { get; } }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int kind; // 0 next frame, 1 seconds, 2 end of frame, 3 fixed step, 4 custom wait
        internal long readyFrame;
        internal float until;
        internal Func<bool> waiting;
    }

    public class AsyncOperation : YieldInstruction, IEngineWait
    {
        public float progress { get; internal set; }
        public virtual bool isDone { get; internal set; }
        public bool keepWaiting => !isDone;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 1f / 60;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Game time here; Unity's realtimeSinceStartup counts real seconds, not the simulated
        /// clock.
        /// </summary>
        public static float realtimeSinceStartup => time;
        public static float timeSinceLevelLoad => time - EngineHost.levelLoadTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Console.Error.WriteLine(format, args);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        /// <summary>
        /// Fixed to Android here; Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static string version = "1.0";
        public static string identifier = "";
        public static string productName = "";
        public static string persistentDataPath = ".";
        public static int targetFrameRate = -1;
        public static bool isQuitting;
        /// <summary>
        /// Only a flag is set here; Unity closes the player and sends OnApplicationQuit.
        /// </summary>
        public static void Quit() { isQuitting = true; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed string here; Unity returns an identifier of the device.
        /// </summary>
        public static string deviceUniqueIdentifier => "stand-in-device";
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }
}

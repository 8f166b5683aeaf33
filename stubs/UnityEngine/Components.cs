// Stand-in for the Unity engine's built-in components. Nothing is drawn and there is no physics:
// each keeps the state the scripts set and read, and Animator and ParticleSystem run on the
// simulated clock.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public static Camera main =>
            EngineHost.ActiveObjects().Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        /// <summary>
        /// A fixed mapping of 100 screen pixels to one world unit around the camera's position,
        /// keeping the given z; Unity projects through the camera's settings.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) =>
            transform.position + new Vector3((p.x - Screen.width / 2f) / 100f, (p.y - Screen.height / 2f) / 100f, p.z);
    }

    public class Canvas : Behaviour { public Camera worldCamera; }

    public class CanvasGroup : Component { public float alpha = 1; }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        [SerializeField] internal MaterialPropertyBlock block = new MaterialPropertyBlock();
        public Vector2 size => sprite == null ? Vector2.zero : (Vector2)sprite.bounds.size;
        public Bounds bounds => new Bounds(transform.position, sprite == null ? Vector3.zero : Vector3.Scale(sprite.bounds.size, transform.lossyScale));
        public void GetPropertyBlock(MaterialPropertyBlock b) => b.values = new Dictionary<string, object>(block.values);
        public void SetPropertyBlock(MaterialPropertyBlock b) => block.values = new Dictionary<string, object>(b.values);
    }

    /// <summary>A clip: its name, its length, and what the scene's clip does besides drawing.</summary>
    [Serializable]
    public class AnimationClip : Object
    {
        public float length;
        /// <summary>Animation events: the method called on the animator's object at a time.</summary>
        public List<(float time, string method)> events = new List<(float, string)>();
        /// <summary>Objects, by path below the animator, turned on or off at a time.</summary>
        public List<(float time, string path, bool active)> toggles = new List<(float, string, bool)>();
        public AnimationClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController = new RuntimeAnimatorController();
        [NonSerialized] string state;
        [NonSerialized] float elapsed;
        [NonSerialized] AnimationClip clip;
        [NonSerialized] HashSet<object> fired = new HashSet<object>();

        /// <summary>The state last played.</summary>
        public string CurrentState => state;

        public void Play(string stateName, int layer = -1, float normalizedTime = 0)
        {
            state = stateName;
            clip = runtimeAnimatorController?.animationClips.FirstOrDefault(c => c.name == stateName);
            // The layer is ignored, and a state with no clip of that name plays nothing.
            elapsed = clip == null || float.IsInfinity(normalizedTime) ? 0 : Math.Max(0, normalizedTime) * clip.length;
            fired.Clear();
        }

        /// <summary>Turned off: it keeps no state, and starts from its default (none) when on again.</summary>
        internal void Forget() { state = null; clip = null; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) =>
            new AnimatorStateInfo { normalizedTime = clip == null || clip.length <= 0 ? 1 : elapsed / clip.length };

        /// <summary>
        /// An event or toggle fires at most once per Play, even for a clip that Unity would loop,
        /// and events are sent with no argument.
        /// </summary>
        internal override void EngineUpdate()
        {
            if (clip == null) return;
            elapsed += Time.deltaTime;
            foreach (var e in clip.events.Where(e => e.time <= elapsed && !fired.Contains(e)).ToList())
            {
                fired.Add(e);
                gameObject.SendMessage(e.method);
            }
            foreach (var t in clip.toggles.Where(t => t.time <= elapsed && !fired.Contains(t)).ToList())
            {
                fired.Add(t);
                var target = t.path.Split('/').Aggregate(transform, (tr, n) => tr?.children.FirstOrDefault(c => c.name == n));
                target?.gameObject.SetActive(t.active);
            }
        }
    }

    public class ParticleSystem : Component
    {
        public float emissionRate = 10;
        public float startLifetime = 5;
        public float duration = 5;
        [SerializeField] internal bool emissionEnabled = true;
        [SerializeField] internal int collidesWith = -1;
        [NonSerialized] List<float> particles = new List<float>();
        [NonSerialized] float pending;
        [NonSerialized] float playUntil = -1;

        public int particleCount => particles.Count;
        public bool isPlaying => Time.time < playUntil;
        public void Play() { playUntil = Time.time + duration; }
        public void Clear() { particles.Clear(); pending = 0; }
        public EmissionModule emission => new EmissionModule { system = this };
        public CollisionModule collision => new CollisionModule { system = this };

        /// <summary>
        /// Particles are emitted whenever emission is on, whether or not Play was called, and each
        /// lives startLifetime seconds; Unity emits only while the system plays.
        /// </summary>
        internal override void EngineUpdate()
        {
            particles.RemoveAll(death => death <= Time.time);
            if (!emissionEnabled || emissionRate <= 0) return;
            pending += emissionRate * Time.deltaTime;
            for (; pending >= 1; pending--) particles.Add(Time.time + startLifetime);
        }

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
        }

        public struct CollisionModule
        {
            internal ParticleSystem system;
            public int collidesWith { get { return system.collidesWith; } set { system.collidesWith = value; } }
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop;
        [NonSerialized] bool playing;
        public bool isPlaying => playing;
        public void Play() { playing = true; }
        public void Pause() { playing = false; }
        /// <summary>
        /// PlayOneShot does nothing here.
        /// </summary>
        public void PlayOneShot(AudioClip c, float volumeScale = 1) { }
    }

    public class Collider2D : Behaviour { public Vector2 offset; }
    public class PolygonCollider2D : Collider2D { }
    public class EdgeCollider2D : Collider2D { }

    public class Rigidbody2D : Component
    {
        public float mass = 1;
        public Vector2 velocity;
        /// <summary>No physics: a force changes the velocity at once, as an impulse would.</summary>
        public void AddForce(Vector2 force) { velocity = velocity + force / mass; }
    }

    public class Rigidbody : Component { }

    public class Collision
    {
        public Vector3 relativeVelocity;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static Touch? touch;
        static Vector2? pendingDown;
        static bool pendingUp, downThisFrame;

        /// <summary>
        /// At most one touch is simulated, and the mouse position follows it; GetMouseButtonDown
        /// answers only for button 0.
        /// </summary>
        public static int touchCount => touch == null ? 0 : 1;
        public static Touch[] touches => touch == null ? new Touch[0] : new[] { touch.Value };
        public static Vector3 mousePosition => touch?.position ?? Vector2.zero;
        public static bool GetMouseButtonDown(int button) => button == 0 && downThisFrame;

        /// <summary>The host puts a finger down at a screen point; it shows from the next frame.</summary>
        public static void Press(Vector2 screenPoint) { pendingDown = screenPoint; }
        public static void Release() { pendingUp = true; }

        internal static void BeginFrame()
        {
            downThisFrame = false;
            if (touch?.phase == TouchPhase.Ended) touch = null;
            if (pendingDown != null)
            {
                touch = new Touch { position = pendingDown.Value, phase = TouchPhase.Began };
                pendingDown = null;
                downThisFrame = true;
            }
            else if (touch != null)
            {
                var t = touch.Value;
                t.phase = pendingUp ? TouchPhase.Ended : TouchPhase.Stationary;
                pendingUp = false;
                touch = t;
            }
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>Canvas units are screen pixels, the canvas centred on the screen.</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 world) => new Vector2(world.x + Screen.width / 2f, world.y + Screen.height / 2f);
        public static bool RectangleContainsScreenPoint(RectTransform rt, Vector2 screenPoint, Camera cam)
        {
            var c = new Vector3[4];
            rt.GetWorldCorners(c);
            // The camera is ignored in both conversions, unlike Unity.
            Vector2 a = WorldToScreenPoint(cam, c[0]), b = WorldToScreenPoint(cam, c[2]);
            return screenPoint.x >= a.x && screenPoint.x <= b.x && screenPoint.y >= a.y && screenPoint.y <= b.y;
        }
    }
}

// Stand-in for Unity's UI, event and event-system types: they hold what the scripts set, and the
// start (example/) fires their events the way the engine's event system does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A listener a scene wires: a method, by name, on an object, with an optional fixed argument.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public object argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();
        public void AddPersistentListener(Object target, string method, object argument = null) =>
            persistentCalls.Add(new PersistentCall { target = target, method = method, argument = argument });
        protected void InvokePersistent(object dynamicArgument)
        {
            foreach (var p in persistentCalls.ToList())
                if (p.target) EngineHost.Call(p.target, p.method, p.argument ?? dynamicArgument);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction a) => calls.Add(a);
        public void RemoveListener(UnityAction a) => calls.Remove(a);
        public void Invoke()
        {
            InvokePersistent(null);
            foreach (var a in calls.ToList())
                try { a(); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> a) => calls.Add(a);
        public void Invoke(T0 arg)
        {
            InvokePersistent(arg);
            foreach (var a in calls.ToList())
                try { a(arg); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    public class PointerEventData : BaseEventData { public Vector2 position; }
    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }
        public List<Entry> triggers = new List<Entry>();

        /// <summary>What the event system does when the pointer does this on the object.</summary>
        public void Fire(EventTriggerType type, BaseEventData data)
        {
            foreach (var e in triggers.Where(e => e.eventID == type).ToList()) e.callback.Invoke(data);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Material material;
        public bool raycastTarget = true;
        public RectTransform rectTransform => (RectTransform)transform;
        public virtual void SetNativeSize() { }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
        public override void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = sprite.rect.size; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        /// <summary>A font of 40 pixels, each character half as wide.</summary>
        public float preferredWidth => (text ?? "").Length * 20f;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        /// <summary>
        /// Looks up an Image on the same object; Unity's image returns the target graphic as an
        /// Image, which can sit on another object.
        /// </summary>
        public Image image => GetComponent<Image>();
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
        public RectTransform viewport;
        public UnityEvent<Vector2> onValueChanged = new UnityEvent<Vector2>();
        float Range => Mathf.Max(0, content.sizeDelta.y - viewport.sizeDelta.y);
        public float verticalNormalizedPosition
        {
            get { return Range <= 0 ? 1 : 1 - content.anchoredPosition.y / Range; }
            set
            {
                content.anchoredPosition = new Vector2(content.anchoredPosition.x, (1 - value) * Range);
                onValueChanged.Invoke(new Vector2(0, value));
            }
        }
    }

    public class Mask : Behaviour { }
    public class RectMask2D : Behaviour { }
    public class Shadow : Behaviour { }
    public class Outline : Shadow { }

    /// <summary>The engine's grid layout: places the active children in rows from the top.</summary>
    public class GridLayoutGroup : Behaviour
    {
        /// <summary>
        /// Unity's defaults are 100 by 100 cells and a constraint count of 2 under a flexible
        /// constraint; here the column count always applies.
        /// </summary>
        public Vector2 cellSize = new Vector2(200, 200);
        public int constraintCount = 3;

        internal override void EngineUpdate()
        {
            var items = transform.children.Where(c => c.gameObject.activeSelf).ToList();
            var rt = (RectTransform)transform;
            float w = cellSize.x, h = cellSize.y;
            for (int i = 0; i < items.Count; i++)
                items[i].localPosition = new Vector3((i % constraintCount - (constraintCount - 1) / 2f) * w, rt.sizeDelta.y / 2 - h * (i / constraintCount) - cellSize.y / 2, 0);
            // Grows the group's own height to fit the rows and never shrinks it; Unity's layout
            // groups leave their own size to a ContentSizeFitter. Spacing and padding are not
            // applied.
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, Math.Max(rt.sizeDelta.y, h * ((items.Count + constraintCount - 1) / constraintCount)));
        }
    }
}

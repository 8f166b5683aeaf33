/*
 * Plays the Animator states "Touch Down" and "Touch Up" when the button gets pointer down and
 * pointer up events. It reuses an EventTrigger already on the object or adds one, and appends its
 * own entries, so existing trigger entries keep working.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(UnityEngine.UI.Button))]
public class TouchEffect : MonoBehaviour {
    Animator animator;
    UnityEngine.UI.Button button;

	void Start () {
        animator = GetComponent<Animator>();
        button = GetComponent<UnityEngine.UI.Button>();

        var trigger = button.gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>();
        if (trigger == null) {
            trigger = button.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
        }

        // Each entry's listener ignores the event data and only switches the animator state.
        UnityEngine.EventSystems.EventTrigger.Entry down = new UnityEngine.EventSystems.EventTrigger.Entry();
        down.eventID = UnityEngine.EventSystems.EventTriggerType.PointerDown;
        down.callback.AddListener(e => { animator.Play("Touch Down"); });
        trigger.triggers.Add(down);

        UnityEngine.EventSystems.EventTrigger.Entry up = new UnityEngine.EventSystems.EventTrigger.Entry();
        up.eventID = UnityEngine.EventSystems.EventTriggerType.PointerUp;
        up.callback.AddListener(e => { animator.Play("Touch Up"); });
        trigger.triggers.Add(up);
    }
}

/*
 * Sizes a fill image as a fraction of a container image's width and keeps the container's height.
 */
using UnityEngine;
using UnityEngine.UI;

public class WidgetLoadingBar : MonoBehaviour {

    public Image image_container;

    public Image image_fill;

    Vector2 container_size;
    Vector2 base_size;
    float fill_amount;
    bool setup;

    void Awake() {
        setup = true;

        container_size = image_container.rectTransform.sizeDelta;

        base_size = container_size;
    }

    public float fillAmount {
        get { return fill_amount; }
        set {
            SetFillAmount( value );
        }
    }

    void SetFillAmount( float amount ) {
        // The setter can run before Unity calls Awake, so the container size is captured on
        // demand.
        if ( setup == false ) {
            Awake();
        }

        amount = Mathf.Clamp01( amount );

        fill_amount = amount;

        // Example: a 300x20 container at 0.25 gives a 75x20 fill, and 1.5 is clamped to 1, giving
        // 300.
        base_size.x = container_size.x * amount;

        image_fill.rectTransform.sizeDelta = base_size;
    }
}

/*
 * Inspector helper that applies the soft scroll mask to this object's ScrollRect with a
 * configurable edge size.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( ScrollRect ) )]
public class VerticalScrollSoftMaskPlugin : MonoBehaviour {

    public ScrollRect scroll_rect;
    public float edge_size = 80f;

    public void Reapply() {
        VerticalScrollSoftMask.Create( scroll_rect, edge_size );
    }


    private void OnValidate() {
        scroll_rect = GetComponent<ScrollRect>();
    }
}

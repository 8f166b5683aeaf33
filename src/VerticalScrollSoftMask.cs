/*
 * Fades the top and bottom edges of scrolling content by giving every UI graphic under the content
 * one material built from the UI/UISoftVerticalMask shader. It passes the viewport's screen-space
 * bounds and the fade sizes to that material. Create attaches or reuses the component, and init
 * assigns the material and pushes values. When built from a ScrollRect, the top fade follows
 * scrolling. If the shader is not found, both Create overloads return null and change nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class VerticalScrollSoftMask : MonoBehaviour {
    private ScrollRect subscribedScrollRect;
    private float defaultTopEdgeSize;

    private static Shader GetShader() {
        return Shader.Find( "UI/UISoftVerticalMask" );
    }

    public static VerticalScrollSoftMask Create( ScrollRect scrollRect, float edgeSize = 20f ) {
        if ( GetShader() == null ) {
            return null;
        }

        //remove existing mask
        if ( scrollRect.viewport.GetComponent<Mask>() != null ) {
            Destroy( scrollRect.viewport.GetComponent<Mask>() );
            Image image = scrollRect.viewport.GetComponent<Image>();

            image.color = Color.clear;
            image.sprite = null;
        }

        if ( scrollRect.viewport.GetComponent<RectMask2D>() == null ) {
            scrollRect.viewport.gameObject.AddComponent<RectMask2D>();
        }

        VerticalScrollSoftMask obj = Create( scrollRect.content.gameObject, scrollRect.viewport, edgeSize );

        // Subscribing only once stops repeated Create calls on the same content from stacking
        // scroll listeners.
        if ( obj.subscribedScrollRect == null ) {
            obj.subscribedScrollRect = scrollRect;
            scrollRect.onValueChanged.AddListener( obj.onScrollChange );
        }

        // Sets the top fade for the current scroll position right away, not only after the first
        // scroll.
        obj.onScrollChange( Vector2.zero );

        return obj;
    }

    public static VerticalScrollSoftMask Create( GameObject contentParent, RectTransform viewportRT, float edgeSize = 20f ) {
        if ( GetShader() == null ) {
            return null;
        }

        VerticalScrollSoftMask scrollMask = contentParent.gameObject.GetComponent<VerticalScrollSoftMask>();
        if ( scrollMask == null ) {
            scrollMask = contentParent.gameObject.AddComponent<VerticalScrollSoftMask>();
        }

        scrollMask.init( viewportRT, edgeSize );

        return scrollMask;
    }

    protected void onScrollChange( Vector2 scroll ) {
        // Top fade equals how far the content has scrolled up, clamped to 0 through the configured
        // size. With an edge of 20, a y of 0 gives 0, 8 gives 8, and 50 gives 20. This needs
        // subscribedScrollRect, which only the ScrollRect overload of Create sets.
        _topPixels = Mathf.Min( defaultTopEdgeSize, Mathf.Max( 0, subscribedScrollRect.content.anchoredPosition.y ) );
        setShaderValues();
    }

    public float TopEdgePixels {
        get {
            return _topPixels;
        }
        set {
            // Also sets the scroll clamp limit, so later scrolling keeps this size.
            _topPixels = defaultTopEdgeSize = value;
            setShaderValues();
        }
    }

    public float BottomEdgePixels {
        get {
            return _bottomPixels;
        }
        set {
            _bottomPixels = value;
            setShaderValues();
        }
    }

    private Vector3[] corners = new Vector3[4];

    /// <summary>
    /// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right. The returned rect has
    /// y measured down from the screen top, so yMin is the viewport's top edge. The corners array
    /// is reused on each call.
    /// </summary>
    private Rect RectTransformToScreenSpace( RectTransform transform ) {
        transform.GetWorldCorners( corners );

        Vector2 cornerLB = RectTransformUtility.WorldToScreenPoint( Camera.main, corners[0] );
        Vector2 cornerLT = RectTransformUtility.WorldToScreenPoint( Camera.main, corners[1] );
        Vector2 cornerRT = RectTransformUtility.WorldToScreenPoint( Camera.main, corners[2] );
        Vector2 sizeXY = cornerRT - cornerLB;

        Rect rect = new Rect( cornerLT.x, Screen.height - cornerLT.y, sizeXY.x, sizeXY.y );

        return rect;
    }

    private Material mat;

    private RectTransform ClipRT;

    private float _topPixels = 20;
    private float _bottomPixels = 20;

    private void init( RectTransform clipRT, float edgeSize ) {
        ClipRT = clipRT;
        // One material per mask, reused when the mask is applied again.
        if ( mat == null ) {
            mat = new Material( GetShader() );
        }

        // Reapplying resets both fades to edgeSize and discards values set through the properties.
        _topPixels = _bottomPixels = defaultTopEdgeSize = edgeSize;

        setMaterialOnChildren( this.gameObject.transform );
        setShaderValues();
    }

    /// <summary>
    /// Walks the whole hierarchy recursively. Only objects present at this moment get the material,
    /// so children added later need init to run again.
    /// </summary>
    private void setMaterialOnChildren( Transform T ) {
        Graphic G = T.GetComponent<Graphic>();
        if ( G != null ) {
            G.material = mat;
        }

        Text text = T.GetComponent<Text>();
        if ( text != null ) {
            text.material = mat;
        }

        foreach ( Transform child in T ) {
            setMaterialOnChildren( child );
        }
    }

    /// <summary>
    /// Bounds are fractions of screen height measured from the top. Example: height 1000, viewport
    /// from 100 to 700, and 20 px fades give _yMin 0.12, _yMax 0.68, and both ranges 0.02.
    /// </summary>
    public void setShaderValues() {
        Rect screenRect = RectTransformToScreenSpace( ClipRT );
        float pixTopMaskPercent = _topPixels / Screen.height;
        float pixBottomMaskPercent = _bottomPixels / Screen.height;
        float yTop = ( screenRect.yMin / Screen.height ) + pixTopMaskPercent;
        float yBottom = ( screenRect.yMax / Screen.height ) - pixBottomMaskPercent;

        mat.SetFloat( "_yMax", yBottom );
        mat.SetFloat( "_yMin", yTop );
        mat.SetFloat( "_yRangeTop", pixTopMaskPercent );
        mat.SetFloat( "_yRangeBottom", pixBottomMaskPercent );
    }

    void OnRectTransformDimensionsChange() {
        // Unity can call this before init has set ClipRT and the material.
        if ( ClipRT == null ) {
            return;
        }
        setShaderValues();
    }
}

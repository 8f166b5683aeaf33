/*
 * Drives an outline through the SpriteRenderer's material property block: while enabled, each
 * frame sets _Outline to 1 and _OutlineColor to color, and disabling sets _Outline to 0. Existing
 * block values are read first so other overrides survive.
 */
using UnityEngine;

public class SpriteOutline : MonoBehaviour {
	private SpriteRenderer spriteRenderer;
	public Color color = Color.white;

	void OnEnable() {
		spriteRenderer = GetComponent<SpriteRenderer>();
		UpdateOutline (true);
	}

	void OnDisable() {
		UpdateOutline(false);
	}

	void Update() {
		UpdateOutline(true);
	}

	void UpdateOutline(bool outline) {
		MaterialPropertyBlock mpb = new MaterialPropertyBlock();
		spriteRenderer.GetPropertyBlock(mpb);
		mpb.SetFloat("_Outline", outline ? 1f : 0);
		mpb.SetColor("_OutlineColor", color);
		spriteRenderer.SetPropertyBlock(mpb);
	}
}

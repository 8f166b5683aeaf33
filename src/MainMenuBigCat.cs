/*
 * Toggles the _Mask texture on the cat water image's material, scaling the image to 1 while masked
 * and to 1.6 when unmasked.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuBigCat : MonoBehaviour {
	public Texture2D catMaskTexture;
	public RawImage catWater;

	public void SetMaskForCatWater()
	{
		Material mat = catWater.material;
		mat.SetTexture("_Mask", catMaskTexture);
		catWater.material = mat;
		catWater.rectTransform.localScale = Vector3.one;
	}

	public void RemoveMaskForCatWater()
	{
		Material mat = catWater.material;
		mat.SetTexture("_Mask", null);
		catWater.material = mat;
		catWater.rectTransform.localScale = Vector3.one * 1.6f;
	}
}

/*
 * Places a level's three-star full sprite, shifted sideways by the asset's extra point, and stacks
 * the extra object directly above it.
 */
using UnityEngine;

public class ItemMask : MonoBehaviour
{
	public GameObject extra;
	public SpriteRenderer full;

    public void SetAsset(LevelAsset asset)
    {
        full.sprite = asset.GetFullSprite(3);
        Vector2 pivot = full.sprite.bounds.size;

		full.transform.localPosition = Vector3.right * asset.GetExtraPoint();

        SpriteRenderer sEx = extra.GetComponentInChildren<SpriteRenderer>();
        Vector2 sizeEx = sEx.size;
        float scaleY = sEx.transform.localScale.y;

        extra.SetActive(true);
        // Half the full sprite's world height plus half the extra's scaled height puts the extra's
        // centre on the seam, and the small subtraction makes the two overlap slightly.
        extra.transform.localPosition = Vector3.up * ((pivot.y + sizeEx.y * scaleY) * 0.5f - 0.015f); // 0.015 ~ pixel			
    }

    public Vector2 GetFullSize()
    {
        return full.size;
    }
}

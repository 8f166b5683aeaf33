/*
 * Shows a level's outline image together with star threshold bars. SetAsset loads the outline at
 * native size and fully filled, sizes three bars as fractions of this object's height, and moves
 * the object horizontally to the data's extraX.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelOutline : MonoBehaviour
{
    public Image star3;
    public Image star2;
    public Image star1;
    public Image star0;    

    private Image image;

	public void SetLevelPercent(float _lvl3, float _lvl2, float _lvl1)
	{
		RectTransform rt = GetComponent<RectTransform>();
		if (rt) {
			Vector2 size = rt.sizeDelta;
			float height = size.y;

			rt = star0.GetComponent<RectTransform>();
			size = rt.sizeDelta;
			// The bars map in reverse: star0 takes the one-star fraction and star2 the three-star
			// fraction. For example, a height of 400 with a fraction of 0.5 gives 200.
			size.y = height * _lvl1;
			rt.sizeDelta = size;

			rt = star1.GetComponent<RectTransform>();
			size = rt.sizeDelta;
			size.y = height * _lvl2;
			rt.sizeDelta = size;

			rt = star2.GetComponent<RectTransform>();
			size = rt.sizeDelta;
			size.y = height * _lvl3;
			rt.sizeDelta = size;
		}
	}

	public void SetLevelColor(Color _c3, Color _c2, Color _c1, Color _c0)
	{
		star3.color = _c3;
		star2.color = _c2;
		star1.color = _c1;
		star0.color = _c0;
	}


    public void SetSprite(Sprite outline)
    {
        if (image == null)
        {
            image = GetComponent<Image>();
        }

        image.sprite = outline;
        image.SetNativeSize();

        SetFillAmount(1f);
    }

    /// <summary>
    /// SetSprite must have run first, since only SetSprite caches the Image component.
    /// </summary>
    public void SetFillAmount(float fillAmount)
    {
        image.fillAmount = fillAmount;
    }

    public void SetAsset(LevelAsset asset)
    {


        SetSprite(asset.outlineSprite);
		SetLevelPercent (asset.percentStar[2], asset.percentStar[1], asset.percentStar[0]);

		RectTransform rt = GetComponent<RectTransform> ();
		Vector2 pos = rt.anchoredPosition;
		pos.x = asset.Data.extraX;
		rt.anchoredPosition = pos;
    }

    public Vector2 GetPostion()
    {
        return image.rectTransform.anchoredPosition;
    }
}

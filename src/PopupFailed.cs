/*
 * Level-failed popup that shows the outline and lose text, then hands over to the result popup
 * after 1.25 seconds or on an earlier click.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupFailed : PopupBase {
	public Image outline;
	public Text label;
	public PopupResultFailed popupResultFailed;

	public void SetData(LevelAsset asset)
	{
		outline.sprite = asset.outlineSprite;
		outline.SetNativeSize ();
		label.text = DataManager.Instance.GetTextLose ();
		popupResultFailed.SetData (asset);
		// CancelInvoke in ClickHandler stops this timer, so an earlier click does not switch
		// twice.
		Invoke ("ClickHandler", 1.25f);
	}

	public override void Show (bool value)
	{
		base.Show (value);
		if (value) {
			FillWater.instance.soundManager.PlaySoundFX (FillWater.instance.soundManager.soundLose);
		}
	}

	public void ClickHandler()
	{
		CancelInvoke ();
		Show (false);
		popupResultFailed.Show (true);
	}
}

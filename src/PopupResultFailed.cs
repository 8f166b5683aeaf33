/*
 * Shown after a failed level. SetData shows the level's outline sprite at native size. Retry
 * restarts through the game field, while back and share use FillWater.instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupResultFailed : PopupBase {

	public Image outline;
	public FillWater game;
	public Button retryButton;
    public Button shareButton;
    public Button backButton;

	void Start()
    {
		MyUtils.AddSoundForButton(retryButton, string.Empty);
		MyUtils.AddSoundForButton(shareButton, string.Empty);
		MyUtils.AddSoundForButton(backButton, FillWater.instance.soundManager.soundBack);
    }

	public void SetData (LevelAsset asset) {
		outline.sprite = asset.outlineSprite;
		outline.SetNativeSize ();
	}

	public void retryHandler () {
		// Retry uses the assigned game reference, not FillWater.instance, so that field must be
		// set.
		game.Init ();
	}

	public void BackHandler () {
		FillWater.instance.ShowPopup(FillWater.POPUP_LEVEL);
	}

	public void ShareHandler () {
		FillWater.instance.nativeShare.ShareScreenshotWithText(string.Empty);
	}

}

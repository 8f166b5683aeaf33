/*
 * Shows a short victory screen before PopupResult. SetData fills this popup and passes the same
 * data on to popupResult. Show plays the animation and the win sound, and schedules
 * ClickToContinue after 2 s. ClickToContinue, from a tap or the timer, works once per SetData and
 * swaps this popup for the result.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PopupVictory : PopupBase {

	public Image fullImage;
	public Text labelText;
	public PopupResult popupResult;
	public Animator animator;

	private int star;
	private bool crown;
	private bool clicked;

	public void SetData (LevelAsset levelAsset, int finalStar, Vector2 oldPos, bool crown) {
		star = finalStar;
		this.crown = crown;
		fullImage.sprite = levelAsset.GetFullSprite(finalStar);
		fullImage.SetNativeSize();
		fullImage.rectTransform.anchoredPosition = Vector2.right * levelAsset.Data.extraX;
		labelText.text = DataManager.Instance.GetTextByStar (star);
		if (crown) {
			labelText.text = "PERFECT !!!";
		}
		popupResult.SetData (levelAsset, finalStar, crown);
		clicked = false;
	}

	public override void Show (bool value) {
		base.Show (value);
		if (value) {
			this.Invoke ("ClickToContinue", 2f);
			if (crown) {
				animator.Play ("Popup Victory Perfect");
			} else {
				animator.Play ("Popup Victory " + star);
			}
			FillWater.instance.soundManager.PlaySoundFX (FillWater.instance.soundManager.soundWin, false, 1f, 1f, 0f);
		}
	}

	IEnumerator callback () {
		// Calls the base Show to hide this popup without running the overridden Show logic again.
		base.Show (false);
		popupResult.Show (true);
		yield return null;
	}

	public void ClickToContinue () {
		if (clicked) return;
		clicked = true;
		// Cancels the pending 2-second Invoke so a tap and the timer cannot both continue.
		this.CancelInvoke ();
		this.StopAllCoroutines ();
		this.StartCoroutine (callback ());
	}
	
}

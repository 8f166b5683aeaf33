/*
 * Runs the main menu. A settings sub-panel slides up or down. Sound and music flags are flipped in
 * UserData, saved, and shown through two-state icons. Leaderboard, share, remove-ads and restore
 * taps go to FillWater services and IAPFacade. Tapping to start loads the first level on the very
 * first run and opens the categories popup after that. Show also toggles the big-cat stage, its
 * camera and UILoading's download flag together with the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupMainMenu : PopupBase {

	/// <summary>
	/// Index 0 is used when the setting is off and index 1 when it is on, so each array needs at
	/// least two sprites.
	/// </summary>
	public Sprite[] soundSprites;
	public Sprite[] musicSprites;

	public Button settings;
	public Button leaderBoard;
	public Button share;
	public Button noAds;

	public RectTransform subSettings;
	public Button sound;
	public Button music;
	public Button restore;
	public Button reset;

	public Water water;
	public GameObject stageMainBigCat;
	public Camera cameraBigCatWater;

	void Start () {
		subIsExpanded = false;
		// The panel starts collapsed, pushed down by its own height; a 300-high panel sits at (0,
		// -300). SettingsClickerHandler uses the same offset as its collapsed target.
		subSettings.anchoredPosition = Vector2.down * subSettings.sizeDelta.y;
		UpdateImage ();

		MyUtils.AddSoundForButton (settings, string.Empty);
		MyUtils.AddSoundForButton (leaderBoard, string.Empty);
		MyUtils.AddSoundForButton (share, string.Empty);
		MyUtils.AddSoundForButton (noAds, string.Empty);

		MyUtils.AddSoundForButton (sound, string.Empty);
		MyUtils.AddSoundForButton (music, string.Empty);
		MyUtils.AddSoundForButton (restore, string.Empty);

		reset.gameObject.SetActive (false);

		water.SetConstant (0.03f, 0.03f, 0.03f);
	}

	void Update () {
		// This runs only while the button is still interactable. Once CheckNoAds returns true, the
		// button becomes non-interactable, half transparent and ignored by raycasts, and its
		// Animator is disabled. From then on the block is skipped.
		if (noAds.interactable) {
			noAds.interactable = !FillWater.instance.admobManager.CheckNoAds();
			noAds.image.raycastTarget = noAds.interactable;
			Color c = noAds.image.color;
			c.a = noAds.interactable ? 1f : 0.5f;
			noAds.image.color = c;

			Animator anim = noAds.GetComponent<Animator> ();
			if (anim != null) {
				anim.enabled = false;
			}
		}
	}

	public override void Show (bool value) {
		base.Show (value);
		// UILoading may not exist, so it is checked before use.
		if (UILoading.instance != null) {
			UILoading.instance.SetEnableDownload (value);
		}
		stageMainBigCat.SetActive (value);
		cameraBigCatWater.gameObject.SetActive (value);
	}

	// button part
	private bool subIsExpanded;
	/// <summary>
	/// Holds the running slide so that a new click can stop it before starting the opposite slide.
	/// </summary>
	private Coroutine subCoroutine;
	private float lastSplash;
	public void SettingsClickerHandler () {
		if (subCoroutine != null) {
			StopCoroutine (subCoroutine);
		}
		subIsExpanded = !subIsExpanded;
		// Expanded slides to zero; collapsed slides down by the panel height, taking 0.15 s either
		// way.
		subCoroutine = StartCoroutine(MyUtils.FlyTo(subSettings, subIsExpanded ? Vector2.zero : Vector2.down * subSettings.sizeDelta.y, 0.15f, EasingFunction.Ease.None));
	}

	public void LeaderBoardClickerHandler () {
		FillWater.instance.lastAction = ReasonQuit.AfterClickLeaderBoard;
		FillWater.instance.gameCenter.ShowLeaderBoard ();
	}

	public void ShareClickerHandler () {
		FillWater.instance.nativeShare.ShareScreenshotWithText (string.Empty);
	}

	public void RemoveAdsClickerHandler () {
		FillWater.instance.lastAction = ReasonQuit.AfterClickRemoveAds;
		if (IAPFacade.find != null) {
			IAPFacade.find.PurchasePremium ();
		}
	}

	public void SoundClickerHandler () {
		UserData.Instance.soundOn = !UserData.Instance.soundOn;
		UpdateImage ();
		// Turning sound off also stops effects already playing; turning it on starts nothing.
		if (!UserData.Instance.soundOn) {
			FillWater.instance.soundManager.StopAllSoundFX ();
		}
	}

	public void MusicClickerHandler () {
		UserData.Instance.musicOn = !UserData.Instance.musicOn;
		UpdateImage ();
		if (UserData.Instance.musicOn) {
			FillWater.instance.soundManager.PlaySoundOutGame ();
		} else {
			FillWater.instance.soundManager.StopAllMusic ();
		}
	}

	public void RestoreClickerHandler () {
		if (IAPFacade.find != null) {
			IAPFacade.find.RestorePurchases ();
		}
	}

	public void TapToStartHandler () {
		// While the settings panel is open, a tap only closes it.
		if (subIsExpanded) {
			SettingsClickerHandler ();
		} else {
            // first playthough
            if (!UserData.Instance.firstPlaythoughCompleted)
            {
                FillWater.instance.AutoloadFirstLevel();
                // The flag is saved right away, so later taps open the categories popup instead.
                UserData.Instance.firstPlaythoughCompleted = true;
                UserData.Instance.Save();
            }
            else
            {
                FillWater.instance.ShowPopup(FillWater.POPUP_CATEGORIES);
            }
		}
	}

	private void UpdateImage () {
		sound.image.sprite = soundSprites [UserData.Instance.soundOn ? 1 : 0];
		music.image.sprite = musicSprites [UserData.Instance.musicOn ? 1 : 0];
		// Every call saves UserData, so each toggle and Start persist the settings.
		UserData.Instance.Save ();
	}

	public void ResetHanlder () {
		UserData.Instance.Reset ();
		Application.Quit ();
	}
}

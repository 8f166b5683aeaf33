/*
 * In-game HUD popup that plays its entry animation, runs the first-play tutorial around player
 * input, and gates the hint button behind a rewarded video. Input events arrive as ready, started,
 * completed; the tutorial ends with "Tutorial End" on a positive level result or when forced at
 * three quarters of the perfect duration, otherwise with "Tutorial Stop". Update dims the hint
 * button until a video is ready.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GoogleMobileAds.Api;

public class PopupIngame : PopupBase {
	public Animator animator, animator_tutorial;
	public Button hintButton;
	public ParticleSystem hintStars, hintHint;
	public Button backButton;

	bool running_tutorial, input_started;
	float lastHint;
	bool isFirstTime = true;

	// Use this for initialization
	void Start () {
		MyUtils.AddSoundForButton (hintButton, string.Empty);
		MyUtils.AddSoundForButton (backButton, FillWater.instance.soundManager.soundBack);
	}

	public override void Show (bool value)
	{
		animator_tutorial.gameObject.SetActive (false);
		input_started = false;
		base.Show (value);
		if (value) {
			string animationName = "Ingame";
			// The first opening plays "Ingame" and later ones "Ingame Second".
			if (!isFirstTime) {
				animationName = "Ingame Second";
			}
			animator.Play (animationName);
			isFirstTime = false;
			// The animator is switched off once the clip's length elapses; an unknown clip name
			// gives 0 and disables it right away.
			Invoke ("DisableAnimator", MyUtils.GetAnimationDurationByName (animator, animationName));
		} else {
			// Re-enabled on hide so the next Show starts from an enabled animator.
			animator.enabled = true;
		}
	}

	void DisableAnimator()
	{
		animator.enabled = false;
	}

	public void InputReadyHandler()
	{
		if (!UserData.Instance.tutorialCompleted) {
			running_tutorial = true;
			FillWater.instance.ShowHint (true);
			animator_tutorial.gameObject.SetActive (true);
			animator_tutorial.Play ("Tutorial Start", 0, 0f);
		}
	}

	public void InputStartedHandler()
	{
		input_started = true;
		if (running_tutorial) {
			float time = FillWater.instance.GetPerfectLevelDuration ();
			// With a perfect duration of 4 seconds the tutorial is forced to end after 3.
			Invoke ("ForceCompleteTutorial", time * 3 / 4);
		}
	}

	public void InputCompletedHandler()
	{
		// Completion without a prior start is ignored, which also stops a second completion from
		// acting.
		if (!input_started) {
			return;
		}
		input_started = false;
		if (running_tutorial) {
			running_tutorial = false;
			if (FillWater.instance.GetInstantLevelResult () > 0) {
				animator_tutorial.Play ("Tutorial End", 0, 0f);
			} else {
				animator_tutorial.Play ("Tutorial Stop", 0, 0f);
			}
		}
	}

	void ForceCompleteTutorial()
	{
		if (running_tutorial) {
			running_tutorial = false;
			animator_tutorial.Play ("Tutorial End", 0, 0f);
		}
	}

	public void BackClickedHandler()
	{
		FillWater.instance.soundManager.PlaySoundFX (FillWater.instance.soundManager.soundBack);
		FillWater.instance.ShowPopup (FillWater.POPUP_LEVEL);
	}

	void HandleRewardBasedVideoRewarded(object sender, Reward args)
	{
		MyUtils.Trace ("HandleRewardBasedVideoRewarded => sender: "+sender+" -- args: "+args);
		FillWater.instance.ShowHint (true);
	}

	public void HintClickedHandler()
	{
		// Ignores taps within 2 seconds of the last accepted one, measured in real time.
		if (Time.realtimeSinceStartup - lastHint > 2) {
			lastHint = Time.realtimeSinceStartup;
			FillWater.instance.admobManager.ShowRewardBasedVideo (HandleRewardBasedVideoRewarded);
		}
	}

	public void PlayFaucetTouchDown()
	{
		animator.Play ("Ingame Play");
	}
	public void PlayFaucetTouchUp()
	{
		animator.Play ("Ingame Stop");
	}

	public void PlayShake()
	{
		// DisableAnimator may have turned it off after the entry animation, so it is switched back
		// on first.
		animator.enabled = true;
		animator.Play ("Ingame Shake");
	}

	public void ShowHideUI(bool showHint, bool showBack)
	{
		hintButton.enabled = showHint;
		hintStars.gameObject.SetActive (showHint);
		hintHint.gameObject.SetActive (false);
		backButton.enabled = showBack;
		// A disabled back button stays visible at 0.25 alpha.
		backButton.GetComponent<CanvasGroup> ().alpha = showBack ? 1 : 0.25f;
	}

	public void HighlightHintButton()
	{
		hintHint.gameObject.SetActive(true);
	}

	void Update()
	{
		if (hintButton.gameObject.activeInHierarchy) {
			Color color = hintButton.image.color;
			// Full alpha only when a rewarded video is ready and the button is enabled.
			color.a = (FillWater.instance.admobManager.GetVideoReady () && hintButton.enabled) ? 1f : 0.25f;
			hintButton.image.color = color;
		}
	}
}

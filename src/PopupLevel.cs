/*
 * Shows the level list for the current category. When the popup opens, Init reads the player's
 * progress from UserData and the category from DataManager. It hides every child of content, then
 * reuses or creates one LevelItem per level and gives each a background state. It then updates the
 * total star count and scrolls toward the first unstarred level. Each frame, Update passes a
 * screen point and a pressed flag to every child's UpdateState, and the pointer handlers do the
 * same. isDown is shared between Init, which clears it, and Update, which follows the first touch.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PopupLevel : PopupBase {

	public LevelItem prefabLevelItem;
	public Text totalStar;
	public Text levelTitle;
	public Transform content;
	public RectTransform viewport;
	public Button backButton;
	public VerticalScrollSoftMaskPlugin level_scroll_softmask_plugin;
	/// <summary>
	/// catInfo holds the player's progress and catData holds the category's static data; both are
	/// reloaded on every Init.
	/// </summary>
	private CategoryInfo catInfo;
	private CategoryData catData;

	public ScrollRect scrollRect;

	private bool isDown;

	void Start () {
		MyUtils.AddSoundForButton (backButton, FillWater.instance.soundManager.soundBack);
	}

	/// <summary>
	/// Init runs only when the popup opens, after the base Show; closing leaves the items as they
	/// are.
	/// </summary>
	public override void Show (bool value) {
		base.Show (value);
		if (value) {
			Init ();
		}
	}

	private void Init () {
		catInfo = UserData.Instance.GetCategoryInfo (UserData.Instance.currentCategory);
		catData = DataManager.Instance.GetCategoryData (UserData.Instance.currentCategory);

		// Hiding every child first keeps unused pooled items hidden. For example, after a 30-level
		// category, opening a 20-level one leaves children 20 to 29 inactive.
		for (int i = content.childCount - 1; i >= 0; i--) {
			content.GetChild (i).gameObject.SetActive (false);
		}

		levelTitle.text = catData.name;

		bool isFirstUnlocked = false;

		LevelItem levelItem;
		LevelInfo levelInfo;
		int state;
		// Zero-based index of the first unstarred level; it stays -1 when every level has a star,
		// and then no auto-scroll happens.
		int unlockLevel = -1;
		// Levels count from 1 and child i - 1 is reused for level i; a new item is made once
		// i - 1 reaches childCount.
		for (int i = 1, i_max = catData.GetTotalLevels(); i <= i_max; i++) {
			if (i - 1 < content.childCount) {
				levelItem = content.GetChild (i - 1).GetComponent<LevelItem> ();
			} else {
				levelItem = Instantiate (prefabLevelItem, content);
			}
			levelItem.gameObject.SetActive (true);
			levelInfo = catInfo.GetLevelInfo (i);
			// Starred levels get state BG_PASSED, the first unstarred level gets BG_HIGHLIGHT, and
			// every later unstarred level gets BG_NEXT.
			if (levelInfo.star <= 0) {
				state = LevelItem.BG_NEXT;
				if (!isFirstUnlocked) {
					isFirstUnlocked = true;
					state = LevelItem.BG_HIGHLIGHT;
					unlockLevel = i - 1;
				}
			} else {
				state = LevelItem.BG_PASSED;
			}
			levelItem.SetData (levelInfo, state);
		}
		totalStar.text = UserData.Instance.totalStars.ToString ();
		if (unlockLevel > -1) {
			// The fraction is the index divided by the total. With index 5 of 20 it is 0.25, so
			// the list ends at normalized position 0.75.
			StartCoroutine (AutoScroll (unlockLevel * 1f / catData.GetTotalLevels (), 0.3f));
		}
		level_scroll_softmask_plugin.Reapply ();

		isDown = false;
	}

	/// <summary>
	/// Moves the list from the top (1) toward 1 - percent using unscaled real time, so
	/// Time.timeScale does not affect it. Halfway through, with percent 0.25, the position is 1 -
	/// 0.125 = 0.875. The loop can stop short of the end, so the exact final value is set after it.
	/// </summary>
	IEnumerator AutoScroll(float percent, float duration = 0.3f) {
		float startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - startTime < duration) {
			scrollRect.verticalNormalizedPosition = 1f - Mathf.Lerp (0f, percent, (Time.realtimeSinceStartup - startTime) / duration);
			yield return new WaitForEndOfFrame ();
		}
		scrollRect.verticalNormalizedPosition = 1f - percent;
	}

	public void BackHandler () {
		FillWater.instance.ShowPopup (FillWater.POPUP_CATEGORIES);
	}

	/// <summary>
	/// Only traces the pointer position; it does not change any item.
	/// </summary>
	public void ClickHandler (UnityEngine.EventSystems.BaseEventData e) {
		UnityEngine.EventSystems.PointerEventData pointerEventData = e as UnityEngine.EventSystems.PointerEventData;
		MyUtils.Trace ("ClickHandler => e: " + pointerEventData.position);
	}

	/// <summary>
	/// Sends the press point to every child, including hidden pooled ones.
	/// </summary>
	public void DownHandler (UnityEngine.EventSystems.BaseEventData e) {
		UnityEngine.EventSystems.PointerEventData pointerEventData = e as UnityEngine.EventSystems.PointerEventData;
		MyUtils.Trace ("DownHandler => e: " + pointerEventData.position);
		Vector2 point = pointerEventData.position;

		LevelItem item;
		for (int i = 0, i_max = content.childCount; i < i_max; i++) {
			item = content.GetChild (i).GetComponent<LevelItem> ();
			item.UpdateState (point, true);
		}
	}

	public void UpHandler (UnityEngine.EventSystems.BaseEventData e) {
		UnityEngine.EventSystems.PointerEventData pointerEventData = e as UnityEngine.EventSystems.PointerEventData;
		MyUtils.Trace ("UpHandler => e: " + pointerEventData.position);
		Vector2 point = pointerEventData.position;

		LevelItem item;
		for (int i = 0, i_max = content.childCount; i < i_max; i++) {
			item = content.GetChild (i).GetComponent<LevelItem> ();
			item.UpdateState (point, false);
		}
	}

	/// <summary>
	/// Runs every frame. With no touch, point stays at Vector2.zero and isDown keeps its last
	/// value. Moved and Stationary phases also leave isDown unchanged.
	/// </summary>
	void Update () {
		Vector2 point = Vector2.zero;
		if (Input.touchCount > 0) {
			point = Input.touches [0].position;
			if (Input.touches [0].phase == TouchPhase.Began) {
				isDown = true;
			} else if (Input.touches [0].phase == TouchPhase.Ended) {
				isDown = false;
			}
		}

		LevelItem item;
		for (int i = 0, i_max = content.childCount; i < i_max; i++) {
			item = content.GetChild (i).GetComponent<LevelItem> ();
			item.UpdateState (point, isDown);
		}
	}
}

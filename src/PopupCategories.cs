/*
 * Category list popup that fills catContainer with one CategoryItem per category, reusing existing
 * children before instantiating new ones. Start runs Init once; each Show then refreshes star and
 * crown totals, re-syncs every item, rechecks unlocks and reapplies the soft mask.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupCategories : PopupBase {
	public CategoryItem prefabCategoryItem;
	public Button home;
	public Text totalStars;
	public Transform catContainer;
	public VerticalScrollSoftMaskPlugin softmask_plugin;

	public Text crownNum;
	
	// Use this for initialization
	void Start () {
		MyUtils.AddSoundForButton (home, FillWater.instance.soundManager.soundBack);
		Init ();
	}
	
	public void Init()
	{
		CategoryItem obj;
		for (int i=0, n=catContainer.childCount; i<n; ++i) {
			// Hides every child first so any surplus children beyond the category count stay
			// hidden.
			catContainer .GetChild(i).gameObject.SetActive(false);
		}
		MyUtils.Trace ("PopupCategories => Init => catContainer.childCount: "+catContainer.childCount);
		for (int i=0, n=DataManager.Instance.GetTotalCategories (); i<n; ++i) {
			// Existing children are reused by index; only the shortfall is instantiated.
			if (i < catContainer.childCount)
				obj = catContainer .GetChild(i).GetComponent<CategoryItem>();
			else
				obj = Instantiate (prefabCategoryItem, catContainer);
			obj.SetData (UserData.Instance.GetCategoryInfo(i));
			obj.gameObject.SetActive(true);
		}
		CheckAndUnlockCategories ();
	}
	public override void Show (bool value)
	{
		base.Show (value);
		if (value) {
			// Totals are read fresh from UserData on every opening.
			totalStars.text = UserData.Instance.totalStars.ToString ();
			SyncCategoriesDetails ();
			CheckAndUnlockCategories ();
			softmask_plugin.Reapply ();
		}
	}
	void SyncCategoriesDetails()
	{
		CategoryItem catItem;
		for (int i = 0, n = catContainer.childCount; i < n; ++i) {
			catItem = catContainer .GetChild(i).GetComponent<CategoryItem>();
			// Children without a CategoryItem are skipped.
			if (catItem) {
				catItem.SyncInfo ();
			}
		}
		crownNum.text = UserData.Instance.CountTotalCrowns ().ToString ();
	}
	public void CheckAndUnlockCategories()
	{
		MyUtils.Trace ("PopupCategories => CheckAndUnlockCategories => catContainer.childCount: "+catContainer.childCount);
		CategoryItem catItem;
		for (int i = 0, n = catContainer.childCount; i < n; ++i) {
			catItem = catContainer .GetChild(i).GetComponent<CategoryItem>();
			if (catItem) {
				catItem.CheckAndUnlockCategories ();
			}
		}
	}
	public void HomeClickedHandler()
	{
		FillWater.instance.ShowPopup (FillWater.POPUP_MAIN_MENU);
	}
}

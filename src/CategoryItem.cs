/*
 * Drives one category tile in a menu. SetData looks up the category's parsed data and shows one of
 * three groups (coming soon, unlocked or locked), loading sprites from a folder named after the
 * category id. SyncInfo refreshes the passed-level and crown counts on the unlocked group.
 * CheckAndUnlockCategories compares the player's star and crown totals with the category's
 * requirements and marks it unlocked. It then either redraws the tile at once or plays an unlock
 * animation and redraws from a coroutine once the unlocked group becomes active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CategoryItem : MonoBehaviour
{
    public Sprite defaultBg;
    public Button background;

    [Header("Group unlocked")]
    public GameObject unlocked;
    public Image icon;
    public Text catName;
    public Text catInfo;
    public Button share;
    public GameObject crown;
    public Text crownNum;

    [Header("Group locked")]
    public GameObject locked;
    public Image lockedIcon;
    public Text price;
    public Image coin;
    public Image crownKing;
    [Header("Group coming soon")]
    public GameObject comingSoon;
    public Image comingSoonIcon;

    public CategoryInfo info;
    Animator animator;

    void Awake()
    {
        // The Animator starts disabled and is only switched on by CheckAndUnlockCategories when an
        // unlock animation is played.
        animator = GetComponent<Animator>();
        animator.enabled = false;
    }

    public void SetData(CategoryInfo info)
    {
        if (info == null) return;
        this.info = info;
        CategoryData data = DataManager.Instance.GetCategoryData(info.catId);
        // All three groups are hidden first so that only the branch below turns one back on, even
        // when a tile already shown in one state is set again.
        this.locked.SetActive(false);
        this.unlocked.SetActive(false);
        this.comingSoon.SetActive(false);
        // Prefix shared by every sprite path below: "Cat" plus the id formatted with
        // FillWater.DIGI_NUMBER, giving paths of the form prefix/prefix_icon and
        // prefix/prefix_button.
        string catName = "Cat" + info.catId.ToString(FillWater.DIGI_NUMBER);
        if (data.isComingsoon)
        {
            comingSoon.SetActive(true);
            this.background.image.sprite = defaultBg;
            this.background.image.SetNativeSize();
            comingSoonIcon.sprite = ResourceManager.Load<Sprite>(catName + "/" + catName + "_icon");
            comingSoonIcon.SetNativeSize();
        }
        else
        {
            if (info.unlocked)
            {
                this.unlocked.SetActive(true);
                this.catName.text = data.name;
                this.SyncInfo();
                this.background.image.sprite = ResourceManager.Load<Sprite>(catName + "/" + catName + "_button");
                this.background.image.SetNativeSize();
                this.icon.sprite = ResourceManager.Load<Sprite>(catName + "/" + catName + "_icon");
                this.icon.SetNativeSize();
            }
            else
            {
                this.locked.SetActive(true);
                this.background.image.sprite = defaultBg;
                this.background.image.SetNativeSize();
                lockedIcon.sprite = ResourceManager.Load<Sprite>(catName + "/" + catName + "_icon");
                lockedIcon.SetNativeSize();
                // A crown requirement wins: when both are set, only the crown count is shown and
                // the star requirement is not displayed.
                if (data.requireCrowns > 0)
                {
                    price.text = data.requireCrowns.ToString();
                    coin.gameObject.SetActive(false);
                    crownKing.gameObject.SetActive(true);
                    // Places the icon right of the price text's centre by half the rendered text
                    // width plus 60 units, and 18 units up, so a wider number pushes the icon
                    // further out.
                    crownKing.rectTransform.anchoredPosition = price.rectTransform.anchoredPosition + (Vector2.right * (price.preferredWidth / 2 + 60)) + (Vector2.up * 18f);
                }
                else
                {
                    price.text = data.requireStars.ToString();
                    coin.rectTransform.anchoredPosition = price.rectTransform.anchoredPosition + (Vector2.right * (price.preferredWidth / 2 + 60)) + (Vector2.up * 18f);
                    coin.gameObject.SetActive(true);
                    crownKing.gameObject.SetActive(false);
                }
            }
        }
        // Only unlocked, available tiles keep their button enabled; locked and coming-soon tiles
        // cannot be clicked.
        this.background.enabled = info.unlocked && !data.isComingsoon;
    }

    public void SyncInfo()
    {
        if (info == null) return;
        CategoryData data = DataManager.Instance.GetCategoryData(info.catId);
        // Shows passed levels over GetTotalLevels, for example 3/10.
        catInfo.text = info.GetTotalPassedLevel() + "/" + data.GetTotalLevels();
        int numCrowns = info.GetTotalCrowns();
        crown.SetActive(numCrowns > 0);
        // Checked after SetActive so the count is written whenever the crown badge is on, even
        // while the tile itself is hidden.
        if (crown.activeSelf)
        {
            crownNum.text = numCrowns.ToString();
        }
    }

    void Start() {
        MyUtils.AddSoundForButton(background);
        MyUtils.AddSoundForButton(share);
    }

    public void CategoryClickedHandler()
    {
        // Clicks on a locked tile do nothing; for an unlocked one the category is stored on
        // UserData before the level popup is shown.
        if (info.unlocked)
        {
            UserData.Instance.currentCategory = info.catId;
            FillWater.instance.ShowPopup(FillWater.POPUP_LEVEL);
        }
    }

    public void ShareClickedHandler()
    {
        FillWater.instance.nativeShare.ShareScreenshotWithText(string.Empty);
    }

    public void CheckAndUnlockCategories() {
        if (info == null) return;
        // Tiles whose unlocked group is currently active in the hierarchy are skipped.
        if (!this.unlocked.activeInHierarchy)
        {
            CategoryData cat = DataManager.Instance.GetCategoryData(info.catId);
            // Both requirements must be met; a requirement of zero is met by any non-negative
            // total.
            if (UserData.Instance.totalStars >= cat.requireStars && UserData.Instance.totalCrowns >= cat.requireCrowns)
            {
                // The flag is set at once, but the tile is only redrawn after the animation turns
                // the unlocked group on, or right away when there is no Animator.
                info.unlocked = true;
                if (animator != null)
                {
                    this.animator.enabled = true;
                    this.animator.Play("Category Item");
                    StartCoroutine(CheckAndShowUnlock(MyUtils.GetAnimationDurationByName(this.animator, "Category Item")));
                }
                else
                {
                    SetData(info);
                }
            }
        }
    }

    /// <summary>
    /// Polls each frame for at most the clip's duration. Once the unlocked group is active it
    /// redraws the tile, ends the loop by setting elapsed time to the duration, and saves user
    /// data; if the group never becomes active in time, none of this happens.
    /// </summary>
    IEnumerator CheckAndShowUnlock(float duration)
    {
        float enlapse = 0;
        while(enlapse < duration)
        {
            enlapse += Time.deltaTime ;
            if (this.unlocked.activeInHierarchy)
            {
                SetData(info);
                enlapse = duration;
                UserData.Instance.Save();
            }
            yield return new WaitForEndOfFrame();
        }
    }
}

/*
 * Shows the result after a won level. SetData must run before Show(true), because Show reads the
 * star count and crown flag that SetData stores. SetData fills in the shadow, the full sprite for
 * the star count, the description and the star icons. Show then picks an animation, slides the
 * image to the centre, plays star sounds and calls FillWater's ad check. The buttons move to the
 * next level, retry, go back to the level list or share a screenshot.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupResult : PopupBase {

    public GameObject[] listStar;
    public Image fullImageShadow;
    public Image fullImage;
    public Text descText;
    public Animator animator;

    public Button nextButton;
    public Button retryButton;
    public Button shareButton;
    public Button backButton;

    private int star;
    private bool crown;

    void Start()
    {
        MyUtils.AddSoundForButton(nextButton, "");
        MyUtils.AddSoundForButton(retryButton, "");
        MyUtils.AddSoundForButton(shareButton, "");
        MyUtils.AddSoundForButton(backButton, FillWater.instance.soundManager.soundBack);
    }

    /// <summary>
    /// finalStar selects the sprite and the icons. With three icons and finalStar 2, icons 0 and 1
    /// are active and icon 2 is hidden.
    /// </summary>
    public void SetData (LevelAsset levelAsset, int finalStar, bool crown)
    {
        star = finalStar;
        this.crown = crown;

        fullImageShadow.sprite = levelAsset.LoadShadow();
        fullImageShadow.SetNativeSize();
        // The shadow is hidden when LoadShadow gives no sprite.
        fullImageShadow.gameObject.SetActive(fullImageShadow.sprite != null);

        fullImage.sprite = levelAsset.GetFullSprite(finalStar);
        fullImage.SetNativeSize();
        // The image starts at extraX on the x axis, and Show slides it from there to zero over 0.5
        // s.
        fullImage.rectTransform.anchoredPosition = Vector2.right * levelAsset.Data.extraX;
        descText.text = levelAsset.description;
        for (int i = listStar.Length - 1; i >= 0; i--) {
            listStar [i].SetActive (i < finalStar);
        }
    }

    public override void Show (bool value) {
        base.Show (value);
        if (value) {
            // The state name ends in the star count, for example "Popup Victory Result 2"; a crown
            // replaces it with the Perfect state.
            string animName = "Popup Victory Result " + star;
            if (crown) {
                animName = "Popup Victory Result Perfect";
            }
            animator.Play (animName);
            StartCoroutine(MyUtils.FlyTo(fullImage.rectTransform, Vector2.zero, 0.5f, EasingFunction.Ease.None));

            // Each star count plays one more sound than the last. The last argument is 50, 60 or
            // 70 divided by targetFrameRate, which gives about 0.83, 1.0 and 1.17 at 60 fps.
            // Counts other than 1 to 3 play nothing here.
            switch (star) {
            case 1:
                FillWater.instance.soundManager.PlaySoundFX (FillWater.instance.soundManager.soundGet1Star, false, 1f, 1f, 50f / Application.targetFrameRate);
                break;
            case 2:
                FillWater.instance.soundManager.PlaySoundFX (FillWater.instance.soundManager.soundGet1Star, false, 1f, 1f, 50f / Application.targetFrameRate);
                FillWater.instance.soundManager.PlaySoundFX (FillWater.instance.soundManager.soundGet2Star, false, 1f, 1f, 60f / Application.targetFrameRate);
                break;
            case 3:
                    FillWater.instance.soundManager.PlaySoundFX(FillWater.instance.soundManager.soundGet1Star, false, 1f, 1f, 50f / Application.targetFrameRate);
                    FillWater.instance.soundManager.PlaySoundFX(FillWater.instance.soundManager.soundGet2Star, false, 1f, 1f, 60f / Application.targetFrameRate);
                    FillWater.instance.soundManager.PlaySoundFX(FillWater.instance.soundManager.soundGet3Star, false, 1f, 1f, 70f / Application.targetFrameRate);
                    if (crown)
                    {
                        FillWater.instance.soundManager.PlaySoundFX(FillWater.instance.soundManager.soundGetCrown, false, 1f, 1f, 0.75f);
                    }
                    else
                    {
                        FillWater.instance.soundManager.PlaySoundFX(FillWater.instance.soundManager.soundGetCongrat, false, 1f, 1f, 1.28f);
                    }
                break;
            }

            FillWater.instance.CheckAndShowAds();
        }
    }

    public void NextHandler () {
        Show (false);

        int currentLevel = UserData.Instance.currentLevel;
        int currentCategory = UserData.Instance.currentCategory;
        // At the last level, for example level 20 of 20, the player returns to the categories
        // popup. Otherwise NextLevel advances the level and Init restarts the game with it.
        if(currentLevel >= DataManager.Instance.GetTotalLevel(currentCategory)){
            FillWater.instance.ShowPopup(FillWater.POPUP_CATEGORIES);
        }else{
            UserData.Instance.NextLevel();
            FillWater.instance.Init();
        }
    }

    public void RetryHandler(){
        Show (false);
        FillWater.instance.Init();
    }

    public void BackHandler () {
        FillWater.instance.ShowPopup(FillWater.POPUP_LEVEL);
    }
    
    public void ShareHandler()
    {
        string caption = string.Empty;
        // Only a three-star result shares the description, with its line breaks turned into
        // spaces.
        if (star == 3)
        {
            caption = descText.text.Replace("\n", " ");
        }
        FillWater.instance.nativeShare.ShareScreenshotWithText(caption);
    }
}

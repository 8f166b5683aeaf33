/*
 * Renders one entry in a level-select grid from a LevelInfo and a background type (passed,
 * highlighted or next), and reacts to touches. SetData picks the icon: the full sprite for the
 * earned star count once the level is passed, the outline with a looping animation when
 * highlighted, and otherwise the lock sprite captured in Awake. Unpassed icons are faded to 30%
 * alpha. UpdateState receives pointer positions to play press and release animations, and
 * LevelClickedHandler starts the level unless its type is BG_NEXT.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelItem : MonoBehaviour
{
    public  const   int BG_PASSED = 0 ;
    public  const   int BG_HIGHLIGHT = 1 ;
    public  const   int BG_NEXT = 2 ;

    public Sprite[] listSpriteBG;
    public Image background;
    public Image fullItem;
    public Shadow shadow;    
    public Image[] listStar;
    public Button button;
    public GameObject crown;
    private LevelInfo info;
    private LevelAsset asset;
    private Sprite lockIcon;
    private int type = BG_NEXT;

    private Animator animator;
    private bool isTouchDown = false;

    void Awake()
    {
        // Awake must run before SetData, because the icon's initial sprite is kept here as the
        // lock icon and SetData overwrites it.
        lockIcon = fullItem.sprite;        

        animator = background.GetComponent<Animator>();
    }

    public void  SetData(LevelInfo info, int type)
    {
        if (info == null) return;
        this.info = info;
        this.type = type;
        asset = new LevelAsset(UserData.Instance.currentCategory, info.levelId);

        bool isPassed = info.star > 0;
        shadow.enabled = isPassed;

        if (isPassed)
        {
            // The earned star count selects the full image directly. For example, 2 stars loads
            // the "_full2" sprite.
            fullItem.sprite = asset.LoadFull(info.star);
        }
        else
        {
            if (type == BG_HIGHLIGHT)
            {
                fullItem.sprite = asset.LoadOutline();                

                animator.Play("Item Highlight Loop");
            }
            else
                fullItem.sprite = lockIcon;

        }

        Color c = fullItem.color;
        if (!isPassed)
        {
            c.a = 0.3f;
        }
        else
            c = Color.white;
        fullItem.color = c;

        Outline outline = fullItem.GetComponent<Outline>();
        Shadow shadownomal = fullItem.GetComponent<Shadow>();
        if (outline != null) outline.enabled = type == BG_HIGHLIGHT;
        if (shadownomal != null) shadownomal.enabled = type == BG_HIGHLIGHT;

        for (int i = listStar.Length - 1; i >= 0; i--)
        {
            // Star slot i is shown when i < info.star, so 2 stars shows slots 0 and 1 and hides
            // the rest.
            listStar[i].gameObject.SetActive(i < info.star);
        }

        crown.SetActive(info.isCrown);

        isTouchDown = false;
    }

    public void LevelClickedHandler()
    {
        if (type != BG_NEXT)
        {
            UserData.Instance.currentLevel = info.levelId;
            FillWater.instance.Init();            
        }
    }

    public void UpdateState(Vector2 pos, bool isDown = false)
    {
        // A press inside the background plays "Touch Down". The next call without such a press (a
        // release or a drag outside) reverts once, and a highlighted item goes back to its
        // highlight loop.
        if (isDown && RectTransformUtility.RectangleContainsScreenPoint(background.rectTransform, pos, Camera.main))
        {
            animator.Play("Touch Down");
            isTouchDown = true;
        }
        else if (isTouchDown)
        {
            isTouchDown = false;
            if (type == BG_HIGHLIGHT)
            {
                animator.Play("Item Highlight Loop");
            }
            else
                animator.Play("Touch Up");
        }
    }
}

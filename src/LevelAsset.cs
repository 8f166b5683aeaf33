/*
 * Holds one level's sprites and star thresholds, keyed by category and level number. Construction
 * stores the key, computes a numeric id and fetches the level's data. LoadData then loads sprites
 * from resource paths built from the category and the data's id, copies the star percentages and
 * speeds, and converts the data's horizontal offset from texture pixels to world units. The sprite
 * getters and the extra point hold values only after LoadData has run.
 */
using UnityEngine;

public class LevelAsset {
    private const int MAX_STARS = 3;

    private Sprite[] levelSprite;

	public Sprite outlineSprite;

    public Sprite shapeSprite;

    public Sprite shadowSprite;

	public string description;

	public float[] percentStar;

	public float[] speedStar;

    private LevelData _data;

	private float extraPoint;

    private int category;

    private int level;

	public int uid;

    public LevelAsset(int category = 0, int levelId = 0)
    {
        // There is one full sprite per star count 1..3. The star arrays hold four slots, so level
        // data may supply at most four values each.
        levelSprite = new Sprite[MAX_STARS];
        percentStar = new float[4];
        speedStar = new float[4];

        SetCatLv(category, levelId);
    }

    public LevelData Data
    {
        get
        {
            // The data is refetched lazily if an earlier lookup left it null.
            if (_data == null)
            {
                _data = DataManager.Instance.GetDataLevel(category, level);
            }
            return _data;
        }
    }

    public void SetCatLv(int category, int level)
    {
        this.category = category;
        this.level = level;

        // This stays unique across categories as long as the level number is below
        // FillWater.MAX_LEVELS_PER_CATEGORY.
        uid = category * FillWater.MAX_LEVELS_PER_CATEGORY + level;


        _data = DataManager.Instance.GetDataLevel(category, level);
    }

    public void LoadData()
    {
        for (int i = 0; i < MAX_STARS; i++)
        {
            levelSprite[i] = LoadFull(i + 1);
        }

        outlineSprite = LoadOutline();
        shapeSprite = LoadShape();
        shadowSprite = LoadShadow();

		description = Data.description;
		for (int i = 0, imax = Data.starPercent.Length; i < imax; i++) {
			percentStar [i] = Data.starPercent [i];
		}

		for (int i = 0, imax = Data.starSpeed.Length; i < imax; i++) {
			speedStar [i] = Data.starSpeed [i];
		}

		Sprite s = outlineSprite;
		// Converts pixels to world units. For example, extraX 50 on a 200-pixel-wide texture whose
		// sprite is 2 units wide gives 50 / 200 * 2 = 0.5.
		extraPoint = (Data.extraX / s.textureRect.width) * s.bounds.size.x;
    }

    public Sprite LoadShape()
    {
        // The paths are Cat{category}/lv_{id}/lv_{id}_suffix, with both numbers formatted by
        // FillWater.DIGI_NUMBER. The level part uses Data.id rather than the level field.
        string c = "Cat" + category.ToString(FillWater.DIGI_NUMBER) + "/";
        string l = "lv_" + Data.id.ToString(FillWater.DIGI_NUMBER);
        return ResourceManager.Load<Sprite>(c + l + "/" + l + "_shape");
    }
    public Sprite LoadOutline()
    {
        string c = "Cat" + category.ToString(FillWater.DIGI_NUMBER) + "/";
        string l = "lv_" + Data.id.ToString(FillWater.DIGI_NUMBER);
        return ResourceManager.Load<Sprite>(c + l + "/" + l + "_outline");
    }
    public Sprite LoadFull(int star)
    {
        string c = "Cat" + category.ToString(FillWater.DIGI_NUMBER) + "/";
        string l = "lv_" + Data.id.ToString(FillWater.DIGI_NUMBER);
        return ResourceManager.Load<Sprite>(c + l + "/" + l + "_full" + star);
    }

    public Sprite LoadShadow()
    {
        string c = "Cat" + category.ToString(FillWater.DIGI_NUMBER) + "/";
        string l = "lv_" + Data.id.ToString(FillWater.DIGI_NUMBER);
        return ResourceManager.Load<Sprite>(c + l + "/" + l + "_shadow");
    }

    public Sprite GetFullSprite(int star)
    {
        // The star count is 1-based, so star 3 reads index 2. Values outside 1..3 throw.
        return levelSprite[star - 1];
    }

	public float GetExtraPoint()
	{
		return extraPoint;
	}
}

/*
 * Lazily created singleton that, on construction, loads the ContentText table of result messages
 * and then every config text, each parsed into a CategoryData. Categories are stored in load
 * order, and lookups by category id index straight into that list, so an id is the load position
 * of its file.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataManager
{
	List<CategoryData> listCategories;
	List<List<string>> listTextByStar;
	List<string> listTextLose; 

	private static DataManager _instance;
	public static DataManager Instance
	{
		get
		{
            if (_instance == null)
            {
                _instance = new DataManager();
            }
			return _instance;
		}
	}

	public DataManager()
	{
		InitText();
		InitCategories();
	}

	void InitText()
	{
		listTextByStar = new List<List<string>>();
		listTextByStar.Add(new List<string>());
		listTextByStar.Add(new List<string>());
		listTextByStar.Add(new List<string>());
		listTextLose = new List<string>();

		TextAsset text = ResourceManager.Load<TextAsset>("ContentText");
		List<string[]> arrStr = MyUtils.ReadFile(text, 1);

		for (int i = 0, cnt = arrStr.Count; i < cnt; i++)
		{
			// Columns 0 to 2 hold a message for one, two and three stars, and column 3 holds a
			// lose message.
			listTextByStar[0].Add(MyUtils.ParseString(arrStr[i][0]));
			listTextByStar[1].Add(MyUtils.ParseString(arrStr[i][1]));
			listTextByStar[2].Add(MyUtils.ParseString(arrStr[i][2]));
			listTextLose.Add(MyUtils.ParseString(arrStr[i][3]));
		}
	}

    public string GetTextByStar(int star)
    {
        // Star counts 1 to 3 map to lists 0 to 2; the integer Random.Range excludes its upper
        // bound, so every message in the list can be picked.
        return listTextByStar[star-1][Random.Range(0, listTextByStar[star-1].Count)];
    }

    public string GetTextLose()
    {
     return listTextLose[Random.Range(0, listTextLose.Count)];   
    }

	public void InitCategories()
	{
		listCategories = new List<CategoryData>();
        
        TextAsset[] arrFileText = ResourceManager.LoadAllConfigTexts();
        
        foreach (TextAsset file in arrFileText)
        {
			List<string[]> arrStr = MyUtils.ReadFile(file);
			CategoryData cat = new CategoryData(arrStr);
            // The stored index equals the list position, which is the id GetCategoryData expects.
            cat.index = listCategories.Count;
			listCategories.Add(cat);
        }
	}

	public CategoryData GetCategoryData(int catId)
	{
		return listCategories[catId];
	}

	public int GetTotalCategories()
	{
		return listCategories.Count;
	}
    
	public LevelData GetDataLevel(int category, int level)
    {
		return listCategories[category].GetLevelData(level);
	}

	public int GetTotalLevel(int category)
    {
		return listCategories[category].GetTotalLevels();
    }

    public void Ping()
    {

    }
}

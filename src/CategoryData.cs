/*
 * Builds one category from a table of string rows: row 1 supplies the name, required stars,
 * required crowns and a coming-soon flag (set when above zero). Each row from index 3 on becomes a
 * LevelData numbered by its list position.
 */
using System.Collections.Generic;
using UnityEngine;

public class CategoryData
{
	public int index;
	public string name;
	List<LevelData> listLevels;
	public int requireStars;
    public bool isComingsoon;
    public int requireCrowns;

	public CategoryData(List<string[]> listStr)
    {
        listLevels = new List<LevelData>();
        Parse(listStr);
    }

	public CategoryData Parse(List<string[]> listStr)
    {
		name = listStr[1][0];
		requireStars = int.Parse(listStr[1][1]);
        requireCrowns = int.Parse(listStr[1][2]);
        isComingsoon = int.Parse(listStr[1][3]) > 0;
        for (int i = 3, cnt = listStr.Count; i < cnt; i++)
        {
            LevelData lv = new LevelData(listStr[i]);
            lv.index = listLevels.Count;
            listLevels.Add(lv);
        }
		return this;
    }

    public int GetTotalLevels()
    {
        // Returns one less than the number of parsed level rows, so 11 level rows report 10.
        return listLevels.Count - 1;
    }

	public LevelData GetLevelData(int index)
    {
		return listLevels[index];
    }
}

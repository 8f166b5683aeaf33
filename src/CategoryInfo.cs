/*
 * Holds saved progress for one category: a fixed array of per-level results created on first
 * access, plus sums of passed levels, stars and crowns that skip slot 0.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CategoryInfo
{
    [SerializeField]
    public int catId;
    [SerializeField]
    public bool unlocked;
    [SerializeField]
    public bool isComplete;
    [SerializeField]
    public LevelInfo[] listLevelResult;

    public CategoryInfo(int id)
    {
        this.catId = id;
        // Sized to FillWater.MAX_LEVELS and filled with nulls; entries appear only through
        // GetLevelInfo, so levelId must be below that size.
        this.listLevelResult = new LevelInfo[FillWater.MAX_LEVELS];
        this.unlocked = false;
        this.isComplete = false;
    }

    public LevelInfo GetLevelInfo(int levelId)
    {
        var rt = this.listLevelResult[levelId];
        if (rt == null)
            rt = new LevelInfo(levelId);
        this.listLevelResult[levelId] = rt;
        return rt;
    }
    
    public int GetTotalPassedLevel()
    {
        var total = 0;
        for (var i = 1; i < this.listLevelResult.Length; ++i)
        {
            var info = this.listLevelResult[i];
            if (info != null && info.star > 0) total++;
        }
        return total;
    }

    public int GetTotalStars()
    {
        var total = 0;
        for (var i = 1; i < this.listLevelResult.Length; ++i)
        {
            var info = this.listLevelResult[i];
            // Stops at the first empty slot, so levels after a gap add nothing, while
            // GetTotalPassedLevel skips gaps and keeps counting.
            if (info == null) break;
            if (info.star > 0) total += info.star;
        }
        return total;
    }
    
    public int GetTotalCrowns()
    {
        var total = 0;
        for (var i = 1; i < this.listLevelResult.Length; ++i)
        {
            var info = this.listLevelResult[i];
            if (info == null) break;
            if (info.isCrown) total++;
        }
        return total;
    }
}

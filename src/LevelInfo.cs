/*
 * Records one level's best star count and how many times each star result was reached, and counts
 * attempts until the level first earns its crown.
 */
using System;
using UnityEngine;

[System.Serializable]
public class LevelInfo
{
    [SerializeField]
    public int levelId;
    [SerializeField]
    public int star;
    [SerializeField]
    public int[] listRetryByStar;
    [SerializeField]
    public bool isCrown;
    [SerializeField]
    public int retryToCrown;

    public LevelInfo(int levelId = -1, int star = -1)
    {
        this.levelId = levelId;
        this.star = star;
        this.listRetryByStar = new int[4];
        this.isCrown = false;
        this.retryToCrown = 0;
    }
    
    public void UpdateRetry(int star, bool crown = false)
    {
        // The first result at a given star count is logged once; star indexes the four-slot array,
        // so it must be 0 to 3.
        if (this.listRetryByStar[star] <= 0)
        {
            LogManager.NumStarsByLevel(levelId, star);
        }
        this.listRetryByStar[star]++;
        if (!isCrown)
        {
            retryToCrown++;
            isCrown = crown;
        }
    }
}

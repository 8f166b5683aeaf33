/*
 * Holds the player's saved state, including unlocked categories with per-level results, sound
 * settings and daily session counts, as a lazily created singleton. The first access builds
 * defaults, loads userData.dat into that object, then recounts totalStars from the level results.
 * Level results go through UpdateLevelInfo, which keeps the best star count and records every
 * attempt. Save writes the singleton instance.
 */
using System;
using UnityEngine;

[System.Serializable]
public class UserData
 {
    public const string SAVED_FN = "userData.dat";

    [SerializeField]
    public bool isVersionPremium;
    [SerializeField]
    public bool firstPlaythoughCompleted;
    [SerializeField]
    public bool tutorialCompleted;

    [SerializeField]
    public RemoteDatabaseConfigData remote_database_config;

    [SerializeField]
    public int currentCategory;
    [SerializeField]
    public int currentLevel;

    [SerializeField]
    public CategoryInfo[] listCatInfo;

    [SerializeField]
    public bool soundOn;
    [SerializeField]
    public bool musicOn;

    [SerializeField]
    public DateTime startDate;
    [SerializeField]
    public DateTime lastDate;
    [SerializeField]
    public int numSessionInDay;
    [SerializeField]
    public int[] listRetryByLevel;

    // Runtime Var
    public int totalStars;
    public int totalCrowns;

    static UserData _instance;
    public static UserData Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UserData();
                MyUtils.LoadFromFile<UserData>(ref _instance, UserData.SAVED_FN);
                _instance.InitAfterLoaded();
                MyUtils.Trace("Load old data => currentCategory: " + _instance.currentCategory + " -- currentLevel: " + _instance.currentLevel + " -- totalStars: " + _instance.totalStars);
            }
            return _instance;
        }
    }

    public void Ping()
    {
    }

    public void Save()
    {
        // Writes _instance, not this, which is why Reset can call it after swapping in a fresh
        // object.
        MyUtils.SaveToFile<UserData>(_instance, UserData.SAVED_FN);
    }
    
    public UserData()
    {
        // Accesses DataManager.Instance before the defaults are set.
        DataManager.Instance.Ping();
        Init();
    }
    
    private void Init()
    {
        listCatInfo = new CategoryInfo[FillWater.MAX_CATEGORIES];
        // Only category 0 starts unlocked; GetCategoryInfo creates it and stores it in the new
        // array.
        var cat = GetCategoryInfo(0); cat.unlocked = true;

        currentLevel = 1;
        currentCategory = 0;
        totalStars = 0;

        soundOn = true;
        musicOn = true;
        startDate = DateTime.UtcNow;
        lastDate = DateTime.UtcNow;
        numSessionInDay = 0;
        listRetryByLevel = new int[FillWater.MAX_LEVELS];
    }

    void InitAfterLoaded()
    {
        CountTotalStars();
    }

    public void UpdateSession()
    {
        var curDate = DateTime.UtcNow;
        // TimeSpan.Days counts whole days, so a reset needs 24 hours since lastDate: from 10:00 to
        // 09:00 the next day is 23 hours and still the same session day.
        if ((curDate - lastDate).Days > 0)
        {
            // The finished day's count is logged except while still within the first 24 hours
            // since startDate.
            if (!IsFirstDay())
                LogManager.TotalSessionsInDay(numSessionInDay);
            lastDate = curDate;
            // reset session
            numSessionInDay = 0;
        }
        numSessionInDay++;
    }

    public bool IsFirstDay()
    {
        return GetPlayedDay() <= 0;
    }

    public int GetPlayedDay()
    {
        return (DateTime.UtcNow - startDate).Days;
    }
    
    public void NextLevel()
    {
        this.currentLevel++;
    }

    public CategoryInfo GetCategoryInfo(int catId)
    {
        // catId must lie within FillWater.MAX_CATEGORIES; a missing entry is created on demand and
        // stored.
        var rt = this.listCatInfo[catId];
        if (rt == null)
            rt = new CategoryInfo(catId);
        this.listCatInfo[catId] = rt;
        return rt;
    }
    
    public void UpdateLevelInfo(int catId, int levelId, int star, bool crown = false)
    {
        var data = GetCategoryInfo(catId).GetLevelInfo(levelId);
        // Only an improved star count replaces the stored one and triggers a recount; the attempt
        // is recorded on every call.
        if (star > data.star)
        {
            data.star = star;
            CountTotalStars();
        }
        data.UpdateRetry(star, crown);
    }
    
    public int CountTotalStars()
    {
        totalStars = 0;
        foreach (var cat in this.listCatInfo)
        {
            // Counting stops at the first category not yet created.
            if (cat == null) break;
            totalStars += cat.GetTotalStars();
        }

        return totalStars;
    }
    
    public int CountTotalCrowns()
    {
        totalCrowns = 0;
        foreach (var cat in this.listCatInfo)
        {
            if (cat == null) break;
            totalCrowns += cat.GetTotalCrowns();
        }

        return totalCrowns;
    }

    #region RESET-FOR-TEST
    public void Reset()
    {
        // Replaces the singleton with fresh defaults and saves them; references held to the old
        // object do not see the change.
        _instance = new UserData();
        Save();
    }
    #endregion
}

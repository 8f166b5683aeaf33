/*
 * RemoteDatabaseConfigData holds the hint threshold and the ad unit ids, each with a default
 * value. RemoteDatabaseConfig keeps one instance alive across scene loads. Awake restores the
 * config saved in UserData, and Start fetches the "remote_config" node from Firebase Realtime
 * Database. A successful fetch replaces the config and saves it back to UserData for the next
 * launch.
 */
using System;
using UnityEngine;
using Firebase;
using Firebase.Database;
using Newtonsoft.Json;

[Serializable]
public class RemoteDatabaseConfigData {
    public int fail_count_for_hint = 3;

    [Header("Ads settings android")]
    public string ads_android_id = "YOUR_ANDROID_APP_ID";
    public string ads_android_banner = "YOUR_ANDROID_BANNER_UNIT_ID";
    public string ads_android_interstitial = "YOUR_ANDROID_INTERSTITIAL_UNIT_ID";
    public string ads_android_video = "YOUR_ANDROID_VIDEO_UNIT_ID";

    [Header("Ads settings ios")]
    public string ads_ios_id = "YOUR_IOS_APP_ID";
    public string ads_ios_banner = "YOUR_IOS_BANNER_UNIT_ID";
    public string ads_ios_interstitial = "YOUR_IOS_INTERSTITIAL_UNIT_ID";
    public string ads_ios_video = "YOUR_IOS_VIDEO_UNIT_ID";
}

public class RemoteDatabaseConfig : MonoBehaviour
{
    private static RemoteDatabaseConfig instance = null;

    public RemoteDatabaseConfigData config;

    public static RemoteDatabaseConfigData Config
    {
        get
        {
            return GetConfig();
        }
    }

    public static RemoteDatabaseConfigData GetConfig()
    {
        // With no instance, each call returns a new default object, so changes to it are not kept.
        return instance == null ? (new RemoteDatabaseConfigData()) : instance.config;
    }

    void Awake()
    {
        // Later copies are destroyed, so the first instance survives across scenes.
        if (instance == null || instance == this)
        {
            instance = this;

            // load defautl config data in config
            UserData userData = UserData.Instance;
            // With no saved config, the values set on the component stay in use.
            if (userData.remote_database_config != null)
            {
                config = userData.remote_database_config;
            }

            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Get the root reference location of the database.
        FirebaseDatabase firebaseDatabase = FirebaseDatabase.DefaultInstance;
        var task = firebaseDatabase.GetReference("remote_config").GetValueAsync();
        // This continuation may run off the main Unity thread. A faulted or cancelled fetch
        // keeps the config as it is.
        task.ContinueWith(result =>
        {
            if (!result.IsFaulted && !result.IsCanceled)
            {
                string content = result.Result.GetRawJsonValue();
                // The fetched JSON replaces the whole config object. Fields missing from the JSON
                // keep their initializer defaults, not the previous values.
                config = JsonConvert.DeserializeObject<RemoteDatabaseConfigData>(content);

                UserData.Instance.remote_database_config = config;
                UserData.Instance.Save();
            }
        });
    }
}

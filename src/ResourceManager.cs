/*
 * Loads game assets from downloaded asset bundles when any are imported, and otherwise from
 * Resources, through static Load, LoadAll and LoadAllConfigTexts on a single persistent instance.
 * Bundle descriptions (AssetBundleSettings) are kept as JSON in PlayerPrefs under
 * key_cache_user_pref. When they are read, entries expired for the running app version are dropped
 * and the trimmed list is saved back. A caller passes a fresh settings list to
 * CheckNewAssetBundlesAvailable, which compares it with the stored list, then runs
 * DownloadAssetBundlesFromSettings as a coroutine. That coroutine downloads every bundle in
 * parallel, reports progress through downloading_progress and GetDownloadedMb, and on success
 * swaps the bundles in through ImportAssetBundles, which unloads the previous set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

public class ResourceManager : MonoBehaviour {
    /// <summary>
    /// True only while loaded_asset_bundles holds at least one bundle; every static lookup checks
    /// it to choose between bundles and Resources.
    /// </summary>
    private bool loaded = false;
    public List<AssetBundle> loaded_asset_bundles = new List<AssetBundle>();

    /// <summary>
    /// PlayerPrefs key for the settings array stored as JSON; GetPlayerPrefABSettings,
    /// SaveAssetBundleSettings and the download coroutine all use it.
    /// </summary>
    public string key_cache_user_pref;

    [HideInInspector] public float downloading_progress = 0;
    [HideInInspector] public float loading_progress = 0;

    public string[] debug_asset_bundle_names;
    public System.Action<string> debug_log;

    private static ResourceManager _instance;

    public bool asset_bundles_loaded {
        get { return loaded; }
    }

    public static ResourceManager instance {
        get { return _instance; }
    }

    public bool cache_ready = false;

    public bool new_asset_bundles_available = false;
    public bool download_error = false;
    public bool load_cache_error = false;

    /// <summary>
    /// Sum of downloadedBytes over all requests of the current download, refreshed each frame and
    /// read by GetDownloadedMb.
    /// </summary>
    ulong downloaded_bytes = 0;
    AssetBundleSettings[] new_asset_bundles_settings = new AssetBundleSettings[0];

    /// <summary>
    /// One bundle's per-platform URI, Hash128 string, expire version and byte size; each accessor
    /// picks the Android or iOS field from Application.platform.
    /// </summary>
    [Serializable]
    public class AssetBundleSettings {
        public string name;

        public string android;
        public string android_128;
        public string android_expire_version;
        public string android_size;

        public string ios;
        public string ios_128;
        public string ios_expire_version;
        public string ios_size;

        public string GetURI() {
            if (Application.platform == RuntimePlatform.Android) {
                return android;
            } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
                return ios;
            }

            return string.Empty;
        }

        public Hash128 GetHash() {
            if (Application.platform == RuntimePlatform.Android) {
                return Hash128.Parse(android_128);
            } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
                return Hash128.Parse(ios_128);
            }

            return Hash128.Parse(string.Empty);
        }

        /// <summary>
        /// Equality ignores expire versions and sizes, so an entry that differs only in those
        /// counts as already stored.
        /// </summary>
        public bool Matches(AssetBundleSettings abs) {
            return name == abs.name && android == abs.android && android_128 == abs.android_128
                   && ios == abs.ios && ios_128 == abs.ios_128;
        }

        /// <summary>
        /// On Android and iOS, an entry is expired when MyUtils.CompareVersion of its expire
        /// version with Application.version returns zero or less. On any other platform every entry
        /// counts as expired, so GetPlayerPrefABSettings trims the stored list to empty there.
        /// </summary>
        public bool Expired() {
            if (Application.platform == RuntimePlatform.Android) {
                return MyUtils.CompareVersion(android_expire_version, Application.version) <= 0;
            } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
                return MyUtils.CompareVersion(ios_expire_version, Application.version) <= 0;
            }
            
            return true;
        }
        
        /// <summary>
        /// Commas are stripped before parsing, so "12,582,912" gives 12582912 bytes, divided by
        /// 1048576 to 12.0 MB; an unparsable size leaves byte_size at 0.
        /// </summary>
        public float GetSizeInMb() {
            ulong byte_size = 0;
            if (Application.platform == RuntimePlatform.Android) {
                ulong.TryParse(android_size.Replace(",", string.Empty), out byte_size);
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                ulong.TryParse(ios_size.Replace(",", string.Empty), out byte_size);
            }

            return (byte_size * 1.0f) / (1024 * 1024);
        }
    }

    /// <summary>
    /// Keeps the first instance as the singleton and destroys the GameObject of any later one; the
    /// survivor persists across scene loads, so bundles stay loaded between scenes.
    /// </summary>
    void Awake() {
        if (_instance != null && _instance != this) {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        _instance = this; 
    }

    #region Static Methods

    /// <summary>
    /// With bundles loaded, this returns every TextAsset from every bundle, not only a Categories
    /// folder. The Resources Categories folder is used when no bundles are loaded or the bundles
    /// hold no TextAsset.
    /// </summary>
    public static TextAsset[] LoadAllConfigTexts() {
        if (instance == null || !instance.loaded) {
            return Resources.LoadAll<TextAsset>("Categories");
        }

        TextAsset[] search_results = instance.LoadAllResources<TextAsset>();
        if (search_results != null && search_results.Length > 0) {
            return search_results;
        }

        return Resources.LoadAll<TextAsset>("Categories");
    }

    public static T[] LoadAll<T>() where T : UnityEngine.Object {
        if (instance == null || !instance.loaded) {
            return Resources.LoadAll<T>(String.Empty);
        }

        return instance.LoadAllResources<T>();
    }

    /// <summary>
    /// A bundle hit wins; a path found in no bundle falls back to Resources with the path as given,
    /// because LoadResource converts separators only on its own copy.
    /// </summary>
    public static T Load<T>(string path) where T : UnityEngine.Object {
        if (instance == null || !instance.loaded) {
            return Resources.Load<T>(path);
        }

        T search_result = instance.LoadResource<T>(path);
        if (search_result != null)
            return search_result;

        return Resources.Load<T>(path);
    }

    public static void UnloadAll() {
        if (instance == null || !instance.loaded) {
            return;
        }

        instance.UnloadAllResources();
    }

    #endregion

    /// <summary>
    /// Unload(true) also destroys assets already loaded from these bundles, so references handed
    /// out earlier become invalid.
    /// </summary>
    void UnloadAllResources() {
        foreach (AssetBundle asset_bundle in loaded_asset_bundles) {
            asset_bundle.Unload(true);
        }
        // Lookups go back to Resources until bundles are imported again.
        loaded_asset_bundles = new List<AssetBundle>();
        loaded = false;
    }

    T[] LoadAllResources<T>() where T : UnityEngine.Object {
        List<T> all_loaded_resources = new List<T>();
        foreach (AssetBundle ab in loaded_asset_bundles) {            
            all_loaded_resources.AddRange(ab.LoadAllAssets<T>());
        }

        return all_loaded_resources.ToArray();
    }

    T LoadResource<T>(string path) where T : UnityEngine.Object {
        // Asset names are looked up with separators replaced by dots, so "Sounds/bg_01" is
        // searched as "Sounds.bg_01"; the first bundle that contains the name supplies the asset.
        path = path.Replace(Path.DirectorySeparatorChar, '.').Replace(Path.AltDirectorySeparatorChar, '.');

        foreach (AssetBundle ab in loaded_asset_bundles) {            
            if (ab.Contains(path)) {
                return ab.LoadAsset<T>(path);
            }
        }

        return null;
    }

    void Log(object o) {
        if (debug_log != null) {
            debug_log(o.ToString());
        }
    }

    /// <summary>
    /// Null entries are dropped so that loaded reflects only real bundles. The previous set is
    /// unloaded through UnloadAll, which acts only while loaded is true, before the list is
    /// replaced.
    /// </summary>
    void ImportAssetBundles(List<AssetBundle> asset_bundles) {
        asset_bundles.RemoveAll(b => b == null);
        Log("Importing asset bundles count: " + asset_bundles.Count);
        UnloadAll();
        loaded_asset_bundles = asset_bundles;
        loaded = asset_bundles.Count > 0;
    }

    public IEnumerator LoadDebugAssetBundles() {
        yield return true;
    }

    void SaveAssetBundleSettings(AssetBundleSettings[] settings) {
        PlayerPrefs.SetString(key_cache_user_pref, JsonConvert.SerializeObject(settings));
    }

    /// <summary>
    /// An unparsable stored string clears the key, and a null result becomes an empty array. If
    /// trimming removed expired entries, the shorter list is written back so they are not read
    /// again.
    /// </summary>
    public AssetBundleSettings[] GetPlayerPrefABSettings() {
        string playerpref_asset_bundle_settings = PlayerPrefs.GetString(key_cache_user_pref);
        AssetBundleSettings[] asset_bundle_settings = null;
        try {
            asset_bundle_settings = JsonConvert.DeserializeObject<AssetBundleSettings[]>(playerpref_asset_bundle_settings);
        } catch {
            PlayerPrefs.SetString(key_cache_user_pref, string.Empty);
        }

        if (asset_bundle_settings == null) {
            asset_bundle_settings = new AssetBundleSettings[0];
        }

        var filtered_bundles = TrimOutdatedSettings(asset_bundle_settings);
        if (filtered_bundles.Length != asset_bundle_settings.Length) {
            SaveAssetBundleSettings(filtered_bundles);
        }
        return filtered_bundles;
    }

    /// <summary>
    /// Scans once for any expired entry and returns the same array when none is found;
    /// GetPlayerPrefABSettings relies on the unchanged length to skip saving.
    /// </summary>
    public AssetBundleSettings[] TrimOutdatedSettings(AssetBundleSettings[] settings) {
        bool require_trim = false;
        foreach (AssetBundleSettings ab_setting in settings) {
            if (ab_setting.Expired()) {
                require_trim = true;
                break;
            }
        }

        if (require_trim) {
            List<AssetBundleSettings> outdated_bundle_settings = new List<AssetBundleSettings>(settings);
            outdated_bundle_settings.RemoveAll(s => s.Expired());
            return outdated_bundle_settings.ToArray();
        }

        return settings;
    }

    /// <summary>
    /// Returns true when at least one incoming entry has no Matches counterpart among the stored,
    /// unexpired settings. The whole incoming array, not only the new entries, is then kept in
    /// new_asset_bundles_settings. Empty or null input returns false without touching
    /// new_asset_bundles_available.
    /// </summary>
    public bool CheckNewAssetBundlesAvailable(AssetBundleSettings[] new_settings) {
        if (new_settings == null || new_settings.Length <= 0) {
            return false;
        }

        List<AssetBundleSettings> new_asset_bundles = new List<AssetBundleSettings>(new_settings);
        List<AssetBundleSettings> current_asset_bundles = new List<AssetBundleSettings>(GetPlayerPrefABSettings());
        new_asset_bundles_available = false;

        foreach (AssetBundleSettings new_setting in new_asset_bundles) {
            // A pack that matches a stored one is skipped.
            var exists = current_asset_bundles.Exists(s => s.Matches(new_setting));
            if (exists) {
                continue;
            }
            new_asset_bundles_available = true;
        }

        if (!new_asset_bundles_available) {
            return false;
        }

        new_asset_bundles_settings = new_settings;
        return true;
    }

    public float GetDownloadSize(AssetBundleSettings[] settings) {
        float total_size = 0f;
        foreach (AssetBundleSettings ab_settings in settings) {
            total_size += ab_settings.GetSizeInMb();
        }

        return total_size;
    }

    public float GetDownloadedMb() {
        return (downloaded_bytes * 1.0f) / (1024 * 1024);
    }

    /// <summary>
    /// Empty input clears the loaded bundles (and, with override_player_prefs, the stored list), so
    /// lookups return to Resources.
    /// </summary>
    public IEnumerator DownloadAssetBundlesFromSettings(AssetBundleSettings[] settings, bool override_player_prefs = false) {
        if (settings.Length <= 0) {
            if (override_player_prefs) {
                SaveAssetBundleSettings(settings);
            }
            ImportAssetBundles(new List<AssetBundle>());
            yield break;
        }
        List<UnityWebRequest> web_requests = new List<UnityWebRequest>();
        foreach (var ab_settings in settings) {
            // The hash lets Unity's bundle cache serve an already downloaded version; a crc of 0
            // skips the CRC check.
            web_requests.Add(UnityWebRequest.GetAssetBundle(ab_settings.GetURI(), ab_settings.GetHash(), 0));
        }

        foreach (UnityWebRequest wr in web_requests) {
            wr.SendWebRequest();
        }

        bool completed = false;
        download_error = false;
        downloading_progress = 0;

        ulong total_downloaded_bytes = 0;
        // Each pass waits one frame, then rebuilds progress as the average over the requests: two
        // requests at 0.5 and 1.0 give 0.25 + 0.5 = 0.75. A network error on any request ends the
        // loop.
        while (!completed && !download_error) {
            yield return true;
            completed = true;

            downloading_progress = 0;
            total_downloaded_bytes = 0;
            foreach (UnityWebRequest wr in web_requests) {
                if (!wr.isDone) completed = false;
                if (wr.isNetworkError) download_error = true;
                downloading_progress += wr.downloadProgress / web_requests.Count;
                total_downloaded_bytes += wr.downloadedBytes;
            }

            downloaded_bytes = total_downloaded_bytes;
        }

        // On failure nothing is imported or saved, so the previously loaded bundles and the stored
        // settings stay in effect.
        if (download_error) {
            Log("Download failed");
            yield break;
        }

        Log("Download completed");
        
        List<AssetBundle> asset_bundles = web_requests.ConvertAll(rq => DownloadHandlerAssetBundle.GetContent(rq));

        // Settings are written only after the polling loop ends without a network error.
        if (override_player_prefs) {
            PlayerPrefs.SetString(key_cache_user_pref, JsonConvert.SerializeObject(settings));
        }

        ImportAssetBundles(asset_bundles);
        yield return new WaitForSeconds(0.5f);
    }
}

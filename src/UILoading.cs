/*
 * Drives the startup loading screen: it loads the asset bundles recorded in PlayerPrefs, then
 * loads the Game scene behind a progress bar while a separate coroutine looks for newer bundles
 * online. That check pings a host, signs in to Firebase anonymously and reads the settings node
 * with a timeout; new bundles download at once only if SetEnableDownload(true) came earlier,
 * otherwise they wait for it. Update and retry prompts are coroutines polling flags cleared by
 * AnswerPromptForUpdate and AnswerPromptForRetry. The object survives scene loads as a singleton,
 * so its coroutines keep running after the scene change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using Firebase.Analytics;
using Firebase.Auth;
using Firebase.Database;
using Newtonsoft.Json;

public class UILoading : MonoBehaviour
{
    static UILoading _instance;

    public Text debug_text;

    [Header("Panel animations")]
    public Animator anim_bg;
    public Animator anim_checking_update;
    public Animator anim_prompt_update;
    public Animator anim_downloading;
    public Animator anim_prompt_retry;
    public Animator anim_loading;
    public Animator anim_loading_scene;

    [Header("Display components")]
    public WidgetLoadingBar widget_fill_loading_scene;
    public WidgetLoadingBar widget_fill_downloading;
    public string string_format_download_size;
    public string string_format_download_progress;
    public Text text_download_size;
    public Text text_download_progress;

    [Header("Network settings")]
    public string check_online_url = "www.google.com";
    public string firebase_dlc_path = "dlc";
    public float timeout_duration = 7f;

    float total_download_size;
    bool update_notify_enabled;
    bool update_available;
    float loading_scene_prefill;
    float loading_scene_max_prefill = 0.7f;
    float loading_scene_prefill_duration = 4f;
    ResourceManager.AssetBundleSettings[] new_asset_bundle_settings;
    bool signin_finished;
    bool signin_success;
    bool get_settings_finished;
    bool get_settings_success;

    bool user_update = false;
    bool waiting_user_update_prompt = false;

    bool user_retry = false;
    bool waiting_user_retry_prompt = false;

    public static UILoading instance { get { return _instance; } }

    void Awake()
    {
        // A second copy, such as one in a reloaded scene, is destroyed so the first instance and
        // its running coroutines stay in charge.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    IEnumerator Start()
    {
        anim_bg.Play("Show");
        text_download_size.text = string.Empty;
        widget_fill_downloading.fillAmount = 0;
        widget_fill_loading_scene.fillAmount = 0;

        // Waits for the frame to render so the background is visible before bundle loading starts.
        yield return new WaitForEndOfFrame();

        // download old asset bundles
        var rm = ResourceManager.instance;
        rm.debug_log = Log;
        Log("Existing asset bundle count: " + rm.GetPlayerPrefABSettings().Length);
        yield return rm.DownloadAssetBundlesFromSettings(rm.GetPlayerPrefABSettings(), false);

        // A failed load is only logged; startup continues and the scene still loads.
        if (!rm.asset_bundles_loaded) 
        { 
            Log("Loading from existing assetbundle failed.");
        }

        // Started without waiting, so the online check runs while the scene loads.
        StartCoroutine(CoUpdateAssetBundles());

        yield return new WaitForEndOfFrame();
        yield return CoPlayLoadingScene();

        yield return new WaitForEndOfFrame();
        // Camera.main is read after the Game scene has loaded, so the canvas renders through that
        // scene's camera.
        GetComponent<Canvas>().worldCamera = Camera.main;

        yield return new WaitForSeconds(0.3f);
        anim_bg.Play("Hide");
    }

    IEnumerator CoUpdateAssetBundles()
    {
        var rm = ResourceManager.instance;
        yield return FetchNewAssetBundleSettings();

        // Trimming is skipped when the fetch failed or timed out and the settings are null.
        if (new_asset_bundle_settings != null)
            new_asset_bundle_settings = rm.TrimOutdatedSettings(new_asset_bundle_settings);
        if (!rm.CheckNewAssetBundlesAvailable(new_asset_bundle_settings))
        {
            yield break;
        }

        // When downloads are not yet enabled the result is parked in update_available for
        // SetEnableDownload to act on later.
        if (update_notify_enabled) 
        {
            yield return DownloadNewAssetBundles();
        }
        else 
        { 
            update_available = true; 
        }
    }

    public void SetEnableDownload(bool enabled)
    {
        update_notify_enabled = enabled;

        // Enabling before the check finishes does nothing here; CoUpdateAssetBundles then sees
        // update_notify_enabled and downloads by itself.
        if (enabled && update_available) 
        {
            StartCoroutine(DownloadNewAssetBundles());
        }
    }

    IEnumerator CoPlayLoadingScene()
    {
        yield return anim_loading_scene.PlayAndWait("Show");

        var ao = SceneManager.LoadSceneAsync("Scenes/Game");
        bool isLoaded = false;
        while (ao.progress < 1f)
        {
            yield return new WaitForEndOfFrame();
            Debug.Log("***************** ao.progress: " + ao.progress);

            // The prefill grows over 4 seconds up to 0.7, so the bar moves even while the scene
            // reports little progress.
            loading_scene_prefill += Time.deltaTime / loading_scene_prefill_duration;
            loading_scene_prefill = Mathf.Min(loading_scene_prefill, loading_scene_max_prefill);

            var ratio = ao.progress;
            // Maps scene progress into the space above the prefill: after 2 seconds the prefill is
            // 0.5, and with progress 0.9 the bar shows 0.5 + 0.5 × 0.9 = 0.95.
            ratio = loading_scene_prefill + (1 - loading_scene_prefill) * ratio;
            widget_fill_loading_scene.fillAmount = ratio;

            // The panel is hidden once, the first time progress reaches 0.9; isLoaded keeps later
            // frames from playing Hide again.
            if (!isLoaded && ao.progress >= 0.9f) 
            {
                isLoaded = true;
                yield return anim_loading_scene.PlayAndWait("Hide");
            }
        }

        // Forces a full bar once loading is done, since the last frame's ratio may be below 1.
        widget_fill_loading_scene.fillAmount = 1f;
    }

    IEnumerator LoadDebugAssetBundles()
    {
        yield return ResourceManager.instance.LoadDebugAssetBundles();
    }

    IEnumerator DownloadNewAssetBundles()
    {
        var rm = ResourceManager.instance;
        Log("Checking new asset bundles available when compared with settings");
        // Checked again because this can run later from SetEnableDownload, after the earlier
        // check.
        bool new_bundles_available_for_download = rm.CheckNewAssetBundlesAvailable(new_asset_bundle_settings);
        bool user_choose_to_update = false;

        if (new_bundles_available_for_download)
        {
            Log("New asset bundle available found");
            // A positive size also turns on the progress bar and text in Update.
            total_download_size = rm.GetDownloadSize(new_asset_bundle_settings);
            // The size is shown with one decimal, for example 12.34 gives 12.3, inside the
            // configured format string.
            text_download_size.text = string.Format(string_format_download_size, total_download_size.ToString("##0.0"));
            yield return PromptUserForUpdate(res => user_choose_to_update = res);
        }
        else yield break;

        if (!user_choose_to_update)
        {
            // Declining clears update_available, so a later SetEnableDownload(true) does not
            // prompt again.
            update_available = false;
            yield break;
        }

        if (new_bundles_available_for_download && user_choose_to_update)
        {
            Log("Download and syncing new asset bundles");
            // Repeats the download while it fails and the player chooses to retry; a success or a
            // declined retry leaves the loop.
            while (true)
            {
                anim_downloading.Play("Show");
                yield return rm.DownloadAssetBundlesFromSettings(new_asset_bundle_settings, true);
                anim_downloading.Play("Hide");

                if (!rm.download_error) 
                {
                    update_available = false;
                    Log("Update new asset bundles success.");
                    FillWater.instance.ReloadAll();
                    break;
                }
                else 
                {
                    Log("Updating new asset bundles failed, showing retry");
                    bool retry = false;
                    yield return PromptUserForRetry(res => retry = res);
                    if (retry) continue; 
                }

                break;
            }
        }

        // Logs the bundle state held by ResourceManager after the download attempt.
        if (rm.asset_bundles_loaded) 
        {
            Log("Asset bundle load success");
        }
        else 
        {
            Log("Asset bundle load failed. Fallback to resources.");
        }

        yield return new WaitForSeconds(1);
    }

    IEnumerator FetchNewAssetBundleSettings()
    {
        new_asset_bundle_settings = null;
        signin_finished = false;
        signin_success = false;
        bool is_online = false;
        
        // An unreachable host ends the fetch before sign-in, leaving the settings null.
        yield return CheckOnline(check_online_url, res => is_online = res);
        Log(" ONLINE: " + is_online);
        if (!is_online) yield break;

        var auth = FirebaseAuth.DefaultInstance;
        auth.SignInAnonymouslyAsync().ContinueWith(task => 
        {
            // A faulted or cancelled sign-in is no success. Finished is set last, so the
            // coroutine sees the outcome with it.
            if (!task.IsFaulted && !task.IsCanceled)
            {
                Log("Login success");
                signin_success = true;
            }
            else Log("Login failed");
            signin_finished = true;
        });

        while (!signin_finished)
        {
            yield return new WaitForEndOfFrame();
        }

        if (!signin_success) yield break;

        get_settings_finished = false;
        get_settings_success = false;
        Log("Fetching data from database");
        var db = FirebaseDatabase.DefaultInstance;
        var t = db.GetReference(firebase_dlc_path).GetValueAsync();
        // An empty node leaves the settings null.
        t.ContinueWith(result => 
        {
            if (!result.IsFaulted && !result.IsCanceled)
            {
                Log("Time since level load: " + Time.timeSinceLevelLoad);
                var json = result.Result.GetRawJsonValue();
                var _dlc = json == null ? null : JsonConvert.DeserializeObject<Dictionary<string, ResourceManager.AssetBundleSettings>>(json);
                if (_dlc != null)
                {
                    List<ResourceManager.AssetBundleSettings> dlcs = 
                        new List<ResourceManager.AssetBundleSettings>(_dlc.Values);
                    dlcs.RemoveAll(s => s == null);
                    new_asset_bundle_settings = dlcs.ToArray();
                }
            }
            else Log("Fetching settings failed");
            get_settings_finished = true;
        });

        // With the default 7 seconds, the wait ends after about 7 seconds of frame time even if
        // the read has not completed.
        var timeout_delta = timeout_duration;
        while (!get_settings_finished && timeout_delta > 0f)
        {
            yield return new WaitForEndOfFrame();
            timeout_delta -= Time.deltaTime;
        }

        if (!signin_success) yield break;
        yield return new WaitForEndOfFrame();
    }

    IEnumerator CheckOnline(string host, Action<bool> result_callback)
    {
        WWW www = new WWW(host);
        yield return www;
        
        // Any response without a WWW error counts as online; the result goes back through the
        // callback because a coroutine cannot return a value.
        result_callback(www.error == null);
    }

    /// <summary>
    /// Simulates the whole flow without network: a fake download flagged as failed once progress
    /// passes 0.4, a retry prompt after each failure, then a one-second fake loading bar.
    /// </summary>
    IEnumerator TestLoadingUI()
    {
        anim_checking_update.Play("Show");
        yield return new WaitForSeconds(2f);
        anim_checking_update.Play("Hide");

        bool new_update_available = true;
        bool user_choose_to_update = false;

        if (new_update_available)
        {
            yield return PromptUserForUpdate(res => user_choose_to_update = res);
        }

        if (user_choose_to_update)
        {
            var update_completed = false;

            while (!update_completed)
            {
                anim_downloading.Play("Show");
                ResourceManager.instance.download_error = false;

                // Progress rises by deltaTime/5 per frame, about 5 seconds for a full bar, so the
                // failure comes about 2 seconds in.
                for (float i = 0; i < 1; i += Time.deltaTime / 5f)
                {
                    ResourceManager.instance.downloading_progress = i;
                    yield return new WaitForEndOfFrame();

                    if (i > 0.4f)
                    {
                        ResourceManager.instance.download_error = true;
                    }

                    if (ResourceManager.instance.download_error)
                        break;
                }

                yield return new WaitForSeconds(0.5f);
                anim_downloading.Play("Hide");

                if (!ResourceManager.instance.download_error)
                {
                    update_completed = true;
                    break;
                }

                var retry = false;
                yield return PromptUserForRetry(res => retry = res);

                // Only an attempt without error or a declined retry ends the loop.
                if (!retry)
                {
                    update_completed = true;
                    break;
                }
            }
        }

        anim_loading.Play("Show");
        for (float i = 0; i < 1; i += Time.deltaTime / 1f)
        {
            ResourceManager.instance.loading_progress = i;
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(0.5f);
        anim_loading.Play("Hide");
    }

    IEnumerator PromptUserForUpdate(Action<bool> hook_update)
    {
        user_update = false;
        anim_prompt_update.Play("Show");
        waiting_user_update_prompt = true;

        // The answer was reset to false first, so only a call to AnswerPromptForUpdate during this
        // prompt decides it.
        while (waiting_user_update_prompt)
            yield return new WaitForEndOfFrame();

        anim_prompt_update.Play("Hide");
        hook_update.Invoke(user_update);
    }

    public void AnswerPromptForUpdate(bool update)
    {
        user_update = update;
        waiting_user_update_prompt = false;
    }

    IEnumerator PromptUserForRetry(Action<bool> hook_retry)
    {
        user_retry = false;
        anim_prompt_retry.Play("Show");
        waiting_user_retry_prompt = true;

        // Same polling as the update prompt, released by AnswerPromptForRetry.
        while (waiting_user_retry_prompt)
            yield return new WaitForEndOfFrame();

        anim_prompt_retry.Play("Hide");
        hook_retry.Invoke(user_retry);
    }

    public void AnswerPromptForRetry(bool retry)
    {
        user_retry = retry;
        waiting_user_retry_prompt = false;
    }

    private void Update()
    {
        // Stays idle until DownloadNewAssetBundles has set a download size.
        if (total_download_size > 0)
        {
            // Downloaded MB over the total, clamped to 0..1: 3 of 12 MB gives 0.25, shown as 25.0
            // in the progress text.
            var downloaded_percentage = Mathf.Clamp01(ResourceManager.instance.GetDownloadedMb() / 
                total_download_size);
            widget_fill_downloading.fillAmount = downloaded_percentage;
            text_download_progress.text = string.Format(string_format_download_progress, 
                (downloaded_percentage * 100).ToString("##0.0"));
        }
    }

    void Log(string log)
    {
        // Appends each message on a new line of the on-screen debug text; ResourceManager also
        // writes here through debug_log.
        debug_text.text += "\n" + log;
    }
}

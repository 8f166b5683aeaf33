/*
 * Checks a Firebase database for new asset bundle settings during play and, with the player's
 * consent, downloads them. Start runs LoadAssetBundles, which waits on FetchNewAssetBundleSettings
 * (anonymous sign-in, then a timed read of the settings node) and asks ResourceManager whether
 * anything is new. The update prompt is a coroutine that spins until AnswerPromptForUpdate clears
 * its waiting flag, so something must call that method for the flow to continue. Download progress
 * lives in ResourceManager and is copied to the fill image every frame by Update.
 */
using Firebase.Analytics;
using Firebase.Auth;
using Firebase.Database;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIIngameLoading : MonoBehaviour
{
    public Animator anim_prompt_update;
    public Animator anim_downloading;
    public Animator anim_failed;

    public Image image_fill_loading;
    public string firebase_dlc_path = "dlc";
    public float timeout_duration = 7f;

    ResourceManager.AssetBundleSettings[] new_asset_bundle_settings;
    bool signin_finished;
    bool signin_success;
    bool get_settings_finished;
    bool get_settings_success;
    bool user_update = false;
    bool waiting_user_update_prompt = false;

    IEnumerator Start()
    {
        image_fill_loading.fillAmount = 0;
        // Lets one frame pass before the network check starts.
        yield return true;
        yield return LoadAssetBundles();
    }

    IEnumerator LoadDebugAssetBundles()
    {
        yield return ResourceManager.instance.LoadDebugAssetBundles();
    }

    IEnumerator LoadAssetBundles()
    {
        var rm = ResourceManager.instance;
        yield return FetchNewAssetBundleSettings();
        bool new_bundles_available_for_download = rm.CheckNewAssetBundlesAvailable(new_asset_bundle_settings);
        bool user_choose_to_update = false;

        if (new_bundles_available_for_download)
        {
            // Blocks here until the player answers; declining leaves user_choose_to_update false
            // and ends the flow.
            yield return PromptUserForUpdate(res => user_choose_to_update = res);
        }

        if (new_bundles_available_for_download && user_choose_to_update)
        {
            anim_downloading.Play("Show");
            yield return rm.DownloadAssetBundlesFromSettings(new_asset_bundle_settings, 
                true);
            anim_downloading.Play("Hide");

            // On failure the failed panel shows for three seconds and nothing is reloaded; on
            // success FillWater reloads its content.
            if (rm.download_error)
            {
                anim_failed.Play("Show");
                yield return new WaitForSeconds(3f);
                anim_failed.Play("Hide");
            }

            else
            {
                FillWater.instance.ReloadAll();
            }
        }
    }

    IEnumerator FetchNewAssetBundleSettings()
    {
        new_asset_bundle_settings = null;
        signin_finished = false;
        signin_success = false;

        var auth = FirebaseAuth.DefaultInstance;
        auth.SignInAnonymouslyAsync().ContinueWith(task => {
            // A faulted or cancelled sign-in is no success. Finished is set last, so the
            // coroutine sees the outcome with it.
            if (!task.IsFaulted && !task.IsCanceled) signin_success = true;
            signin_finished = true;
        });

        while (!signin_finished) yield return true;
        // Without a successful sign-in the settings stay null and the database is not read.
        if (!signin_success) yield break;

        get_settings_finished = false;
        get_settings_success = false;
        var db = FirebaseDatabase.DefaultInstance;

        var t = db.GetReference(firebase_dlc_path).GetValueAsync();
        // Runs off the main thread too; the result array is assigned here and read by the
        // coroutine after the wait below. A failed read or an empty node leaves it null.
        t.ContinueWith(result =>
        {
            if (!result.IsFaulted && !result.IsCanceled)
            {
                var json = result.Result.GetRawJsonValue();
                var _dlc = json == null ? null : JsonConvert.DeserializeObject<Dictionary<string, ResourceManager.AssetBundleSettings>>(json);
                if (_dlc != null)
                {
                    List<ResourceManager.AssetBundleSettings> dlcs =
                        new List<ResourceManager.AssetBundleSettings>(_dlc.Values);
                    // Nodes that deserialized to null are dropped so the array holds only real
                    // settings entries.
                    dlcs.RemoveAll(s => s == null);
                    new_asset_bundle_settings = dlcs.ToArray();
                }
            }

            get_settings_finished = true;
        });

        // Counts down by frame time: with the default 7 seconds the coroutine stops waiting after
        // about 7 seconds even if the read has not completed.
        var timeout_delta = timeout_duration;
        while (!get_settings_finished && timeout_delta > 0f)
        {
            yield return true;
            timeout_delta -= Time.deltaTime;
        }

        if (!signin_success) 
            yield break;

        yield return true;
    }

    /// <summary>
    /// Plays the prompt and download panels with a simulated download: progress rises by
    /// deltaTime/5 per frame, about 5 seconds for a full bar, and is flagged as failed once it
    /// passes 0.4, about 2 seconds in.
    /// </summary>
    IEnumerator TestLoadingUI()
    {
        bool new_update_available = true;
        bool user_choose_to_update = false;

        if (new_update_available)
        {
            yield return PromptUserForUpdate(res => user_choose_to_update = res);
        }

        Debug.Log(user_choose_to_update);

        if (user_choose_to_update)
        {
            anim_downloading.Play("Show");
            ResourceManager.instance.download_error = false;

            for (float i = 0; i < 1; i += Time.deltaTime / 5f)
            {
                ResourceManager.instance.downloading_progress = i;
                yield return true;

                if (i > 0.4f)
                {
                    ResourceManager.instance.download_error = true;
                }

                if (ResourceManager.instance.download_error)
                    break;
            }

            yield return new WaitForSeconds(0.5f);
            anim_downloading.Play("Hide");

            if (ResourceManager.instance.download_error)
            {
                anim_failed.Play("Show");
                yield return new WaitForSeconds(3f);
                anim_failed.Play("Hide");
            }
        }
    }

    IEnumerator PromptUserForUpdate(Action<bool> hook_update)
    {
        user_update = false;
        anim_prompt_update.Play("Show");
        waiting_user_update_prompt = true;

        // Polls once per frame; in this class the flag is cleared only by AnswerPromptForUpdate.
        while (waiting_user_update_prompt)
            yield return true;

        anim_prompt_update.Play("Hide");
        hook_update.Invoke(user_update);
    }

    public void AnswerPromptForUpdate(bool update)
    {
        user_update = update;
        waiting_user_update_prompt = false;
    }

    void Update()
    {
        // Runs every frame regardless of state, so the bar mirrors whatever progress
        // ResourceManager last reported.
        image_fill_loading.fillAmount = ResourceManager.instance.downloading_progress;
    }
}

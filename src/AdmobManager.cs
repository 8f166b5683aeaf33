/*
 * Wraps Google Mobile Ads for one scene object. Start initializes the SDK and requests a rewarded
 * video at once. Unless ads are disabled, it also schedules the interstitial after 15 s and the
 * banner after 45 s. Every load uses a fresh request from CreateAdRequest. The failure and
 * leave-application handlers, and the interstitial and video close handlers, request again so a
 * new ad is kept ready. A reward event only sets a flag, and Update turns that flag into one call
 * of the callback given to ShowRewardBasedVideo. The no-ads switch blocks the banner and
 * interstitial but never the rewarded video.
 */
using UnityEngine;

using GoogleMobileAds;
using GoogleMobileAds.Api;

public class AdmobManager : MonoBehaviour
{
    private BannerView bannerView;
    private InterstitialAd interstitial;
    private RewardBasedVideoAd rewardBasedVideo;
    /// <summary>
    /// Set by ShowRewardBasedVideo and cleared by Update after one call. It is invoked with a null
    /// sender and a null Reward, so it must not read its arguments.
    /// </summary>
    private System.EventHandler<Reward> rewardBasedVideoCallback;
    /// <summary>
    /// This class only ever sets it to true, when a rewarded video starts showing.
    /// </summary>
    public bool isFromVideoReward = false;
    /// <summary>
    /// Copied from real time in each Update and read by the video reload throttle; it stays 0 until
    /// the first Update.
    /// </summary>
    float timeNow = 0;
    /// <summary>
    /// Passes a reward from the reward handler to Update; any value above 0 means a reward is
    /// waiting to be delivered.
    /// </summary>
    int showRewardAdsResult = 0;
    public bool CheckNoAds()
    {
        return _isNoAds;
    }
    private bool _isNoAds = false;
    /// <summary>
    /// Disabling destroys the current banner; a loaded interstitial is kept, but ShowInterstitial
    /// refuses it. Enabling again requests nothing by itself.
    /// </summary>
    public void SetAdsDisabled(bool disabled){
        _isNoAds = disabled;
        if(_isNoAds && bannerView != null){
            bannerView.Destroy();
        }
    }
    public void Start()
    {
        string ADMOB_APP_ID = RemoteDatabaseConfig.Config.ads_android_id;
        MobileAds.SetiOSAppPauseOnBackground(true);
        MobileAds.Initialize(ADMOB_APP_ID);

        // Requested before the no-ads check, so rewarded video stays available when ads are
        // disabled.
        RequestRewardBasedVideo();


        if (CheckNoAds())
            return;

        // Invoke calls these methods by name after a delay in seconds, so renaming RequestBanner
        // or RequestInterstitial breaks them without a compile error.
        Invoke("RequestBanner",45);
        Invoke("RequestInterstitial", 15);
    }
    private void Update()
    {
        timeNow = Time.realtimeSinceStartup;

        // Delivers a pending reward at most once, because both the flag and the callback are
        // cleared. With no callback the flag stays set until the next ShowRewardBasedVideo resets
        // it.
        if (showRewardAdsResult > 0 && rewardBasedVideoCallback != null)
        {
            showRewardAdsResult = 0;
            rewardBasedVideoCallback.Invoke(null, null);
            rewardBasedVideoCallback = null;
        }
    }
    /// <summary>
    /// Each request adds this device's identifier as a test device and fixed targeting: keywords,
    /// unknown gender, a fixed birthday, not child-directed, and a background color extra.
    /// </summary>
    private AdRequest CreateAdRequest()
    {
        return new AdRequest.Builder().AddTestDevice(SystemInfo.deviceUniqueIdentifier)
            .AddKeyword("game,app,fashion,food,car,drink,water,mobile,cat,dog,robot,kid,motor,puzzle,transport")
            .SetGender(Gender.Unknown)
            .SetBirthday(new System.DateTime(1980, 1, 1))
            .TagForChildDirectedTreatment(false)
            .AddExtra("color_bg", "00AAFF")
            .Build();
    }
    private void RequestBanner()
    {
        if (CheckNoAds())
            return;
        string ADMOB_BANNER_ID = RemoteDatabaseConfig.Config.ads_android_banner;
        // The old banner is destroyed before it is replaced, since the failure and leave handlers
        // call this again and again.
        if (bannerView != null)
        {
            bannerView.Destroy();
        }
        bannerView = new BannerView(ADMOB_BANNER_ID, AdSize.Banner, AdPosition.Bottom);
        bannerView.OnAdLoaded += this.HandleAdLoaded;
        bannerView.OnAdFailedToLoad += this.HandleAdFailedToLoad;
        bannerView.OnAdOpening += this.HandleAdOpened;
        bannerView.OnAdClosed += this.HandleAdClosed;
        bannerView.OnAdLeavingApplication += this.HandleAdLeftApplication;
        bannerView.LoadAd(CreateAdRequest());
    }
    public void RequestInterstitial()
    {
        if (CheckNoAds())
            return;
        string ADMOB_INTERSTITIAL_ID = RemoteDatabaseConfig.Config.ads_android_interstitial;
        // Any earlier interstitial is destroyed first, because the close, failure and leave
        // handlers all reload through here.
        if (interstitial != null)
        {
            interstitial.Destroy();
        }

        interstitial = new InterstitialAd(ADMOB_INTERSTITIAL_ID);
        interstitial.OnAdLoaded += this.HandleInterstitialLoaded;
        interstitial.OnAdFailedToLoad += this.HandleInterstitialFailedToLoad;
        interstitial.OnAdOpening += this.HandleInterstitialOpened;
        interstitial.OnAdClosed += this.HandleInterstitialClosed;
        interstitial.OnAdLeavingApplication += this.HandleInterstitialLeftApplication;
        interstitial.LoadAd(CreateAdRequest());
    }

    float lastRequestVideo = float.NegativeInfinity;
    public void RequestRewardBasedVideo()
    {
        // Handlers on the shared singleton are subscribed only on the first call, so repeated
        // calls add no duplicate handlers.
        if(rewardBasedVideo==null)
        {
            rewardBasedVideo = RewardBasedVideoAd.Instance;
            rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened;
            rewardBasedVideo.OnAdStarted += this.HandleRewardBasedVideoStarted;
            rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
            rewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoLeftApplication;
        }

        // Throttles reloads to one per 30 s of real time, since failure, close and leave handlers
        // all call back here. timeNow is only updated in Update, so it is 0 during Start; the
        // first request goes through since none was made before.
        if (timeNow - lastRequestVideo > 30)
        {
            lastRequestVideo = timeNow;
            string ADMOB_VIDEO_ID = RemoteDatabaseConfig.Config.ads_android_video;
            rewardBasedVideo.LoadAd(CreateAdRequest(), ADMOB_VIDEO_ID);
        }
    }
    public void ShowInterstitial()
    {
        if (CheckNoAds())
            return;
        // Without a loaded ad nothing happens and no reload is requested here; the handlers keep
        // the ad loaded.
        if (interstitial != null && interstitial.IsLoaded())
        {
            FillWater.instance.lastAction = ReasonQuit.AfterInterstitialAds;
            interstitial.Show();
        }
    }
    /// <summary>
    /// A false answer also starts a throttled load, so polling this each frame sends at most one
    /// request per 30 s.
    /// </summary>
    public bool GetVideoReady()
    {
        if(rewardBasedVideo == null || !rewardBasedVideo.IsLoaded())
        {
            RequestRewardBasedVideo();
            return false;
        }
        return true;
    }
    /// <summary>
    /// When no video is loaded, the callback is dropped and only a load is requested; the caller
    /// gets no signal.
    /// </summary>
    public void ShowRewardBasedVideo(System.EventHandler<Reward> callback = null)
    {
        if (rewardBasedVideo != null && rewardBasedVideo.IsLoaded())
        {
            FillWater.instance.lastAction = ReasonQuit.AfterRewardAds;
            isFromVideoReward = true;
            // A null callback is allowed; Update then never runs anything. A reward pending from
            // an earlier video is dropped so it can't reach this callback.
            showRewardAdsResult = 0;
            rewardBasedVideoCallback = callback;
            rewardBasedVideo.Show();
        }
        else
        {
            RequestRewardBasedVideo();
        }
    }

    #region banner callback
    public void HandleAdLoaded(object sender, System.EventArgs args)
    {
    }

    /// <summary>
    /// Requests a new banner right away, which replaces the one that failed.
    /// </summary>
    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        RequestBanner();
    }

    public void HandleAdOpened(object sender, System.EventArgs args)
    {
    }

    public void HandleAdClosed(object sender, System.EventArgs args)
    {
    }
    /// <summary>
    /// Leaving the app through the banner also loads a new banner.
    /// </summary>
    public void HandleAdLeftApplication(object sender, System.EventArgs args)
    {
        RequestBanner();
    }

    #endregion
    #region Interstitial callback handlers

    public void HandleInterstitialLoaded(object sender, System.EventArgs args)
    {
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        RequestInterstitial();
    }

    public void HandleInterstitialOpened(object sender, System.EventArgs args)
    {
    }

    /// <summary>
    /// Loads the next interstitial so that a later ShowInterstitial can succeed.
    /// </summary>
    public void HandleInterstitialClosed(object sender, System.EventArgs args)
    {
        RequestInterstitial();
    }

    public void HandleInterstitialLeftApplication(object sender, System.EventArgs args)
    {
        RequestInterstitial();
    }

    #endregion
    #region RewardBasedVideo callback handlers

    public void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
    {
    }

    /// <summary>
    /// This and the close and leave handlers all go through the 30 s throttle, so a call within 30
    /// s of the last request loads nothing.
    /// </summary>
    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        RequestRewardBasedVideo();
    }

    public void HandleRewardBasedVideoOpened(object sender, System.EventArgs args)
    {
    }

    public void HandleRewardBasedVideoStarted(object sender, System.EventArgs args)
    {
    }

    public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
    {
        RequestRewardBasedVideo();
    }
    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // The reward only sets the flag and Update runs the callback; this reload is throttled
        // like the others.
        RequestRewardBasedVideo();// reload
        showRewardAdsResult = 1;
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args)
    {
        RequestRewardBasedVideo();
    }
    #endregion
}

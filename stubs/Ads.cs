// Stand-in for the ad SDKs (GoogleMobileAds, AppLovin): ads load at once and show by printing what
// was shown; a rewarded video raises opening, started, rewarded and closed. Nothing is ever paid.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public enum Gender { Unknown, Male, Female }
    public enum AdPosition { Top, Bottom }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddTestDevice(string id) => this;
            public Builder AddKeyword(string k) => this;
            public Builder SetGender(Gender g) => this;
            public Builder SetBirthday(DateTime d) => this;
            public Builder TagForChildDirectedTreatment(bool b) => this;
            public Builder AddExtra(string k, string v) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public static class MobileAds
    {
        public static void SetiOSAppPauseOnBackground(bool pause) { }
        public static void Initialize(string appId) { Console.WriteLine("[ads] initialised: " + appId); }
    }

    public abstract class AdBase
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;
        protected bool loaded;
        protected void RaiseLoaded() { loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); }
        protected void RaiseOpening() => OnAdOpening?.Invoke(this, EventArgs.Empty);
        protected void RaiseClosed() => OnAdClosed?.Invoke(this, EventArgs.Empty);
        public bool IsLoaded() => loaded;
    }

    public class BannerView : AdBase
    {
        readonly string unit;
        public BannerView(string unit, AdSize size, AdPosition position) { this.unit = unit; }
        /// <summary>
        /// Loading ignores the request and raises OnAdLoaded at once, so OnAdFailedToLoad is never
        /// raised in this stub. The real SDK loads over the network and reports success or failure
        /// later.
        /// </summary>
        public void LoadAd(AdRequest r) { RaiseLoaded(); Console.WriteLine("[ads] banner shown: " + unit); }
        public void Destroy() { Console.WriteLine("[ads] banner removed: " + unit); }
    }

    public class InterstitialAd : AdBase
    {
        readonly string unit;
        public InterstitialAd(string unit) { this.unit = unit; }
        public void LoadAd(AdRequest r) => RaiseLoaded();
        public void Show()
        {
            loaded = false;
            Console.WriteLine("[ads] interstitial shown: " + unit);
            RaiseOpening();
            RaiseClosed();
        }
        public void Destroy() { }
    }

    public class RewardBasedVideoAd : AdBase
    {
        public static RewardBasedVideoAd Instance { get; private set; } = new RewardBasedVideoAd();
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        string unit;
        public void LoadAd(AdRequest r, string unit) { this.unit = unit; RaiseLoaded(); }
        public void Show()
        {
            loaded = false;
            Console.WriteLine("[ads] rewarded video shown: " + unit);
            RaiseOpening();
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            // The reward is always type "hint" with amount 1. In the real SDK these come from the
            // ad unit's settings.
            OnAdRewarded?.Invoke(this, new Reward { Type = "hint", Amount = 1 });
            RaiseClosed();
        }
        /// <summary>A fresh ad with no listeners, for a new run in the same process.</summary>
        public static void ResetForRun() => Instance = new RewardBasedVideoAd();
    }
}

namespace GoogleMobileAds { }

public static class AppLovin
{
    public static void InitializeSdk() { Console.WriteLine("[ads] AppLovin initialised"); }
}

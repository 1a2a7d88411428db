// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): an ad loads on a later frame and
// shows at once when asked (opening, the reward of a rewarded ad, closed); setting ADS_FAIL=1 makes
// every load fail. Nothing reaches an ad network.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) => Console.WriteLine("[Ads] initialized for " + appId);
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";

        public class Builder
        {
            public Builder AddTestDevice(string deviceId) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class AdErrorEventArgs : EventArgs
    {
        public string Message;
    }

    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    public class Ad<TFailed> where TFailed : EventArgs
    {
        readonly string adUnitId, kind;
        readonly Func<string, TFailed> failure;
        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<TFailed> OnAdFailedToLoad;

        internal Ad(string adUnitId, string kind, Func<string, TFailed> failure)
        {
            this.adUnitId = adUnitId;
            this.kind = kind;
            this.failure = failure;
        }

        public void LoadAd(AdRequest request) => SdkCallbacks.Post(() =>
        {
            loaded = StandIns.Setting("ADS_FAIL", "") != "1";
            Console.WriteLine("[Ads] " + kind + " " + adUnitId + (loaded ? " loaded" : " failed to load"));
            if (loaded) OnAdLoaded?.Invoke(this, EventArgs.Empty);
            else OnAdFailedToLoad?.Invoke(this, failure("No fill"));
        });

        public bool IsLoaded() => loaded;

        /// <summary>
        /// Fires opening, the reward and closing in one go before returning, and returns silently
        /// when nothing is loaded; the SDK puts the ad on screen and fires closed only when the
        /// user dismisses it.
        /// </summary>
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Console.WriteLine("[Ads] showing " + kind + " " + adUnitId);
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            Shown();
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void Shown() { }
    }

    public class BannerView : Ad<AdFailedToLoadEventArgs>
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) : base(adUnitId, "banner", m => new AdFailedToLoadEventArgs { Message = m }) { }
    }

    public class InterstitialAd : Ad<AdFailedToLoadEventArgs>
    {
        public InterstitialAd(string adUnitId) : base(adUnitId, "interstitial", m => new AdFailedToLoadEventArgs { Message = m }) { }
        public void Destroy() { }
    }

    public class RewardedAd : Ad<AdErrorEventArgs>
    {
        public event EventHandler<Reward> OnUserEarnedReward;

        public RewardedAd(string adUnitId) : base(adUnitId, "rewarded", m => new AdErrorEventArgs { Message = m }) { }

        /// <summary>
        /// The reward is always type "reward", amount 1, not what the ad unit is set to give.
        /// </summary>
        protected override void Shown() => OnUserEarnedReward?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
    }
}

// Stands in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api): an ad service whose ads
// load at once and are watched to the end.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>The app id given to Initialize; null before.</summary>
        public static string AppId;
        public static bool PauseOnBackground;

        public static void Initialize(string appId) => AppId = appId;
        public static void SetiOSAppPauseOnBackground(bool pause) => PauseOnBackground = pause;
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    /// <summary>
    /// The rewarded video singleton. LoadAd makes an ad ready and raises OnAdLoaded; Show plays it
    /// to the end (OnAdOpening, OnAdStarted, OnAdRewarded, OnAdClosed), after which no ad is
    /// loaded until the next LoadAd.
    /// </summary>
    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd instance;

        public static RewardBasedVideoAd Instance => instance ??= new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        bool loaded;

        /// <summary>The ad unit of the last load; null before.</summary>
        public string AdUnitId { get; private set; }
        public int LoadCount { get; private set; }
        public int ShowCount { get; private set; }

        RewardBasedVideoAd() { }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            AdUnitId = adUnitId;
            LoadCount++;
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            ShowCount++;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new Reward { Type = "Reward", Amount = 1 });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}

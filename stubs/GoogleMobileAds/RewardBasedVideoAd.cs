// Stand-in for GoogleMobileAds.Api.RewardBasedVideoAd (Google Mobile Ads Unity plug-in, v3 API): a load succeeds at once; showing plays the video to its end, grants the reward and closes, and then needs a new load. Loads, shows and rewards are written to the console.
using System;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        bool m_Loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        RewardBasedVideoAd() { }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Console.WriteLine("[GoogleMobileAds] rewarded video requested");
            MobileAds.Raise(() =>
            {
                m_Loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return m_Loaded; }

        public void Show()
        {
            Console.WriteLine("[GoogleMobileAds] rewarded video shown");
            m_Loaded = false;
            MobileAds.Raise(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                OnAdStarted?.Invoke(this, EventArgs.Empty);
                Console.WriteLine("[GoogleMobileAds] rewarded video rewarded");
                OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}

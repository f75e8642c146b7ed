// Stand-in for GoogleMobileAds.Api.InterstitialAd (Google Mobile Ads Unity plug-in, v3 API): a load succeeds at once; showing opens and closes the ad, which then needs a new load. Loads and shows are written to the console.
using System;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        bool m_Loaded;
        bool m_Destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            Console.WriteLine("[GoogleMobileAds] interstitial requested");
            MobileAds.Raise(() =>
            {
                if (m_Destroyed) return;
                m_Loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return m_Loaded; }

        public void Show()
        {
            Console.WriteLine("[GoogleMobileAds] interstitial shown");
            m_Loaded = false;
            MobileAds.Raise(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Destroy()
        {
            m_Destroyed = true;
            m_Loaded = false;
        }
    }
}

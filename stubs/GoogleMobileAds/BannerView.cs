// Stand-in for GoogleMobileAds.Api.BannerView (Google Mobile Ads Unity plug-in, v3 API): a load succeeds at once and shows nothing; a destroyed banner raises no more events. Requests and destroys are written to the console.
using System;

namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        bool m_Destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }
        public BannerView(string adUnitId, AdSize adSize, int x, int y) { }

        public void LoadAd(AdRequest request)
        {
            Console.WriteLine("[GoogleMobileAds] banner requested");
            MobileAds.Raise(() => { if (!m_Destroyed) OnAdLoaded?.Invoke(this, EventArgs.Empty); });
        }

        public void Destroy() { m_Destroyed = true; Console.WriteLine("[GoogleMobileAds] banner destroyed"); }
    }
}

// Stand-in for GoogleMobileAds.Api.Reward and AdFailedToLoadEventArgs (Google Mobile Ads Unity plug-in, v3 API): the event data of the ads.
using System;

namespace GoogleMobileAds.Api
{
    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class AdFailedToLoadEventArgs : EventArgs { }
}

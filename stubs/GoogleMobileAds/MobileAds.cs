// Stand-in for GoogleMobileAds.Api.MobileAds (Google Mobile Ads Unity plug-in, v3 API): initialising is written to the console; ad events are raised on the main thread in the next frame.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { Console.WriteLine("[GoogleMobileAds] MobileAds.Initialize " + appId); }

        public static void SetiOSAppPauseOnBackground(bool pause) { }

        // The plug-in raises its events from another thread; here they come in the engine's next frame.
        internal static void Raise(Action raise) { Engine.Context.Post(_ => raise(), null); }
    }
}

namespace GameLogic
{
    /// <summary>
    /// AdMob ad kinds; the value indexes the cached ad requests in Sdk_Admob.
    /// </summary>
    public enum enAdType
    {
        eBanner = 0,
        eInterstitial = 1,
        eVideo = 2,
    }
}

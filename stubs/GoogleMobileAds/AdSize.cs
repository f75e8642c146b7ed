// Stand-in for GoogleMobileAds.Api.AdSize and AdPosition (Google Mobile Ads Unity plug-in, v3 API).
namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Bottom = 1 }
}

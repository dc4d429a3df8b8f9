// Stand-ins for the game's ad controllers over the ad services (Unity Ads, Appodeal; not rebuilt):
// no ads are served; what src/ sets on them stays readable.
using UnityEngine;

namespace UnityEngine.Advertisements
{
    public class UnityAds : MonoBehaviour
    {
        public static UnityAds instance;

        public bool isAutoAdsRemoved;

        void Awake()
        {
            instance = this;
        }
    }
}

public class AppodealAdsController : MonoBehaviour
{
    public static AppodealAdsController instance;

    public bool isBannerBottomHidden;

    void Awake()
    {
        instance = this;
    }

    public void HideBannerBottom()
    {
        isBannerBottomHidden = true;
    }
}

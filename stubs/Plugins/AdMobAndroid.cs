// Plain stand-in for the Prime31 AdMob Android plug-in: one banner that keeps its shown/hidden state,
// and one interstitial that a request makes ready (raising interstitialReceivedAdEvent, or the failed
// event when offline) and that showing uses up. Android only; each ad seen is printed.
using System;

namespace Prime31
{
    public enum AdMobAndroidAd { phone_320x50, tablet_728x90 }

    public enum AdMobAdPlacement { TopLeft, TopCenter, TopRight, Centered, BottomLeft, BottomCenter, BottomRight }

    public static class AdMobAndroidManager
    {
        public static event Action interstitialReceivedAdEvent = null;
        public static event Action<string> interstitialFailedToReceiveAdEvent = null;

        internal static void RaiseReceived() => interstitialReceivedAdEvent?.Invoke();
        internal static void RaiseFailed(string error) => interstitialFailedToReceiveAdEvent?.Invoke(error);
    }

    public static class AdMobAndroid
    {
        static string banner = null;          // where the banner is, while it exists
        static bool bannerHidden = false;
        static bool interstitialReady = false;

        public static void createBanner(string adUnitId, AdMobAndroidAd type, AdMobAdPlacement placement)
        {
            if (!AndroidPlugins.OnDevice) return;
            banner = Place(placement);
            bannerHidden = false;
            AndroidPlugins.Show("ad", "banner shown (" + banner + ")");
        }

        public static void hideBanner(bool shouldHide)
        {
            if (!AndroidPlugins.OnDevice || banner == null || bannerHidden == shouldHide) return;
            bannerHidden = shouldHide;
            AndroidPlugins.Show("ad", shouldHide ? "banner hidden" : "banner shown (" + banner + ")");
        }

        public static void destroyBanner()
        {
            if (!AndroidPlugins.OnDevice || banner == null) return;
            banner = null;
            bannerHidden = false;
            AndroidPlugins.Show("ad", "banner removed");
        }

        /// <summary>
        /// The ad unit id is ignored and no ad is fetched. The received or failed event is raised
        /// before this call returns, unlike the real plug-in, which reports the network request
        /// later. A handler that displays the interstitial at once therefore runs inside this
        /// request.
        /// </summary>
        public static void requestInterstital(string adUnitId)
        {
            if (!AndroidPlugins.OnDevice) return;
            if (!AndroidPlugins.Online) { AdMobAndroidManager.RaiseFailed("no network connection"); return; }
            interstitialReady = true;
            AdMobAndroidManager.RaiseReceived();
        }

        public static bool isInterstitalReady() => AndroidPlugins.OnDevice && interstitialReady;

        public static void displayInterstital()
        {
            if (!isInterstitalReady()) return;
            interstitialReady = false;
            AndroidPlugins.Show("ad", "interstitial shown (AdMob)");
        }

        static string Place(AdMobAdPlacement p)
        {
            switch (p)
            {
                case AdMobAdPlacement.TopLeft: return "top left";
                case AdMobAdPlacement.TopCenter: return "top centre";
                case AdMobAdPlacement.TopRight: return "top right";
                case AdMobAdPlacement.Centered: return "centre";
                case AdMobAdPlacement.BottomLeft: return "bottom left";
                case AdMobAdPlacement.BottomRight: return "bottom right";
                default: return "bottom centre";
            }
        }
    }
}

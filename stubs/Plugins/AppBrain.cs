// Plain stand-in for the AppBrain SDK plug-in: Init() starts it; GetAds().ShowInterstitial shows an
// interstitial ad (printed), on Android only.
namespace AppBrainSdk
{
    public static class AppBrain
    {
        static bool started = false;
        static AppBrainAds ads;

        public static void Init()
        {
            if (AndroidPlugins.OnDevice) started = true;
        }

        public static AppBrainAds GetAds() => ads ??= new AppBrainAds();

        internal static bool Started => started && AndroidPlugins.OnDevice;
    }

    public class AppBrainAds
    {
        /// Shows an interstitial when the SDK is started and online; answers whether one was shown.
        public bool ShowInterstitial(bool force)
        {
            if (!AppBrain.Started || !AndroidPlugins.Online) return false;
            AndroidPlugins.Show("ad", "AppBrain interstitial shown");
            return true;
        }
    }
}

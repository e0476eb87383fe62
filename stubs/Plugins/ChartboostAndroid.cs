// Plain stand-in for the Prime31 Chartboost Android plug-in: caching an interstitial, a more-apps page
// or a rewarded video marks it ready for its location (raising the cached event, or the failed event
// when not started or offline); showing prints it and uses it up; a rewarded video raises its complete
// event, then its finish event. Android only.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public static class ChartboostAndroidManager
    {
        public static event Action<string> didCacheInterstitialEvent = null;
        public static event Action<string, string> didFailToCacheInterstitialEvent = null;
        public static event Action<string> didCacheMoreAppsEvent = null;
        public static event Action<string, string> didFailToCacheMoreAppsEvent = null;
        public static event Action<int> didCompleteRewardedVideoEvent = null;
        public static event Action<string, string> didFinishRewardedVideoEvent = null;
        public static event Action<string, string> didFailToLoadRewardedVideoEvent = null;

        internal static void CachedInterstitial(string l) => didCacheInterstitialEvent?.Invoke(l);
        internal static void FailedInterstitial(string l, string e) => didFailToCacheInterstitialEvent?.Invoke(l, e);
        internal static void CachedMoreApps(string l) => didCacheMoreAppsEvent?.Invoke(l);
        internal static void FailedMoreApps(string l, string e) => didFailToCacheMoreAppsEvent?.Invoke(l, e);
        internal static void CompletedVideo(int reward) => didCompleteRewardedVideoEvent?.Invoke(reward);
        internal static void FinishedVideo(string l, string reason) => didFinishRewardedVideoEvent?.Invoke(l, reason);
        internal static void FailedVideo(string l, string e) => didFailToLoadRewardedVideoEvent?.Invoke(l, e);
    }

    public static class ChartboostAndroid
    {
        /// Reward a watched video grants.
        const int RewardAmount = 1;

        static string appId = null;
        static bool impressionsUseActivities = false;
        // Ads ready to show, as "kind:location"; made on first use so a static reset to null is a fresh start.
        static HashSet<string> cachedAds;
        // A cache call made from inside a cache event handler only marks the ad ready, so a handler
        // that caches again cannot recurse forever.
        static bool reporting = false;

        public static void init(string appId, string appSignature, bool shouldRequestInterstitialsInFirstSession)
        {
            if (AndroidPlugins.OnDevice) ChartboostAndroid.appId = appId;
        }

        public static void setImpressionsUseActivities(bool useActivities)
        {
            if (AndroidPlugins.OnDevice) impressionsUseActivities = useActivities;
        }

        public static void cacheInterstitial(string location)
            => Cache("interstitial:" + location, location, ChartboostAndroidManager.CachedInterstitial, ChartboostAndroidManager.FailedInterstitial);

        public static void cacheMoreApps(string location)
            => Cache("more apps:" + location, location, ChartboostAndroidManager.CachedMoreApps, ChartboostAndroidManager.FailedMoreApps);

        public static void cacheRewardedVideo(string location)
            => Cache("video:" + location, location, null, ChartboostAndroidManager.FailedVideo);

        public static bool hasCachedInterstitial(string location) => Has("interstitial:" + location);
        public static bool hasCachedMoreApps(string location) => Has("more apps:" + location);
        public static bool hasCachedRewardedVideo(string location) => Has("video:" + location);

        public static void showInterstitial(string location)
        {
            if (AndroidPlugins.OnDevice && Use("interstitial:" + location))
                AndroidPlugins.Show("ad", "interstitial shown (Chartboost, " + location + ")");
        }

        public static void showMoreApps(string location)
        {
            if (AndroidPlugins.OnDevice && Use("more apps:" + location))
                AndroidPlugins.Show("ad", "more apps page shown (" + location + ")");
        }

        public static void showRewardedVideo(string location)
        {
            if (!AndroidPlugins.OnDevice) return;
            if (!Use("video:" + location))
            {
                ChartboostAndroidManager.FailedVideo(location, "no rewarded video cached");
                return;
            }
            AndroidPlugins.Show("ad", "rewarded video played (" + location + "), reward " + RewardAmount);
            ChartboostAndroidManager.CompletedVideo(RewardAmount);
            ChartboostAndroidManager.FinishedVideo(location, "closed");
        }

        static HashSet<string> Ready => cachedAds ??= new HashSet<string>();
        static bool Has(string key) => AndroidPlugins.OnDevice && Ready.Contains(key);
        static bool Use(string key) => Ready.Remove(key);

        static void Cache(string key, string location, Action<string> cached, Action<string, string> failed)
        {
            if (!AndroidPlugins.OnDevice) return;
            string error = appId == null ? "Chartboost not started" : !AndroidPlugins.Online ? "no network connection" : null;
            if (error == null) Ready.Add(key);
            if (reporting) return;
            reporting = true;
            try
            {
                if (error != null) failed?.Invoke(location, error);
                else cached?.Invoke(location);
            }
            finally { reporting = false; }
        }
    }
}

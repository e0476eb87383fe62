// Plain stand-in for the Prime31 Play Game Services plug-in: signing in signs in the one local player
// and raises authenticationSucceededEvent with its id; the best score per leaderboard and the unlocked
// achievements are kept and printed by showLeaderboards/showAchievements; the share dialog prints its
// text and completes. Android only.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public enum GPGToastPlacement { Top, Bottom, Center }

    public static class GPGManager
    {
        public static event Action<string> authenticationSucceededEvent = null;
        public static event Action<string> authenticationFailedEvent = null;
        public static event Action userSignedOutEvent = null;
        public static event Action<string, Dictionary<string, object>> submitScoreSucceededEvent = null;
        public static event Action<string, string> submitScoreFailedEvent = null;
        /// Raised when the share dialog closes, with null when it shared.
        public static event Action<string> finishedSharingEvent = null;

        internal static void SignedIn(string id) => authenticationSucceededEvent?.Invoke(id);
        internal static void ScoreSubmitted(string board, Dictionary<string, object> d) => submitScoreSucceededEvent?.Invoke(board, d);
        internal static void ScoreFailed(string board, string error) => submitScoreFailedEvent?.Invoke(board, error);
        internal static void Shared(string errorOrNull) => finishedSharingEvent?.Invoke(errorOrNull);
    }

    public static class PlayGameServices
    {
        /// The identity of the device's one local player.
        const string LocalPlayerId = "local-player";

        static string clientId = null;
        static GPGToastPlacement toastPlacement = GPGToastPlacement.Top;
        static string player = null;
        // Made on first use, so a static reset to null is a fresh start.
        static SortedDictionary<string, long> bestScores;
        static List<string> achievements;
        static SortedDictionary<string, long> Best => bestScores ??= new SortedDictionary<string, long>();
        static List<string> Unlocked => achievements ??= new List<string>();

        public static void init(string clientId, bool requestAppStateScope, bool fetchMetadataAfterAuthentication, bool pauseUnityWhileShowingFullScreenViews)
        {
            if (AndroidPlugins.OnDevice) PlayGameServices.clientId = clientId;
        }

        public static void setToastSettings(GPGToastPlacement placement)
        {
            if (AndroidPlugins.OnDevice) toastPlacement = placement;
        }

        public static bool isSignedIn() => AndroidPlugins.OnDevice && player != null;

        public static void authenticate() => SignIn();

        public static void attemptSilentAuthentication() => SignIn();

        /// <summary>
        /// On a device, sign-in here always succeeds with the fixed local id and raises
        /// authenticationSucceededEvent before returning, even on a repeated call. The real service
        /// signs in through Google asynchronously and can fail, and its silent sign-in fails for a
        /// player who never signed in; here it does not.
        /// </summary>
        static void SignIn()
        {
            if (!AndroidPlugins.OnDevice) return;
            if (player == null) AndroidPlugins.Show("play games", "signed in as " + LocalPlayerId);
            player = LocalPlayerId;
            GPGManager.SignedIn(player);
        }

        public static void submitScore(string leaderboardId, long score, string scoreTag)
        {
            if (!AndroidPlugins.OnDevice) return;
            if (player == null) { GPGManager.ScoreFailed(leaderboardId, "not signed in"); return; }
            bool newBest = !Best.TryGetValue(leaderboardId, out long best) || score > best;
            if (newBest) Best[leaderboardId] = best = score;
            GPGManager.ScoreSubmitted(leaderboardId, new Dictionary<string, object> {
                { "leaderboardId", leaderboardId }, { "score", score }, { "best", best }, { "newBest", newBest } });
        }

        public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
        {
            if (!AndroidPlugins.OnDevice || player == null || Unlocked.Contains(achievementId)) return;
            Unlocked.Add(achievementId);
            AndroidPlugins.Show("play games", "achievement unlocked: " + achievementId);
        }

        public static void showLeaderboards()
        {
            if (!isSignedIn()) return;
            var shown = new List<string>();
            foreach (var entry in Best) shown.Add(entry.Key + ": " + entry.Value);
            AndroidPlugins.Show("play games", "leaderboards: " + (shown.Count == 0 ? "no scores yet" : string.Join(", ", shown)));
        }

        public static void showAchievements()
        {
            if (!isSignedIn()) return;
            AndroidPlugins.Show("play games", "achievements: " + (Unlocked.Count == 0 ? "none unlocked" : string.Join(", ", Unlocked)));
        }

        /// <summary>
        /// No dialog opens or waits for the player, as the real one does; the text is printed and
        /// finishedSharingEvent reports success (null) before this returns.
        /// </summary>
        public static void showShareDialog(string prefillText, string urlToShare)
        {
            if (!AndroidPlugins.OnDevice) return;
            AndroidPlugins.Show("share", prefillText + " " + urlToShare);
            GPGManager.Shared(null);
        }
    }
}

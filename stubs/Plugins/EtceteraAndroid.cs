// Plain stand-in for the Prime31 Etcetera Android plug-in: native alerts are printed and answered with
// their first (positive) button through alertButtonClickedEvent; review requests are printed, once
// until resetAskForReview. Android only.
using System;

namespace Prime31
{
    public static class EtceteraAndroidManager
    {
        /// Raised with the label of the button that closed an alert.
        public static event Action<string> alertButtonClickedEvent = null;

        internal static void RaiseAlertButtonClicked(string button) => alertButtonClickedEvent?.Invoke(button);
    }

    public static class EtceteraAndroid
    {
        static bool reviewAsked = false;

        public static void showAlert(string title, string message, string positiveButton)
            => showAlert(title, message, positiveButton, null);

        public static void showAlert(string title, string message, string positiveButton, string negativeButton)
        {
            if (!AndroidPlugins.OnDevice) return;
            string buttons = " [" + positiveButton + "]" + (string.IsNullOrEmpty(negativeButton) ? "" : " [" + negativeButton + "]");
            AndroidPlugins.Show("alert", title + " - " + message + buttons);
            EtceteraAndroidManager.RaiseAlertButtonClicked(positiveButton);
        }

        /// Asks the player to rate the game; asked once until resetAskForReview.
        public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts,
                                        string title, string message, bool isTest)
        {
            if (!AndroidPlugins.OnDevice || reviewAsked) return;
            reviewAsked = true;
            AndroidPlugins.Show("review", title + " - " + message);
        }

        public static void resetAskForReview()
        {
            if (!AndroidPlugins.OnDevice) return;
            reviewAsked = false;
            AndroidPlugins.Show("review", "review request reset");
        }
    }
}

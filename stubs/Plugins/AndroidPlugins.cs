// Shared helper for the plain plug-in stand-ins in this folder (no outside plug-in behind it): the
// Android plug-ins act only on an Android device, and each prints what a player would see.
using UnityEngine;

internal static class AndroidPlugins
{
    /// True when the host runs the game as on an Android device.
    internal static bool OnDevice => Application.platform == RuntimePlatform.Android;

    /// True when an ad or a store page could be fetched.
    internal static bool Online => Application.internetReachability != NetworkReachability.NotReachable;

    internal static void Show(string prefix, string line) => Debug.Log("[" + prefix + "] " + line);
}

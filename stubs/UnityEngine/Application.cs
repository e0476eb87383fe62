// Part of a plain stand-in for the Unity engine: Application, Screen, SystemInfo and their enums, answered
// from what the host set on EngineHost.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer,
        Android, LinuxPlayer, WebGLPlayer
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static RuntimePlatform platform => EngineHost.Platform;
        public static bool isEditor => EngineHost.IsEditor;
        public static bool isWebPlayer => false;
        public static NetworkReachability internetReachability => EngineHost.Reachability;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>Asks the host to end (EngineHost.QuitRequested).</summary>
        public static void Quit() => EngineHost.QuitRequested = true;
    }

    public static class Screen
    {
        public static int width => EngineHost.ScreenWidth;
        public static int height => EngineHost.ScreenHeight;
        public static float dpi { get; set; }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        public static int processorCount => Environment.ProcessorCount;
    }
}

// Stand-ins for the SDKs the game calls (I2 Localization, TapDB, Tianti analytics, GJC native share, Nice Vibrations, Unity Ads), not the vendors' code: they keep state and print.
using System;
using System.Collections.Generic;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        /// <summary>The language the texts are shown in.</summary>
        public static string CurrentLanguage { get; set; } = "English";
    }
}

/// <summary>TapDB analytics: prints the start.</summary>
public static class TapDB
{
    public static void onStart(string appId, string channel, string version, bool isDebug)
    {
        Console.WriteLine($"[tapdb] onStart {appId} {channel} {version}");
    }
}

namespace Tianti
{
    /// <summary>Analytics: prints each event and keeps its name in Events.</summary>
    public static class AppLogger
    {
        public static readonly List<string> Events = new List<string>();

        public static void init(string appKey, string channel)
        {
            Console.WriteLine($"[analytics] init {appKey} {channel}");
        }

        public static void onEvent(string eventName, string label)
        {
            Console.WriteLine($"[analytics] {eventName} {label}");
            lock (Events) Events.Add(eventName);
        }
    }
}

/// <summary>Native share / store review: there is no store here, it prints.</summary>
public class GJCNativeShare
{
    static readonly GJCNativeShare instance = new GJCNativeShare();
    public static GJCNativeShare Instance { get { return instance; } }

    public void ShowAppStoreReview()
    {
        Console.WriteLine("store review asked");
    }
}

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { LightImpact, MediumImpact }

    /// <summary>The vibration motor: prints each buzz.</summary>
    public static class MMVibrationManager
    {
        public static void iOSInitializeHaptics()
        {
            Console.WriteLine("[vibrate] haptics ready");
        }

        public static void Haptic(HapticTypes type)
        {
            Console.WriteLine($"[vibrate] {type}");
        }
    }
}

namespace UnityEngine.Advertisements
{
    /// <summary>Unity Ads: only remembers that it was initialised; it shows and grants nothing.</summary>
    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
            Console.WriteLine($"[unityads] Initialize {gameId} test={testMode}");
        }
    }
}

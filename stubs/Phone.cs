// Stand-ins for the phone's feedback plug-ins (Vibration, TapticPlugin) and for the analytics SDK
// (GameAnalytics): each prints what the phone or the service would do.
using System;

public static class Vibration
{
    public static void Vibrate(long milliseconds) { Console.WriteLine("[phone] vibrate " + milliseconds + " ms"); }
}

namespace TapticPlugin
{
    public enum ImpactFeedback { Light, Medium, Heavy }

    public static class TapticManager
    {
        public static void Impact(ImpactFeedback feedback) { Console.WriteLine("[phone] impact " + feedback); }
    }
}

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void Initialize() { Console.WriteLine("[game analytics] initialised"); }
        public static void NewDesignEvent(string eventName, float value) { Console.WriteLine("[game analytics] " + eventName + " = " + value); }
    }
}

// Stand-in for the GameAnalytics SDK: Initialize reports that analytics started. No event is sent anywhere.
using System;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void Initialize() => Console.WriteLine("GameAnalytics: analytics started");
    }
}

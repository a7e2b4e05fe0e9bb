// Stand-in for the Heyzap ads SDK: no ad network is reached. Interstitials are ready once the SDK has
// started; a rewarded ad is ready only after Fetch and is used up by Show; a banner is placed. What
// plays is printed, and the display listeners are told as the SDK tells them.
using System;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;
        internal static bool started;

        public static void Start(string publisherId, int options)
        {
            started = true;
            HZIncentivizedAd.ready = false;
            Console.WriteLine($"Heyzap: ad SDK started ({publisherId})");
        }

        public static void SetGdprConsent(bool isGdprConsentGiven) => Console.WriteLine("Heyzap: GDPR consent " + (isGdprConsentGiven ? "given" : "refused"));
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        static AdDisplayListener listener;

        public static void SetDisplayListener(AdDisplayListener displayListener) => listener = displayListener;

        public static bool IsAvailable() => HeyzapAds.started;

        public static void Show()
        {
            if (!IsAvailable())
                return;
            Console.WriteLine("Heyzap: interstitial ad played");
            listener?.Invoke("show", null);
        }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        static AdDisplayListener listener;
        internal static bool ready;

        public static void SetDisplayListener(AdDisplayListener displayListener) => listener = displayListener;

        public static bool IsAvailable() => ready;

        public static void Fetch()
        {
            if (!HeyzapAds.started)
                return;
            ready = true;
            listener?.Invoke("available", null);
        }

        public static void Show()
        {
            if (!ready)
                return;
            ready = false;
            Console.WriteLine("Heyzap: rewarded ad played");
            listener?.Invoke("incentivized_result_complete", null);
        }
    }

    public class HZBannerShowOptions
    {
        public const string POSITION_BOTTOM = "bottom";
        public string Position;
    }

    public static class HZBannerAd
    {
        public static void ShowWithOptions(HZBannerShowOptions showOptions) => Console.WriteLine($"Heyzap: banner shown at the {showOptions.Position}");
    }
}

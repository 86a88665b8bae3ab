// Stand-in for the ad services (UnityEngine.Advertisements and AppLovin), not rebuilt: Unity Ads
// always has a video ready and reports it watched to the end at once; AppLovin never has one.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) => true;
        public static void Show(string placementId, ShowOptions options) => options.resultCallback(ShowResult.Finished);
    }
}

public static class AppLovin
{
    public static bool IsIncentInterstitialReady() => false;

    public static void ShowRewardedInterstitial()
    {
    }
}

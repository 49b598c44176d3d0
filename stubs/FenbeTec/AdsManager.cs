// Stands in for the FenbeTec ads manager over the ad networks (rewarded video, interstitial and video ads).
using System;

namespace FenbeTec
{
    public class AdsManager : Singleton<AdsManager>
    {
        public bool videoAvailable = true;
        public event Action OnAdShowComplete;
        // Stand-in hook: the kind of the last ad shown.
        public string lastShown;

        public bool IsRewardedVideoAdAvailable() { return videoAvailable; }
        public void ShowRewardedVideoAd() { Complete("rewarded video"); }
        public void ShowInterstitialAd() { Complete("interstitial"); }
        public void ShowVideoAd() { Complete("video"); }

        // Every ad is over at once.
        private void Complete(string kind)
        {
            lastShown = kind;
            if (OnAdShowComplete != null) OnAdShowComplete();
        }
    }
}

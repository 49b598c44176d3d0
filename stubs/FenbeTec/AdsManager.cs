// Stands in for the FenbeTec ads manager over the ad networks (rewarded video, interstitial and video ads).
using System;

namespace FenbeTec
{
    public class AdsManager : Singleton<AdsManager>
    {
        public bool videoAvailable = true;
        public event Action OnAdShowComplete;

        public bool IsRewardedVideoAdAvailable() { return videoAvailable; }
        public void ShowRewardedVideoAd() { Complete(); }
        public void ShowInterstitialAd() { Complete(); }
        public void ShowVideoAd() { Complete(); }

        // Every ad is over at once.
        private void Complete()
        {
            if (OnAdShowComplete != null) OnAdShowComplete();
        }
    }
}

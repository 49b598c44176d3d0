using FenbeTec;

public static class GameAdsManager
{
	public enum AdsModes { Simple, DoubleScore, RewardLifes }

	private static AdsModes mode;
	private static AdsManager subscribed;

	// ButtonShop sets the mode and shows the ad itself, so setting the mode makes sure the
	// current AdsManager (a new one when the old was destroyed) reports to OnAdShowComplete.
	public static AdsModes adsMode
	{
		get { return mode; }
		set
		{
			mode = value;
			AdsManager ads = Singleton<AdsManager>.Instance;
			if (subscribed != ads)
			{
				ads.OnAdShowComplete += OnAdShowComplete;
				subscribed = ads;
			}
		}
	}

	public static void TryToShowInterstitial(AdsModes adsMode)
	{
		GameAdsManager.adsMode = adsMode;
		Singleton<AdsManager>.Instance.ShowInterstitialAd();
	}

	public static void TryToShowVideo(AdsModes adsMode)
	{
		GameAdsManager.adsMode = adsMode;
		Singleton<AdsManager>.Instance.ShowVideoAd();
	}

	public static void TryToShowRewardedVideo(AdsModes adsMode)
	{
		GameAdsManager.adsMode = adsMode;
		Singleton<AdsManager>.Instance.ShowRewardedVideoAd();
	}

	// A rewarded video in RewardLifes mode gives the two lives of the shop's GET_LIFES_2 button, once.
	private static void OnAdShowComplete()
	{
		if (mode != AdsModes.RewardLifes)
			return;
		mode = AdsModes.Simple;
		UserManager.AddLife(2);
		UserManager.SaveUserLocalData();
		if (MenuUIController._main != null)
		{
			MenuUIController._main.UpdateEnergyBar();
			MenuUIController._main.UpdateUserInfo();
		}
	}
}

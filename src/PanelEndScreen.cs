/*
 * Sets up the end-of-game panel from the mode and result and shows an ad. It pays a currency bonus
 * once a rewarded video claimed here completes.
 */
using FenbeTec;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PanelEndScreen : MonoBehaviour
{
	public GameObject buttonRestart;
	public GameObject buttonNextStoryLevel;
	public GameObject buttonDoubleCurrency;
	public bool rewardVideoClaimed;

	private void Start()
	{
		GameManager.RestartConsecutiveMistakes();
		this.buttonNextStoryLevel.SetActive(false);
		// Restart needs at least one life; online and faked-online modes hide it regardless.
		if (UserManager.user.lifes > 0)
		{
			this.buttonRestart.SetActive(true);
		}
		else
		{
			this.buttonRestart.SetActive(false);
		}
		if (GameManager.storyModeEnabled)
		{
			// Next level appears only for a story win while progress is below 30.
			if (GameManager.imGameWinner && UserManager.user.storyModeProgress < 30)
			{
				this.buttonNextStoryLevel.SetActive(true);
			}
		}
		else if (GameManager.gameMode == GameManager.GameModes.Online || GameManager.isFakedOnlineMode)
		{
			this.buttonRestart.SetActive(false);
			this.buttonNextStoryLevel.SetActive(false);
		}
		else
		{
			this.buttonNextStoryLevel.SetActive(false);
		}
		this.rewardVideoClaimed = false;
		if (GameManager.storyModeEnabled)
		{
			this.buttonDoubleCurrency.SetActive(true);
			GameAdsManager.TryToShowInterstitial(GameAdsManager.AdsModes.Simple);
		}
		else
		{
			this.buttonDoubleCurrency.SetActive(false);
			GameAdsManager.TryToShowVideo(GameAdsManager.AdsModes.Simple);
		}
	}

	private void OnEnable()
	{
		// Every completed ad calls RequestDoubleCurrency, which acts only when
		// WatchVideoAndDoubleCurrency has set rewardVideoClaimed.
		Singleton<AdsManager>.Instance.OnAdShowComplete += RequestDoubleCurrency;
	}

	private void OnDisable()
	{
		// Unsubscribing is skipped when no AdsManager instance exists.
		if (Singleton<AdsManager>.Instance != null)
		{
			Singleton<AdsManager>.Instance.OnAdShowComplete -= RequestDoubleCurrency;
		}
	}

	public void WatchVideoAndDoubleCurrency()
	{
		this.rewardVideoClaimed = true;
		GameAdsManager.TryToShowRewardedVideo(GameAdsManager.AdsModes.DoubleScore);
	}

	public void RequestDoubleCurrency()
	{
		if (this.rewardVideoClaimed)
		{
			// Clearing the flag first keeps a later ad completion from paying again.
			this.rewardVideoClaimed = false;
			MenuManager.avoidShowAds = true;
			this.buttonDoubleCurrency.SetActive(false);
			// The bonus is three times the earnings, making the total four times: 100 earned adds
			// 300, for 400.
			int bonusCurrency = GameManager.currencyEarned * 3;
			UserManager.AddCurrency(bonusCurrency);
			GameManager.currencyEarned += bonusCurrency;
			GameManager.instanceRef.gameView.Open_EndScreen();
			AnalyticsManager.ReportEvent("ButtonScoreX4");
			UserManager.SaveUserLocalData();
		}
	}

	public void NextLevelOnStoryMode()
	{
		StorymodeManager.forceToLoadStoryMode = true;
		Singleton<GameManager>.Instance.GoToLobby();
	}

	public void RestartLevel()
	{
		SceneManager.LoadScene("Game");
	}

	public void QuitToMenu()
	{
		Singleton<GameManager>.Instance.GoToLobby();
	}
}

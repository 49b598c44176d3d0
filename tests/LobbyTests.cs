/*
 * Checks the Lobby's MenuManager and its panels, shop, timers and character picker against a user
 * loaded by World.Lobby, which can change the user and statics before start. At turns a minute
 * offset into the DateTime string form used for the user's timestamps. Sec advances the engine by
 * one second, so countdown text is read two seconds after start in the lives test. SongOnDisk
 * writes an empty song_1/songs file so that StartGame can reach the Game scene.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LobbyTests
{
	static MenuUIController Ui => MenuUIController._main;
	static UserManager.User U => UserManager.user;
	/// <summary>
	/// For example, At(-1) is the local time one minute ago, which marks a timer as already due.
	/// </summary>
	static string At(double min) => DateTime.Now.AddMinutes(min).ToString();
	static bool InGame => SceneManager.GetActiveScene().name == "Game";
	static void Sec() => EngineLoop.Step(1f);

	/// <summary>
	/// This writes only song_1. The tutorial test sets song 2 and still expects song 1 to be
	/// chosen.
	/// </summary>
	static void SongOnDisk() => File.WriteAllText(Directory.CreateDirectory(LocalStorage.GetLocalPath() + "song_1").FullName + "/songs", "");

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void LobbyStartInitializesTheControllersForALoadedUser(bool avoidAds)
	{
		int ads = 0;
		var m = World.Lobby(u =>
		{
			u.lifes = 3; u.currency = 1234;
			GameManager.gameDifficulty = GameManager.GameDifficulies.Hard;
			MenuManager.gameMode = GameManager.GameModes.Online;
			GameManager.isFakedOnlineMode = MenuManager.avoidShowAds = avoidAds;
			PlayerPrefs.SetInt("LAST_CHARACTER", 3);
			FenbeTec.AdsManager.Instance.OnAdShowComplete += () => ads++;
		});
		Assert.Equal(U.name + " 1,234 3/5", Ui.textUserName.text + " " + Ui.textCurrency.text + " " + Ui.textLifes.text);
		Assert.Equal("Easy Single False False", $"{GameManager.gameDifficulty} {MenuManager.gameMode} {GameManager.isFakedOnlineMode} {MenuManager.avoidShowAds}");
		Assert.Equal("Iron Drum", Ui.characterDetails_Name.text);
		Assert.True(m.bBuy.activeSelf && !m.characterPreviewParentPoint.activeSelf && !m.buttonRateMe.activeSelf);
		Assert.Equal(avoidAds ? 0 : 1, ads);
		Assert.True(m.loginButton.interactable && GameManager.Instance.showedNoAuthorized);
	}

	[Fact]
	public void LobbyStartWithNoUserLoadsLogin()
	{
		World.Reset();
		World.Make<MenuManager>();
		EngineLoop.Step();
		Assert.Equal("Login", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void LobbyStartLaunchesTheTutorialForANewPlayer()
	{
		World.Lobby(u => { u.tutorialWasPlayed = u.lifes = 0; Menu_MusicSelection.currentSong = 2; SongOnDisk(); });
		Assert.True(InGame && TutorialManager.tutorialIsActive && !GameManager.Instance.showedNoAuthorized);
		Assert.Equal("1 0", Menu_MusicSelection.currentSong + " " + U.tutorialWasPlayed);
	}

	[Fact]
	public void ACharacterClickLoadsItAndRenumbersButtons()
	{
		var m = World.Lobby();
		var c = World.Make<CharacterSelectionScrollCircle>();
		var b = c.buttons = new CharacterSelectionButton[8];
		// Eight buttons are placed 100 units apart on y, with the first one as the centered point.
		for (int i = 0; i < 8; i++)
			(b[i] = World.Make<CharacterSelectionButton>()).transform.position = new Vector3(0, 100 * i, 0);
		c.centeredPoint = b[0].transform;
		EngineLoop.Step();
		// After one Step the ids are 1–6, 9 and 10. Clicking the last button (id 10) loads
		// character 10 and renumbers them to 1–5, 8, 9 and 10.
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 9, 10 }, b.Select(x => x.characterId));
		b[7].OnClick();
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 8, 9, 10 }, b.Select(x => x.characterId));
		// Models and owned checks are indexed by id - 1, so character 10 is index 9.
		Assert.True(m.charactersModels[9].activeSelf && m.characterPreviewParentPoint.activeSelf);
		Assert.Equal("Rock King 10", Ui.characterDetails_Name.text + " " + PlayerPrefs.GetInt("LAST_CHARACTER"));
	}

	[Theory]
	[InlineData(2000)]
	[InlineData(1999)]
	public void BuyCharacterUnlocksItOnlyWhenPaid(int currency)
	{
		var m = World.Lobby(u => u.currency = currency);
		m.LoadCharacter(10);
		m.BuyCharacter();
		// The rows assume a price of 2000, so 1999 is one short and the purchase is refused with
		// the powerup1 sound.
		bool bought = currency == AppConfig.characterPrice;
		Assert.Equal(bought, UserManager.CheckIfHaveCharacter(9) && m.bStartGame.activeSelf);
		Assert.Equal(bought ? 0 : currency, U.currency);
		Assert.Equal(bought ? "Games played: 0" : "", Ui.characterDetails_GamesPlayed.text);
		Assert.Equal(bought ? null : "powerup1", AudioSource.lastOneShot?.name);
	}

	[Theory]
	[InlineData("Ana María!_12345", "AnaMara_1")]
	[InlineData("¡? -", null)]
	public void NamePanelSavesACleanNameNotAnEmptyOne(string typed, string saved)
	{
		var m = World.Lobby(u => MenuManager.forceShowSetNamePanel = true);
		string old = U.name;
		Assert.Equal(old, m.inputSetUserName.text);
		m.inputSetUserName.text = typed;
		m.LimitUserNameLength();
		m.SetUserName();
		UserManager.LoadUser();
		Assert.Equal(saved ?? old, U.name);
		Assert.Equal(saved ?? old, Ui.textUserName.text);
		Assert.Equal(saved == null, Ui.panel_UserName.activeSelf);
		Assert.Equal(saved != null, PlayerPrefs.HasKey("FIRST_TIME"));
	}

	[Fact]
	public void SetNewLanguageSwitchesStringsAndReloadsLogin()
	{
		var m = World.Lobby();
		m.SetNewLanguage(1);
		Assert.Equal("Fácil", LanguageManager.GetString("easy"));
		m.SetNewLanguage(2);
		Assert.Equal("Easy", LanguageManager.GetString("easy"));
		// The selected language's button is scaled to 1.2 and the others to 1.
		Assert.Equal(new[] { 1f, 1.2f }, m.languageButtons.Take(2).Select(t => t.localScale.x));
		EngineLoop.Step();
		Assert.Equal("Login", SceneManager.GetActiveScene().name);
	}

	[Theory]
	[InlineData(3, -1, 0, "4/5 08:5")]
	[InlineData(2, 0, 60, "5/5 FULL")]
	[InlineData(2, 0, -1, "2/5 09:5")]
	public void LivesComeEvery10MinutesOrStayFullFor24Hours(int lifes, int next, int day, string shown)
	{
		var m = World.Lobby(u => { u.lifes = lifes; u.nextLifeTime = next < 0 ? At(next) : ""; u.life24HoursExpireTime = day != 0 ? At(day) : ""; });
		Sec(); Sec();
		Assert.StartsWith(shown, Ui.textLifes.text + " " + m.energyTimeGenerator.textNextLife.text);
		Assert.Equal(day > 0, m.energyTimeGenerator.iconInfinity.activeSelf);
	}

	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	public void StartGameWithNoLivesOpensNoEnergyPanel(int lifes)
	{
		var m = World.Lobby(u => { u.lifes = lifes; SongOnDisk(); });
		Ui.panel_NoEnergy.SetActive(false);
		m.StartGame();
		// With no lives StartGame opens the no-energy panel and the scene does not change.
		Assert.Equal(lifes == 0, Ui.panel_NoEnergy.activeSelf);
		EngineLoop.Step();
		Assert.Equal(lifes > 0, InGame);
	}

	[Theory]
	[InlineData(false, false)]
	[InlineData(true, false)]
	[InlineData(true, true)]
	public void DailyRewardIsGivenOnlyWhenDueThen6HoursLater(bool due, bool rated)
	{
		var m = World.Lobby(u => { u.nextDailyReward = due ? At(-1) : ""; if (rated) PlayerPrefs.SetInt("AppRated", 1); });
		Sec();
		m.dailyRewardManager.TryToClaim();
		Assert.Equal(due ? 500 : 0, U.currency);
		Assert.Equal(due && !rated, m.buttonRateMe.activeSelf);
		Sec();
		Assert.StartsWith("05:59:5", m.dailyRewardManager.textTime.text);
	}

	[Theory]
	[InlineData(3)]
	[InlineData(4)]
	public void RatePanelShowsEveryThirdTimeAnd4StarsOpenStore(int stars)
	{
		var m = World.Lobby();
		var r = m.panelRateUs;
		r.HidePanel();
		r.TryShowPanel();
		Assert.False(r.gameObject.activeSelf);
		r.TryShowPanel();
		r.SetRateValue(stars);
		Assert.Equal(stars, r.stars.Count(s => s.sprite == r.starOn));
		m.ShowRateMeButton();
		Application.lastOpenedURL = null;
		r.SendRate();
		Assert.Equal(stars > 3, Application.lastOpenedURL == AppConfig.urlStore_Android);
		Assert.Equal(stars < 4, m.buttonRateMe.activeSelf);
		for (int i = 0; i < 3; i++) r.TryShowPanel();
		Assert.False(r.gameObject.activeSelf);
	}

	[Theory]
	[InlineData("GET_LIFES_FULL", -1, 900)]
	[InlineData("GET_LIFES_24H", -1, 900)]
	[InlineData("SPIRAL", 0, 900)]
	[InlineData("EAGLE", 1, 900)]
	[InlineData("POISON", 2, 900)]
	[InlineData("GET_LIFES_FULL", -1, 899)]
	[InlineData("EAGLE", 1, 899)]
	public void ShopButtonsSpendTheirPriceOnLivesOrPowerUps(string order, int p, int currency)
	{
		World.Lobby(u => { u.lifes = 1; u.currency = currency; });
		var b = World.Make<ButtonShop>();
		b.shopElementType = (ButtonShop.ShopElementTypes)(p < 0 ? 1 : 0);
		b.buttonOrder = order; b.priceCurrency = 900; b.powerUpId = p;
		EngineLoop.Step();
		Assert.Equal("Spiral 900", b.textName.text + " " + b.textPrice.text);
		b.TryPurchase();
		bool paid = currency == 900;
		int[] want = new int[3];
		if (paid && p >= 0) want[p]++;
		Assert.Equal(want, U.powerUps);
		Assert.Equal(paid ? 0 : 899, U.currency);
		// A paid lives item fills up to 5. Only GET_LIFES_24H also turns on the 24-hour flag.
		Assert.Equal(paid && p < 0 ? 5 : 1, U.lifes);
		Assert.Equal(paid && order == "GET_LIFES_24H", EnergyTimeGenerator.userHave24hLifes);
		Assert.Equal(!paid, AudioSource.lastOneShot.name == "powerup1");
	}

	[Fact]
	public void MenuActionsShowAndHidePanelsAndMusic()
	{
		var m = World.Lobby();
		// Digits give the state of the rate-me, daily-reward, error and connected panels in that
		// order, followed by whether menu music plays.
		Func<string> st = () => string.Concat(new[] { m.buttonRateMe, m.buttonDailyReward, m.panelError, m.panelConnected }.Select(g => g.activeSelf ? 1 : 0)) + m.menuAudioSource.isPlaying;
		m.HideErrorPanel(); m.HideConnectedSuccesfull();
		m.ShowRateMeButton();
		m.ResumeMenuMusic();
		m.ShowErrorPanelGooglePlay();
		m.ShowConnectedSuccesfull();
		m.OpenPrivacity();
		Assert.Equal("1011True", st());
		Assert.Equal(AppConfig.urlPrivacity, Application.lastOpenedURL);
		Input.keysDown.Add(KeyCode.Escape);
		EngineLoop.Step();
		m.HideRateMeButton();
		m.StopMenuMusic();
		m.HideErrorPanel();
		m.HideConnectedSuccesfull();
		// After Escape and the hide calls, only the daily-reward button is left on.
		Assert.Equal("0100False", st());
	}
}

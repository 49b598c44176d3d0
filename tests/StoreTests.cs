/*
 * Covers the shop buttons and ad calls in the lobby. This means pack prices taken from the store
 * catalogue, coins granted only on a paid purchase, the lives video button, which ad mode grants
 * lives, and video buttons following rewarded-video availability. Shop builds a button of the
 * given type and order, then steps once so its start runs.
 */
using System.Linq;
using FenbeTec;
using Prime31;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using T = ButtonShop.ShopElementTypes;
using M = GameAdsManager.AdsModes;

public class StoreTests
{
	static ButtonShop Shop(T type, string order)
	{
		ButtonShop b = World.Make<ButtonShop>();
		b.shopElementType = type;
		b.buttonOrder = order;
		EngineLoop.Step();
		return b;
	}

	// The Lobby's pack buttons ask the store on their start, after Login initialized it.
	static string[] Packs()
	{
		// Each entry joins a button's price text with whether its coin sprite is shown.
		return new[] { "pack1", "pack2", "pack3" }.Select(p => Shop(T.IAP, p)).Select(p => p.textPrice.text + p.coinSprite.gameObject.activeSelf).ToArray();
	}

	static string[] Prices(params string[] listed)
	{
		World.Lobby();
		foreach (string id in listed)
			IAP.catalogue.Add(new IAPProduct { productId = "com.mitato.shmusic." + id, price = id[4] + ".99", currencyCode = "C" + id[4] });
		IAPManager.Initialize();
		string[] first = Packs();
		// Building the buttons again with an emptied catalogue must give the same texts, so prices
		// received at Initialize keep serving later buttons.
		IAP.catalogue.Clear();
		Assert.Equal(first, Packs());
		return first;
	}

	[Fact]
	public void StoreAnswerPricesEachPackButtonOnce()
	{
		Assert.Equal(new[] { "1.99 C1False", "2.99 C2False", "3.99 C3False" }, Prices("pack1", "pack2", "pack3"));
	}

	[Fact]
	public void PackTheStoreDidNotListShowsMissingPrice()
	{
		// pack2 is not listed, so its button shows Missing price; the order of listing does not
		// matter.
		Assert.Equal(new[] { "1.99 C1False", "Missing price False", "3.99 C3False" }, Prices("pack3", "pack1"));
	}

	[Theory]
	[InlineData("pack1", 3000)]
	[InlineData("pack2", 6000)]
	[InlineData("pack3", 40000)]
	[InlineData("pack3", 0)]
	public void PackGrantsItsCoinsOnlyWhenPaidShowingTheValidatingPanelUntilSaved(string pack, int coins)
	{
		MenuManager lobby = World.Lobby(u => u.currency = 0);
		ButtonShop b = Shop(T.IAP, pack);
		GameObject panel = lobby.lobbyController.panel_ValidatingPurchase;
		panel.SetActive(false);
		string saved = null;
		// Records the panel state and currency at the moment of saving, showing the panel is up
		// until then and the coins are already added.
		IdentityManager.Instance.OnGameSaveSuccess += () => saved = panel.activeSelf + ":" + UserManager.user.currency;
		IAP.nextPurchaseSucceeds = coins > 0;
		b.TryPurchase();
		// A failed purchase never saves, so saved stays null.
		Assert.Equal(coins > 0 ? "True:" + coins : null, saved);
		Assert.Equal(Utils.GetIntFormated(coins), lobby.menuUiController.textCurrency.text);
		Assert.False(panel.activeSelf);
	}

	[Theory]
	[InlineData(2, 4, 1)]
	[InlineData(5, 5, 0)]
	public void LivesVideoButtonGivesTwoLivesBelowTheMaximum(int lives, int after, int ads)
	{
		MenuManager lobby = World.Lobby(u => u.lifes = lives);
		ButtonShop b = Shop(T.Energy, "GET_LIFES_2");
		int shown = 0;
		AdsManager.Instance.OnAdShowComplete += () => shown++;
		b.TryPurchase();
		Assert.Equal(after + "/5 " + ads, lobby.menuUiController.textLifes.text + " " + shown);
	}

	[Theory]
	[InlineData(0, M.Simple, 1)]
	[InlineData(1, M.DoubleScore, 1)]
	[InlineData(2, M.Simple, 1)]
	[InlineData(2, M.RewardLifes, 3)]
	public void EachAdCallReachesAdsManagerAndOnlyRewardLifesModeGivesLives(int call, M mode, int lives)
	{
		World.Lobby(u => u.lifes = 1);
		int shown = 0;
		AdsManager.Instance.OnAdShowComplete += () => shown++;
		(call == 0 ? (System.Action<M>)GameAdsManager.TryToShowInterstitial : call == 1 ? GameAdsManager.TryToShowVideo : GameAdsManager.TryToShowRewardedVideo)(mode);
		Assert.Equal(lives + " 1", UserManager.user.lifes + " " + shown);
	}

	[Fact]
	public void VideoButtonsFollowRewardedVideoAvailabilityEvery3Seconds()
	{
		World.Reset();
		AdsManager.Instance.videoAvailable = false;
		GameObject g = new GameObject();
		// Inactive while its buttons are assigned, so enabling it afterwards applies the current
		// availability at once.
		g.SetActive(false);
		Button button = new GameObject().AddComponent<Button>();
		g.AddComponent<VideoButtonsOnAvailableToogle>().buttons = new[] { button };
		g.SetActive(true);
		Assert.False(button.interactable);
		AdsManager.Instance.videoAvailable = true;
		// Availability turns true, but buttons follow only after 3 seconds in total, so 2 seconds
		// is not enough.
		EngineLoop.Step(2f);
		Assert.False(button.interactable);
		EngineLoop.Step(1f);
		Assert.True(button.interactable);
	}
}

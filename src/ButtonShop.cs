/*
 * Drives one shop button for a power-up, an energy (lives) offer or a real-money pack, chosen by
 * shopElementType. Start fills the name, price text and power-up count, subscribes UpdatePrices to
 * IAPManager.OnRequestFinished and, for packs, asks for store prices unless they have already
 * arrived; OnDestroy removes that subscription. TryPurchase plays a click sound and hands over to
 * ProcessPurchase, which branches on the type and then on the buttonOrder string. It either spends
 * in-game currency through UserManager or starts a store purchase through IAPManager, then
 * refreshes the menu UI and saves local user data.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonShop : MonoBehaviour {

	public enum ShopElementTypes
	{
		PowerUp = 0,
		Energy = 1,
		IAP = 2
	}

	public ShopElementTypes shopElementType;

	public bool isCumulative;
	public string name = "Product name";
	public int locationNameIndex = 1;
	public int priceCurrency;
	public string priceMoney;
	/// <summary>
	/// Key that picks the concrete offer in ProcessPurchase and UpdatePrices, such as "pack1" to
	/// "pack3", "GET_LIFES_FULL" or "SPIRAL"; a pack button with any other key shows priceMoney
	/// with a euro sign.
	/// </summary>
	public string buttonOrder;

	public GameObject elementIncreaseValue;
	public Text textName;
	public Text textAmmount;
	public Text textPrice;
	public Image coinSprite;

	private int ammount = 1;
	public int powerUpId;
	public Text textPowerUpAmmount;
	public bool hideCurrencyIcon;

	// Use this for initialization
	void Start ()
	{
		if(!isCumulative)
		{
			elementIncreaseValue.SetActive (false);
		}

		textName.text =LanguageManager.GetString ("shop_" + locationNameIndex);

		if (shopElementType == ShopElementTypes.IAP) 
		{
			textPrice.text = priceMoney + " €";
		}
		else
		{
			// The "#,#" format groups thousands with the current culture's separator, e.g. 1500
			// becomes "1,500" under an English culture, and 0 produces an empty string.
			textPrice.text = priceCurrency.ToString ("#,#");
		}

		if(hideCurrencyIcon)
		{
			coinSprite.gameObject.SetActive (false);
		}

		if(shopElementType == ShopElementTypes.PowerUp)
		{
			UpdatePowerUpAmmount();
		}

		// Every button subscribes, whatever its type; non-pack buttons only rewrite their currency
		// price, and OnDestroy must unsubscribe so the static event keeps no destroyed button.
		IAPManager.OnRequestFinished += UpdatePrices;
		if (shopElementType == ShopElementTypes.IAP)
		{
			// With products already received the store prices show at once; otherwise the request
			// raises OnRequestFinished on completion, which calls UpdatePrices then.
			if (IAPManager.productsReceived) UpdatePrices (); else IAPManager.RequestProducts ();
		}
	}

	public void OnDestroy()
	{
		IAPManager.OnRequestFinished -= UpdatePrices;
	}

	public void UpdatePrices()
	{
		if (shopElementType == ShopElementTypes.IAP)
		{
			coinSprite.gameObject.SetActive (false);
			// pack1, pack2 and pack3 map to indices 0, 1 and 2 of IAPManager.productIds; the text
			// is the store price string plus the currency code, whose part is empty when no
			// product with that id was returned.
			switch(buttonOrder)
			{
				case "pack1":
					textPrice.text = IAPManager.GetRealPrice (0) + " " + IAPManager.products.Find (p => p.productId == IAPManager.productIds [0])?.currencyCode;
					break;
				case "pack2":
					textPrice.text = IAPManager.GetRealPrice (1) + " " + IAPManager.products.Find (p => p.productId == IAPManager.productIds [1])?.currencyCode;
					break;
				case "pack3":
					textPrice.text = IAPManager.GetRealPrice (2) + " " + IAPManager.products.Find (p => p.productId == IAPManager.productIds [2])?.currencyCode;
					break;
				default:
						Debug.Log ("default price");
					textPrice.text = priceMoney + " €";
					break;
			}

		} else 
		{
			textPrice.text = priceCurrency.ToString ("#,#");
		}
	}

	public void IncreaseValue()
	{
		
	}

	public void DecreaseValue()
	{
		
	}

	public void TryPurchase()
	{
		AudioManager.PlaySound ("button1");
		ProcessPurchase ();
	}

	public void UpdatePowerUpAmmount()
	{
		if (textPowerUpAmmount != null && UserManager.isInitialized)
		{
			textPowerUpAmmount.text = UserManager.user.powerUps [powerUpId].ToString ();
		}
	}

	public void ProcessPurchase()
	{
		if (shopElementType == ShopElementTypes.Energy)
		{
			// Checked for every energy offer, including the ad one, which spends no currency here.
			if (UserManager.CheckEnoughtCurrency (priceCurrency) == false)
			{
				AudioManager.PlaySound ("powerup1");
				return;
			}

			if (UserManager.user.lifes < AppConfig.numMaxLifes && buttonOrder == "GET_LIFES_2")
			{
				// adsMode is set before the ad starts so the rewarded-ad flow is marked as a lives
				// reward; lives and currency are not changed here.
				GameAdsManager.adsMode = GameAdsManager.AdsModes.RewardLifes;
				Singleton<FenbeTec.AdsManager>.Instance.ShowRewardedVideoAd ();
			}

			if (UserManager.user.lifes < AppConfig.numMaxLifes && buttonOrder == "GET_LIFES_FULL")
			{
				UserManager.user.lifes = AppConfig.numMaxLifes;
				AudioManager.PlaySound ("get_life");
				UserManager.SpendCurrency (priceCurrency);
			}

			if (EnergyTimeGenerator.userHave24hLifes == false && buttonOrder == "GET_LIFES_24H")
			{
				UserManager.user.lifes = AppConfig.numMaxLifes;
				EnergyTimeGenerator.Set24HoursWithLife ();
				AudioManager.PlaySound ("get_life");
				UserManager.SpendCurrency (priceCurrency);
			}
			// With lives at the maximum the next-life countdown is cleared through
			// EnergyTimeGenerator.RestartTimer.
			if (UserManager.user.lifes >= AppConfig.numMaxLifes)
				EnergyTimeGenerator.RestartTimer ();
			MenuUIController._main.UpdateEnergyBar ();
			MenuUIController._main.UpdateUserInfo ();
			UserManager.SaveUserLocalData ();
		}

		if (shopElementType == ShopElementTypes.PowerUp)
		{
			// SpendCurrency both checks and deducts the price, and it runs before buttonOrder is
			// matched.
			if (UserManager.SpendCurrency (priceCurrency) == false)
			{
				AudioManager.PlaySound ("powerup1");
				return;
			}

			// SPIRAL, EAGLE and POISON add power-ups 0, 1 and 2 respectively.
			if(buttonOrder == "SPIRAL")
			{
				UserManager.AddPowerUp (0);
			}
			if(buttonOrder == "EAGLE")
			{
				UserManager.AddPowerUp (1);
			}
			if(buttonOrder == "POISON")
			{
				UserManager.AddPowerUp (2);
			}

			MenuUIController._main.UpdateEnergyBar ();
			MenuUIController._main.UpdateUserInfo ();
			UpdatePowerUpAmmount ();
			UserManager.SaveUserLocalData ();
		}

		if(shopElementType == ShopElementTypes.IAP)
		{
			// The currency for a pack is credited later, inside IAPManager's purchase callback,
			// not here.
			if(buttonOrder == "pack1")
			{
				IAPManager.PurchaseProduct (0);
			}
			if(buttonOrder == "pack2")
			{
				IAPManager.PurchaseProduct (1);
			}
			if(buttonOrder == "pack3")
			{
				IAPManager.PurchaseProduct (2);
			}
		}
	}
}

/*
 * Static wrapper around the store plugin for three consumable currency packs. Initialize starts
 * the plugin; RequestProducts fetches product data, keeps it in products and raises
 * OnRequestFinished so price labels can refresh. PurchaseProduct buys by index into productIds
 * and, on success, credits the pack's currency, refreshes the menu, shows a validating panel and
 * saves. GetRealPrice reads a store price by the same index.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class IAPManager
{
	public delegate void RequestProductsAction();
	public static event RequestProductsAction OnRequestFinished;

	public static bool productsReceived = false;

	public static List<IAPProduct> products;

	/// <summary>
	/// Indices 0 to 2 here are the product indices used by PurchaseProduct, GetRealPrice and
	/// ButtonShop's pack1 to pack3.
	/// </summary>
	public static string[] productIds = new string[] { "com.mitato.shmusic.pack1", "com.mitato.shmusic.pack2", "com.mitato.shmusic.pack3" };

	public static void Initialize()
	{
		productsReceived = false;
		Debug.Log ("IAP initialized");

		var pk = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
		IAP.init(pk);
	}

	public static void RequestProducts()
	{
		// Only a completed request blocks new ones; calls made while one is pending each send
		// another.
		if (productsReceived)
			return;
		
		Debug.Log ("IAP requesting products...");

		IAP.requestProductData(productIds, productIds, (List<IAPProduct> productList) =>
			{
				productsReceived = true;
				IAPManager.products = productList;

				Debug.Log("Product list received");
				if (OnRequestFinished != null)
				{
					OnRequestFinished();
				}
			});
	}

	public static void PurchaseProduct(int productId=0)
	{
		// productId is an index, not a store id; values outside 0 to 2 throw
		// IndexOutOfRangeException.
		var purchaseId = productIds [productId];

		Debug.Log ("IAP purchasing product " + purchaseId);

		IAP.purchaseConsumableProduct(purchaseId, (bool didSucceed, string error) =>
			{
				Debug.Log ("purchasing product " + purchaseId + " result: " + didSucceed);
				if (!didSucceed)
				{
					Debug.Log("purchase error: " + error);
				}
				else
				{
					Debug.Log("purchase success: " + didSucceed);
					if(purchaseId == "com.mitato.shmusic.pack1")
					{
						// pack1, pack2 and pack3 add 3000, 6000 and 40000 currency respectively.
						UserManager.AddCurrency(3000);
					}
					if(purchaseId == "com.mitato.shmusic.pack2")
					{
						UserManager.AddCurrency(6000);
					}
					if(purchaseId == "com.mitato.shmusic.pack3")
					{
						UserManager.AddCurrency(40000);
					}
					if(MenuUIController._main != null)
					{
						MenuUIController._main.UpdateUserInfo();
					}
						
					IAPManager.EnableValidatingPurchasePanel();
					UserManager.SaveUserLocalData();
				}
			});
	}

	public static void EnableValidatingPurchasePanel()
	{
		// The panel stays up until the identity manager reports a save success or failure; these
		// handlers are attached before SaveUserLocalData runs, and each call removes both.
		Singleton<FenbeTec.IdentityManager>.Instance.OnGameSaveSuccess += DisableValidatingPurchasePanel;
		Singleton<FenbeTec.IdentityManager>.Instance.OnGameSaveFail += DisableValidatingPurchasePanel;
		MenuManager._main.lobbyController.panel_ValidatingPurchase.SetActive(true);
	}

	public static void DisableValidatingPurchasePanel()
	{
		Singleton<FenbeTec.IdentityManager>.Instance.OnGameSaveSuccess -= DisableValidatingPurchasePanel;
		Singleton<FenbeTec.IdentityManager>.Instance.OnGameSaveFail -= DisableValidatingPurchasePanel;
		MenuManager._main.lobbyController.panel_ValidatingPurchase.SetActive(false);
	}

	public static string GetRealPrice(int productId)
	{
		var currentProductId = productIds [productId];
		// Linear search of the received list; products must be non-null, so a request must have
		// completed, and "Missing price" is returned when the id is absent.
		for (int i = 0; i < products.Count; i++)
		{
			if (products [i].productId == currentProductId)
			{
				return products [i].price;
			}
		}
		return "Missing price";
	}
}

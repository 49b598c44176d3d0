// Stands in for Prime31's in-app billing plug-in (the app store's billing): sells nothing unless a test says so.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public static class IAP
    {
        // The store's products; a test fills it.
        public static List<IAPProduct> catalogue = new List<IAPProduct>();
        // Set by a test to make the next purchase succeed, once.
        public static bool nextPurchaseSucceeds;

        public static void init(string androidPublicKey) { }

        public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
        {
            string[] ids = Application.platform == RuntimePlatform.IPhonePlayer ? iosProductIdentifiers : androidSkus;
            completionHandler(catalogue.FindAll(p => Array.IndexOf(ids, p.productId) >= 0));
        }

        public static void purchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
        {
            bool paid = nextPurchaseSucceeds;
            nextPurchaseSucceeds = false;
            completionHandler(paid, paid ? null : "Purchase of " + productId + " not paid");
        }
    }
}

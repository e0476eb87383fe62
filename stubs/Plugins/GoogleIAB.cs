// Plain stand-in for the Prime31 Google In-App Billing (GoogleIAB) plug-in: billing is supported, the
// inventory holds no purchase (nobody has paid) and every purchase fails, unpaid. Android only.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public class GooglePurchase
    {
        public enum GooglePurchaseState { Purchased, Canceled, Refunded }

        public string productId;
        public GooglePurchaseState purchaseState;
    }

    public class GoogleSkuInfo
    {
        public string productId;
    }

    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent = null;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent = null;
        public static event Action<GooglePurchase> purchaseSucceededEvent = null;
        public static event Action<string, int> purchaseFailedEvent = null;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent = null;
        public static event Action<string> consumePurchaseFailedEvent = null;

        internal static void BillingSupported() => billingSupportedEvent?.Invoke();
        internal static void Inventory(List<GooglePurchase> p, List<GoogleSkuInfo> s) => queryInventorySucceededEvent?.Invoke(p, s);
        internal static void PurchaseFailed(string error, int response) => purchaseFailedEvent?.Invoke(error, response);
    }

    public static class GoogleIAB
    {
        // Billing response code for a purchase the player did not complete.
        const int ResponseUserCanceled = 1;

        static bool started = false;

        public static void init(string publicKey)
        {
            if (!AndroidPlugins.OnDevice) return;
            started = true;
            GoogleIABManager.BillingSupported();
        }

        /// Answers the inventory: the products asked for, none of them bought.
        public static void queryInventory(string[] skus)
        {
            if (!AndroidPlugins.OnDevice || !started) return;
            var infos = new List<GoogleSkuInfo>();
            foreach (string sku in skus) infos.Add(new GoogleSkuInfo { productId = sku });
            GoogleIABManager.Inventory(new List<GooglePurchase>(), infos);
        }

        /// Every purchase fails: nobody pays here.
        public static void purchaseProduct(string sku)
        {
            if (!AndroidPlugins.OnDevice || !started) return;
            string error = "purchase of " + sku + " not completed: no payment made";
            AndroidPlugins.Show("billing", error);
            GoogleIABManager.PurchaseFailed(error, ResponseUserCanceled);
        }
    }
}

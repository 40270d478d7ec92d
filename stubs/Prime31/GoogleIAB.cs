// Stands in for Prime31's Google In-App Billing plugin (a billing service; not rebuilt).
// init reports billing supported, queryInventory answers a sku info for each SKU asked and no owned
// purchases, purchaseProduct answers unpaid (purchase failed), consumeProduct reports the consume.
// Only a test's own call (GoogleIABStandIn.PayNextPurchase) makes the next purchase answer paid.
// Every answer comes at the next frame through Host.Post, as the native plugin answers later.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Prime31
{
	public class GooglePurchase
	{
		public string orderId { get; internal set; }
		public string originalJson { get; internal set; }
		public string productId { get; internal set; }
		public string signature { get; internal set; }
	}

	public class GoogleSkuInfo
	{
		public string productId { get; internal set; }
	}

	public static class GoogleIAB
	{
		public static void init(string publicKey)
		{
			Host.Post(GoogleIABManager.RaiseBillingSupported);
		}

		public static void queryInventory(string[] skus)
		{
			List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
			foreach (string sku in skus)
				infos.Add(new GoogleSkuInfo { productId = sku });
			Host.Post(() => GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), infos));
		}

		public static void purchaseProduct(string sku, string developerPayload)
		{
			if (!GoogleIABStandIn.TakePaid())
			{
				Host.Post(() => GoogleIABManager.RaisePurchaseFailed("Purchase not paid: the billing stand-in charges nothing (" + sku + ")", 1));
				return;
			}
			string orderId = GoogleIABStandIn.NextOrderId();
			string json = JsonSerializer.Serialize(new Dictionary<string, object>
			{
				["orderId"] = orderId,
				["productId"] = sku,
				["purchaseState"] = 0,
				["developerPayload"] = developerPayload,
				["purchaseToken"] = "standin-token-" + orderId,
			});
			GooglePurchase purchase = new GooglePurchase
			{
				orderId = orderId,
				originalJson = json,
				productId = sku,
				signature = "standin-signature-" + orderId,
			};
			Host.Post(() => GoogleIABManager.RaisePurchaseSucceeded(purchase));
		}

		public static void consumeProduct(string sku)
		{
			GooglePurchase purchase = new GooglePurchase { productId = sku };
			Host.Post(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase));
		}
	}

	public static class GoogleIABManager
	{
#pragma warning disable 67, 414 // the stand-in never raises the failure events it declares
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;
#pragma warning restore 67, 414

		static GoogleIABManager()
		{
			// A reset drops every object without callbacks, so their handlers are dropped here too.
			Host.Resetting += () =>
			{
				billingSupportedEvent = null;
				billingNotSupportedEvent = null;
				queryInventorySucceededEvent = null;
				queryInventoryFailedEvent = null;
				purchaseSucceededEvent = null;
				purchaseFailedEvent = null;
				purchaseCompleteAwaitingVerificationEvent = null;
				consumePurchaseSucceededEvent = null;
				consumePurchaseFailedEvent = null;
			};
		}

		internal static void RaiseBillingSupported()
		{
			billingSupportedEvent?.Invoke();
		}

		internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
		{
			queryInventorySucceededEvent?.Invoke(purchases, skus);
		}

		internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
		{
			purchaseSucceededEvent?.Invoke(purchase);
		}

		internal static void RaisePurchaseFailed(string message, int response)
		{
			purchaseFailedEvent?.Invoke(message, response);
		}

		internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
		{
			consumePurchaseSucceededEvent?.Invoke(purchase);
		}
	}

	/// <summary>The billing stand-in's own API for tests.</summary>
	public static class GoogleIABStandIn
	{
		static bool payNext;
		static int orders;

		static GoogleIABStandIn()
		{
			Host.Resetting += () =>
			{
				payNext = false;
				orders = 0;
			};
		}

		/// <summary>The next purchaseProduct (only that one) answers paid.</summary>
		public static void PayNextPurchase()
		{
			payNext = true;
		}

		internal static bool TakePaid()
		{
			bool paid = payNext;
			payNext = false;
			return paid;
		}

		internal static string NextOrderId()
		{
			orders++;
			return "GPA.0000-0000-0000-" + orders.ToString("D5");
		}
	}
}

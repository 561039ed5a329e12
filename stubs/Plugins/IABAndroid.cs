// Stand-in for the Google Play in-app billing plugin (IABAndroid) and its callback manager.
// No billing service here: billing answers that it exists, a purchase answers unpaid, a restore restores nothing.
using UnityEngine;

public class IABAndroid
{
	public static void init(string key)
	{
		Debug.Log("IABAndroid.init: billing exists");
		// Reports billing as supported at once, inside this call and whatever the key. Real in-app
		// billing answers later, from the device.
		IABAndroidManager.onBillingSupported(true);
	}

	public static void startCheckBillingAvailableRequest()
	{
		Debug.Log("IABAndroid.startCheckBillingAvailableRequest: billing exists");
		IABAndroidManager.onBillingSupported(true);
	}

	public static void purchaseProduct(string productId)
	{
		Debug.Log("IABAndroid.purchaseProduct " + productId + ": no billing service here");
		// Every purchase fails here before the call returns, so purchaseSucceededEvent is never
		// raised. Google Play billing would open its purchase flow instead.
		IABAndroidManager.onPurchaseFailed("no billing service here");
	}

	public static void restoreTransactions()
	{
		Debug.Log("IABAndroid.restoreTransactions: nothing to restore");
		IABAndroidManager.onTransactionsRestored();
	}

	public static void stopBillingService()
	{
		Debug.Log("IABAndroid.stopBillingService");
	}
}

// The device's billing callbacks reach the game through these events.
public class IABAndroidManager
{
	public delegate void IABAndroidBillingSupportedDelegate(bool isSupported);
	public delegate void IABAndroidPurchaseDelegate(string productId);
	public delegate void IABAndroidEmptyDelegate();
	public delegate void IABAndroidErrorDelegate(string error);

	public static event IABAndroidBillingSupportedDelegate billingSupportedEvent;
	public static event IABAndroidPurchaseDelegate purchaseSucceededEvent;
	public static event IABAndroidPurchaseDelegate purchaseCancelledEvent;
	public static event IABAndroidPurchaseDelegate purchaseRefundedEvent;
	public static event IABAndroidPurchaseDelegate purchaseFailedEvent;
	public static event IABAndroidEmptyDelegate transactionsRestoredEvent;
	public static event IABAndroidErrorDelegate transactionRestoreFailedEvent;

	public static void onBillingSupported(bool isSupported)
	{
		if (billingSupportedEvent != null) billingSupportedEvent(isSupported);
	}

	public static void onPurchaseSucceeded(string productId)
	{
		if (purchaseSucceededEvent != null) purchaseSucceededEvent(productId);
	}

	public static void onPurchaseFailed(string error)
	{
		if (purchaseFailedEvent != null) purchaseFailedEvent(error);
	}

	public static void onTransactionsRestored()
	{
		if (transactionsRestoredEvent != null) transactionsRestoredEvent();
	}
}

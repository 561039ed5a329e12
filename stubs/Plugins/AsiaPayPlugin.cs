// Stand-in for the AsiaPay billing plugin and its callback manager.
// No billing service here: a payment answers unpaid.
using UnityEngine;

public class AsiaPayPlugin
{
	public static void init(string gameIdentifier)
	{
		Debug.Log("AsiaPayPlugin.init " + gameIdentifier);
	}

	public static void pay(string productIdentifier)
	{
		Debug.Log("AsiaPayPlugin.pay " + productIdentifier + ": no billing service here");
		AsiaPayPluginMsgManager.onPurchaseFailed("no billing service here");
	}
}

// The device's billing callbacks reach the game through these events.
public class AsiaPayPluginMsgManager
{
	public delegate void OnPurchaseCancelledDelegate(string productIdentifier);
	public delegate void OnPurchaseSuccessfulDelegate(string productIdentifier);
	public delegate void OnPurchaseFailedDelegate(string reason);

	public static event OnPurchaseCancelledDelegate purchaseCancelledEvent;
	public static event OnPurchaseSuccessfulDelegate purchaseSuccessfulEvent;
	public static event OnPurchaseFailedDelegate purchaseFailedEvent;

	public static void onPurchaseSuccessful(string productIdentifier)
	{
		if (purchaseSuccessfulEvent != null) purchaseSuccessfulEvent(productIdentifier);
	}

	public static void onPurchaseFailed(string reason)
	{
		if (purchaseFailedEvent != null) purchaseFailedEvent(reason);
	}
}

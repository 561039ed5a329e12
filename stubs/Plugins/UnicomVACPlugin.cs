// Stand-in for the China Unicom VAC billing plugin and its callback manager.
// No billing service here: a purchase answers unpaid.
using UnityEngine;

public class UnicomVACPlugin
{
	public static void init()
	{
		Debug.Log("UnicomVACPlugin.init");
	}

	public static void purchase(string productIdentifier)
	{
		Debug.Log("UnicomVACPlugin.purchase " + productIdentifier + ": no billing service here");
		UnicomVACPluginMsgManager.onPurchaseFail("no billing service here");
	}

	public static void onPause(bool pause)
	{
		Debug.Log("UnicomVACPlugin.onPause " + pause);
	}
}

// The device's billing callbacks reach the game through these events.
public class UnicomVACPluginMsgManager
{
	public delegate void ParamPurchaseOKDelegate(string productIdentifier);
	public delegate void ParamPurchaseFailDelegate(string reason);
	public delegate void ParamPurchaseCancelDelegate(string productIdentifier);

	public static event ParamPurchaseOKDelegate purchaseOKEvent;
	public static event ParamPurchaseFailDelegate purchaseFailEvent;
	public static event ParamPurchaseCancelDelegate purchaseCancelEvent;

	public static void onPurchaseOK(string productIdentifier)
	{
		if (purchaseOKEvent != null) purchaseOKEvent(productIdentifier);
	}

	public static void onPurchaseFail(string reason)
	{
		if (purchaseFailEvent != null) purchaseFailEvent(reason);
	}
}

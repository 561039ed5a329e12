// Stand-in for the China Mobile MM billing plugin and its callback manager.
// No billing service here: init answers that billing exists, a purchase answers unpaid.
using UnityEngine;

public class MMPayPlugin
{
	public static void init(string appId, string appKey)
	{
		Debug.Log("MMPayPlugin.init " + appId + ": billing exists");
		MMPayPluginMsgManager.onInit(true);
	}

	public static void purchase(string productIdentifier)
	{
		Debug.Log("MMPayPlugin.purchase " + productIdentifier + ": no billing service here");
		MMPayPluginMsgManager.onPurchaseFail("no billing service here");
	}
}

// The device's billing callbacks reach the game through these events.
public class MMPayPluginMsgManager
{
	public delegate void ParamOnInitDelegate(bool isSupported);
	public delegate void ParamPurchaseOKDelegate(string productIdentifier);
	public delegate void ParamPurchaseFailDelegate(string reason);
	public delegate void ParamPurchaseCancelDelegate(string productIdentifier);

	public static event ParamOnInitDelegate initEvent;
	public static event ParamPurchaseOKDelegate purchaseOKEvent;
	public static event ParamPurchaseFailDelegate purchaseFailEvent;
	public static event ParamPurchaseCancelDelegate purchaseCancelEvent;

	public static void onInit(bool isSupported)
	{
		if (initEvent != null) initEvent(isSupported);
	}

	public static void onPurchaseOK(string productIdentifier)
	{
		if (purchaseOKEvent != null) purchaseOKEvent(productIdentifier);
	}

	public static void onPurchaseFail(string reason)
	{
		if (purchaseFailEvent != null) purchaseFailEvent(reason);
	}
}

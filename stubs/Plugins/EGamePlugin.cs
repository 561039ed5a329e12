// Stand-in for the China Telecom eGame billing plugin and its callback manager.
// No billing service here: a purchase answers unpaid; the plugin's exit quits the game.
using UnityEngine;

public class EGamePlugin
{
	public static void init()
	{
		Debug.Log("EGamePlugin.init");
	}

	public static void purchase(string productIdentifier)
	{
		Debug.Log("EGamePlugin.purchase " + productIdentifier + ": no billing service here");
		EGamePluginMsgManager.onPurchaseFail("no billing service here");
	}

	public static void exitGame()
	{
		Debug.Log("EGamePlugin.exitGame: the plugin quits the game");
		Application.Quit();
	}

	public static void moreGame()
	{
		Debug.Log("EGamePlugin.moreGame: the more-games page would open");
	}
}

// The device's billing callbacks reach the game through these events.
public class EGamePluginMsgManager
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

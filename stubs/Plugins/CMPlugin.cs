// Stand-in for the China Mobile (CM) billing plugin and its callback manager.
// No billing service here: a purchase answers unpaid; the plugin's exit quits the game.
using UnityEngine;

public class CMPlugin
{
	public static void init()
	{
		Debug.Log("CMPlugin.init");
	}

	public static bool isBackgroundMusicEnable()
	{
		Debug.Log("CMPlugin.isBackgroundMusicEnable: true");
		return true;
	}

	public static void purchase(string productIdentifier)
	{
		Debug.Log("CMPlugin.purchase " + productIdentifier + ": no billing service here");
		CMPluginMsgManager.onPurchaseFail("no billing service here");
	}

	public static void exitGame()
	{
		Debug.Log("CMPlugin.exitGame: the plugin quits the game");
		Application.Quit();
	}
}

// The device's billing callbacks reach the game through these events.
public class CMPluginMsgManager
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

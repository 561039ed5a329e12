// Stand-in for the Samsung Plasma billing plugin and its callback manager.
// No billing service here: the check answers that it exists, a payment answers unpaid.
using UnityEngine;

public class PlasmaPlugin
{
	public static void init(string itemGroupId, int productCount)
	{
		Debug.Log("PlasmaPlugin.init " + itemGroupId + " with " + productCount + " products");
	}

	public static void isPlasmaExist()
	{
		Debug.Log("PlasmaPlugin.isPlasmaExist: billing exists");
		PlasmaPluginMsgManager.onCheckPlasmaExist(true);
	}

	public static void pay(string productIdentifier)
	{
		Debug.Log("PlasmaPlugin.pay " + productIdentifier + ": no billing service here");
		PlasmaPluginMsgManager.onPayFailed("no billing service here");
	}
}

// The device's billing callbacks reach the game through these events.
public class PlasmaPluginMsgManager
{
	public delegate void OnCheckPlasmaExistDelegate(bool exist);
	public delegate void OnPurchaseCancelledDelegate(string productIdentifier);
	public delegate void OnPurchaseSuccessfulDelegate(string productIdentifier);
	public delegate void OnPurchaseFailedDelegate(string reason);

	public static event OnCheckPlasmaExistDelegate checkPlasmaExistEvent;
	public static event OnPurchaseCancelledDelegate payCancelledEvent;
	public static event OnPurchaseSuccessfulDelegate paySuccessfulEvent;
	public static event OnPurchaseFailedDelegate payFailedEvent;

	public static void onCheckPlasmaExist(bool exist)
	{
		if (checkPlasmaExistEvent != null) checkPlasmaExistEvent(exist);
	}

	public static void onPaySuccessful(string productIdentifier)
	{
		if (paySuccessfulEvent != null) paySuccessfulEvent(productIdentifier);
	}

	public static void onPayFailed(string reason)
	{
		if (payFailedEvent != null) payFailedEvent(reason);
	}
}

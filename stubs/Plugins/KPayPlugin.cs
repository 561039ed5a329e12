// Stand-in for the KPay billing plugin and its callback manager.
// No billing service here: the checks answer that it exists, a payment answers unpaid.
using UnityEngine;

public class KPayPlugin
{
	public static void init()
	{
		// The plugin checks for the KPay service as it starts.
		Debug.Log("KPayPlugin.init: billing exists");
		KPayPluginMsgManager.onCheckKPayExist(true);
	}

	public static void isKPayExist()
	{
		Debug.Log("KPayPlugin.isKPayExist: billing exists");
		KPayPluginMsgManager.onCheckKPayExist(true);
	}

	public static void pay(string productIdentifier)
	{
		Debug.Log("KPayPlugin.pay " + productIdentifier + ": no billing service here");
		KPayPluginMsgManager.onPayFailed("no billing service here");
	}
}

// The device's billing callbacks reach the game through these events.
public class KPayPluginMsgManager
{
	public delegate void OnCheckKPayExistDelegate(bool exist);
	public delegate void OnPaySuccessfulDelegate(string productIdentifier);
	public delegate void OnPayFailedDelegate(string reason);

	public static event OnCheckKPayExistDelegate checkKPayExistEvent;
	public static event OnPaySuccessfulDelegate paySuccessfulEvent;
	public static event OnPayFailedDelegate payFailedEvent;

	public static void onCheckKPayExist(bool exist)
	{
		if (checkKPayExistEvent != null) checkKPayExistEvent(exist);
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

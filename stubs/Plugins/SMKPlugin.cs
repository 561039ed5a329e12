// Stand-in for the SMK billing plugin and its callback manager.
// No billing service here: the checks answer that it exists, a payment answers unpaid, a validation answers not valid.
using UnityEngine;

public class SMKPlugin
{
	public class FrontPayResult
	{
		public string orderNo;
		public string transNo;
		public string productIdentifier;
	}

	public static void init(string gameName, string senderId)
	{
		// The plugin checks for the SMK service as it starts.
		Debug.Log("SMKPlugin.init " + gameName + ": billing exists");
		// Answers at once, inside init, that the service exists, whatever names are passed.
		SMKPluginMsgManager.onCheckSMKExist(true);
	}

	public static void checkSMKExist()
	{
		Debug.Log("SMKPlugin.checkSMKExist: billing exists");
		SMKPluginMsgManager.onCheckSMKExist(true);
	}

	public static void pay(string productIdentifier)
	{
		Debug.Log("SMKPlugin.pay " + productIdentifier + ": no billing service here");
		// Every payment fails here before the call returns, so paySucceededDelegateEvent is never
		// raised. A real billing service would take the payment first.
		SMKPluginMsgManager.onPayFailed("no billing service here");
	}

	public static void validatePaid(string orderNo, string transNo, string productIdentifier)
	{
		Debug.Log("SMKPlugin.validatePaid " + productIdentifier + " order " + orderNo + ": not valid");
		SMKPluginMsgManager.onValidatePaid(productIdentifier, orderNo, transNo, 0);
	}
}

// The device's billing callbacks reach the game through these events.
public class SMKPluginMsgManager
{
	public delegate void ParamCheckSMKExistDelegate(bool exist);
	public delegate void ParamPayFailedDelegate(string reason);
	public delegate void ParamPaySucceededDelegate(SMKPlugin.FrontPayResult frontPayResult);
	public delegate void ParamValidatePaidDelegate(string productIdentifier, string orderNo, string transNo, int validate);
	public delegate void ParamDuplicatePaidDelegate(string productIdentifier);

	public static event ParamCheckSMKExistDelegate checkSMKExistDelegateEvent;
	public static event ParamPayFailedDelegate payFailedDelegateEvent;
	public static event ParamPaySucceededDelegate paySucceededDelegateEvent;
	public static event ParamValidatePaidDelegate validatePaidDelegateEvent;
	public static event ParamDuplicatePaidDelegate duplicatePaidDelegateEvent;

	public static void onCheckSMKExist(bool exist)
	{
		if (checkSMKExistDelegateEvent != null) checkSMKExistDelegateEvent(exist);
	}

	public static void onPayFailed(string reason)
	{
		if (payFailedDelegateEvent != null) payFailedDelegateEvent(reason);
	}

	public static void onPaySucceeded(SMKPlugin.FrontPayResult frontPayResult)
	{
		if (paySucceededDelegateEvent != null) paySucceededDelegateEvent(frontPayResult);
	}

	public static void onValidatePaid(string productIdentifier, string orderNo, string transNo, int validate)
	{
		if (validatePaidDelegateEvent != null) validatePaidDelegateEvent(productIdentifier, orderNo, transNo, validate);
	}
}

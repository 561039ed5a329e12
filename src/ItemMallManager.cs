/*
 * Runs a frame-driven purchase state machine for one of several Android payment plugins, chosen by
 * androidPayMethod, and reports outcomes to the game through static events. Start wires every
 * plugin's callbacks to one shared set of handlers. Those handlers change shopStep only when it is
 * in the matching wait state, so stray or late callbacks mostly just log. Update moves shopStep
 * from STOP through the init and availability checks to IDLE, then drains queued purchase and stop
 * requests one per frame. The public Msg* calls start purchases or restores, restarting the
 * service from UNAVAILABLE and queueing the request when needed, while OnGUI draws the last few
 * log lines.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// In-app billing manager for the supported android payment methods
/// control ItemMallManager.Instance();
/// </summary>
public class ItemMallManager : MonoBehaviour
{
	/// <summary>
	/// Purchase results are sent to the game app through
	/// ItemMallManager._msgProductPurchasedEvent, ItemMallManager._msgProductPurchasFailedEvent and ItemMallManager._msgProductPurchasCancelledEvent.
	/// </summary>
	public delegate void ItemmallDelegate (string param);			
		
	/// <summary>
	/// The payload is productIdentifier followed by ",1", so an id "x" arrives as "x,1". The failed
	/// event carries the plugin's error text, and the cancelled event always carries an empty
	/// string. These events are static, so subscriptions outlive any single manager instance.
	/// </summary>
	public static event ItemmallDelegate _msgProductPurchasedEvent;
	public static event ItemmallDelegate _msgProductPurchasFailedEvent;
	public static event ItemmallDelegate _msgProductPurchasCancelledEvent;
	public static event ItemmallDelegate _msgReceiptValidateEvent;			
	public static event ItemmallDelegate _msgProductRefundedEvent;				
	
	const bool VALIDATE_RECEIPT_IN_SANDBOX_SERVER = false;
	
	//------------------------------------------------------------------------------------------------------------
	
	#region Android
	
	public enum AndroidPayMethod {
		GOOGLE_MARKET = 0,		
		SMK = 1,					
		KPAY = 2,	
		ASIAPAY = 3,
		SAMSUNG_PLASMA = 4,
		UNICOM_VAC = 5,		
		CM = 6,			
		MMPay = 7,	
		/// <summary>
		/// Chooses between the Unicom and MM plugins by SIM card. The choice is made once in the
		/// STOP step and again at each purchase.
		/// </summary>
		MMPAY_UNICOM_VAC = 8,
		EGAME = 9,
	}
	
	/// <summary>
	/// Selects the plugin used for init, the availability check and each purchase. Callbacks from
	/// every plugin are still accepted, because Start subscribes all of them.
	/// </summary>
	public AndroidPayMethod androidPayMethod = AndroidPayMethod.GOOGLE_MARKET;
	
	/// <summary>
	/// Set once the single SMK availability recheck from FAILED_END has been used. Nothing resets
	/// it, so each instance gets one retry.
	/// </summary>
	private bool recheckedSMKExist;

	/// <summary>
	/// Counts validation retries after an SMK pay success. A new pay success resets it to 0, and it
	/// is compared with VALIDATE_PAY_TRY.
	/// </summary>
	private int validateTryCount = 0;

	/// <summary>
	/// Order and transaction numbers from the last SMK pay success, kept until Update's
	/// VALIDATE_PURCHASE case sends the delayed validatePaid call.
	/// </summary>
	private SMKPlugin.FrontPayResult frontPayResult;

	//------------------------------------------------------------------------------------------------------------
	
	private const float VALIDATE_PAY_RESULT_DELAY = 9f;	 //当收到支付成功回调之后，要延时一段时间再去验证订单，才能保证获取到是否成功的标识
	
	/// <summary>
	/// This float is compared with the int counter. With 3, the first three rejections retry and
	/// the fourth ends the purchase, so validatePaid is sent at most four times.
	/// </summary>
	private const float VALIDATE_PAY_TRY = 3f; //验证订单失败后，最大再请求服务器进行验证的次数	
	
	/// <summary>
	/// Same one-shot recheck flag as recheckedSMKExist, for KPAY.
	/// </summary>
	private bool recheckedKPayExist;
					
	#endregion
	
	//------------------------------------------------------------------------------------------------------------
	
	private enum ShopStepEnum {
		/// <summary>
		/// These are resting states. STOP waits CONNECT_SERVER_DELAY and then starts init, while
		/// UNAVAILABLE and FAILED_END do nothing in Update until a public request arrives.
		/// </summary>
		STOP,
		UNAVAILABLE,			
		FAILED_END,

		/// <summary>
		/// WAIT_ states are left only through billingSupportedEvent, and each FINISH_ state is
		/// consumed by the next Update.
		/// </summary>
		WAIT_INIT,	                            
		FINISH_INIT,	                        
		
		WAIT_BILLING_AVAILABLE,   
		FINISH_BILLING_AVAILABLE,	            
		
		WAIT_PRODUCT_LIST,                      
		FINISH_PRODUCT_LIST,	                

		WAIT_VALIDATE_STORED_RECEIPT,	        
		FINISH_VALIDATE_STORED_RECEIPT,	        
	
		/// <summary>
		/// The only state in which purchases, restores and queued requests are started.
		/// </summary>
		IDLE,	
		
		WAIT_RESTORE_TRANSACTION,               
		FINISH_RESTORE_TRANSACTION,	           
	
		/// <summary>
		/// SMK purchases go from WAIT_PURCHASE to VALIDATE_PURCHASE (a delay), then to
		/// WAIT_VALIDATE_PURCHASE, and may loop back. Other plugins go straight from WAIT_PURCHASE
		/// to FINISH_PURCHASE.
		/// </summary>
		WAIT_PURCHASE,                 
		VALIDATE_PURCHASE,	                    
		WAIT_VALIDATE_PURCHASE,
		FINISH_PURCHASE,	                   

		WAIT_VALIDATE_NEW_RECEIPT,	            
		FINISH_VALIDATE_NEW_RECEIPT,	            
	}

	//game
	private const float CONNECT_SERVER_DELAY = 3f;


	/// <summary>
	/// Result of the init step. FINISH_INIT reads it to choose between FAILED_END and the
	/// availability check.
	/// </summary>
	private bool initTest;	            
	/// <summary>
	/// Result of the availability check; when it is already true, FINISH_INIT skips the check.
	/// Stopping from IDLE clears both flags, so a restart repeats both steps.
	/// </summary>
	private bool canMakePayments;
	
	/// <summary>
	/// Seed values copied in Start. No member of this class sets them, so each new instance starts
	/// with both flags false.
	/// </summary>
	private static bool gInitTest = false;
	private static bool gCanMakePayments = false;
	
	/// <summary>
	/// Also passed to AsiaPayPlugin.init.
	/// </summary>
	public static string gameIdentifier = "com.albelix.armorslays2.chs";

	/// <summary>
	/// Computed once at type initialisation from the initial gameIdentifier, so assigning
	/// gameIdentifier later leaves it unchanged.
	/// </summary>
	public static string productPrefix = gameIdentifier+".";
	
	/// <summary>
	/// shopStepTime is reset on every transition. It marks the start of the current step for the
	/// STOP delay, the SMK validation delay and the 120-second IDLE timeout.
	/// </summary>
	private ShopStepEnum shopStep;					    
	private float shopStepTime;	                
	
	/// <summary>
	/// A restore requested while UNAVAILABLE. IDLE runs it only after the purchase queue is empty,
	/// and a failed init or unavailable billing clears it.
	/// </summary>
	private bool restoreTransaction;
	
	/// <summary>
	/// Purchase identifiers and the "!STOP!" marker waiting for IDLE, processed first in, first
	/// out, one entry per IDLE frame. The list is created in Start, so MsgRequestPurchase and
	/// MsgStopBillingService rely on Start having run.
	/// </summary>
	private List<string> delayPurchaseQueue;
	
	/// <summary>
	/// Rolling on-screen log of at most MAX_RESULT_LIST lines, each cut to MAX_LINE_LENGTH, joined
	/// into concatLogMessage and shown for 10 seconds after the last LogMessage.
	/// </summary>
	private List<string> logMessageList;
	private string concatLogMessage;
	private float lastLogMessageTime;
	
	private const int MAX_RESULT_LIST = 3;
	private const int MAX_LINE_LENGTH = 60;
	/// <summary>
	/// The reference layout in which logMessageLRRect is expressed; getGUIRect fits this aspect
	/// ratio into the screen.
	/// </summary>
	private const int BASE_GUI_WIDTH = 640;
	private const int BASE_GUI_HEIGHT = 960;
	
	/// <summary>
	/// Given in 640x960 layout units. Only x and y are scaled, and y marks the label's bottom edge
	/// because OnGUI subtracts the height.
	/// </summary>
	public Rect logMessageLRRect = new Rect(5f, 955f, 600f, 54f);
	
	/// <summary>
	/// The single live manager, set in Awake and cleared in OnDestroy.
	/// </summary>
	private static ItemMallManager _instance;
	
	/// <summary>
	/// Static, so CM and EGAME init run once per process even if the manager is recreated.
	/// </summary>
	private static bool _initedOnce = false;
	//============================================================================================================
	
	#region C# encrypt string
	
	private string encAndroidKey = "ENCODED_ANDROID_LICENSE_KEY";
	/// <summary>
	/// Number of key characters rebuilt in the STOP step, one for each index i, read from
	/// encAndroidKey at index i^13.
	/// </summary>
	private int androidKeyLen = 392;
	
	// setup game information and product identifiers for sale
	private string gameName = "Armorslays 2";
	/// <summary>
	/// Passed with gameName to SMKPlugin.init.
	/// </summary>
	private string senderId = "YOUR_SMK_SENDER_ID";
	/// <summary>
	/// Passed to PlasmaPlugin.init together with the product count.
	/// </summary>
	private string itemGroupId = "YOUR_ITEM_GROUP_ID";//CP申请注册的ItemGroupID，由沙盒后台的CP业务-游戏名称查询来
	/// <summary>
	/// Matched by index with requestProductTitle and requestProductIsConsumable. An empty list
	/// keeps Update in STOP forever, and isValidProduct then rejects every purchase.
	/// </summary>
	private string[] requestProductIdentifiers = new string[] {
		"com.albelix.armorslays2.chs.money150000","com.albelix.armorslays2.chs.enegy15","com.albelix.armorslays2.chs.enegy10",
		"com.albelix.armorslays2.chs.moneyenegy","com.albelix.armorslays2.chs.unlockstage",
		};
	private string[] requestProductTitle = new string[] { 
		"$150000", "Energy 15", "Energy 10",
		"Energy Money", "unlock stage",
		};
	/// <summary>
	/// isProductIdentifierConsumable also returns false for ids that are not listed.
	/// </summary>
	private bool[] requestProductIsConsumable = new bool[]{true,true,true,true,false};

	#endregion
	//============================================================================================================
	
	void Awake ()
	{

		// A second manager destroys its own GameObject, so _instance stays the first one, which
		// survives scene loads.
		if (_instance != null) {
			Destroy (gameObject);
			return;
		}
		
		_instance = this;
		DontDestroyOnLoad (this);
		useGUILayout = false;
	
	}
	
	void OnDestroy ()
	{
		// A duplicate destroyed in Awake never became _instance, so it leaves the live manager's
		// subscriptions in place.
		if (_instance == this) {
			removeHandler ();
			_instance = null;
		}
	}

	/// <summary>
	/// Returns null before the first Awake and after the live manager is destroyed.
	/// </summary>
	public static ItemMallManager Instance ()
	{
		return _instance;
	}

	

	// Use this for initialization
	void Start ()
	{	
    	// Handlers for every plugin are attached regardless of androidPayMethod. For example, the
    	// SMK, KPAY, Plasma and MMPay availability results all reach billingSupportedEvent.
    	IABAndroidManager.billingSupportedEvent += new IABAndroidManager.IABAndroidBillingSupportedDelegate(billingSupportedEvent);
        IABAndroidManager.purchaseSucceededEvent += new IABAndroidManager.IABAndroidPurchaseDelegate(purchaseSuccessful);
        IABAndroidManager.purchaseCancelledEvent += new IABAndroidManager.IABAndroidPurchaseDelegate(purchaseCancelled);
        IABAndroidManager.purchaseRefundedEvent += new IABAndroidManager.IABAndroidPurchaseDelegate(purchaseRefunded);
        IABAndroidManager.purchaseFailedEvent += new IABAndroidManager.IABAndroidPurchaseDelegate(purchaseFailed);
        IABAndroidManager.transactionsRestoredEvent += new IABAndroidManager.IABAndroidEmptyDelegate(restoreTransactionsFinished);
        IABAndroidManager.transactionRestoreFailedEvent += new IABAndroidManager.IABAndroidErrorDelegate(restoreTransactionsFailed);
		
		SMKPluginMsgManager.checkSMKExistDelegateEvent += new SMKPluginMsgManager.ParamCheckSMKExistDelegate (billingSupportedEvent);
		SMKPluginMsgManager.payFailedDelegateEvent += new SMKPluginMsgManager.ParamPayFailedDelegate (purchaseFailed);
		SMKPluginMsgManager.paySucceededDelegateEvent += new SMKPluginMsgManager.ParamPaySucceededDelegate (paySucceededEvent);
        SMKPluginMsgManager.validatePaidDelegateEvent += new SMKPluginMsgManager.ParamValidatePaidDelegate(validatePaidDelegateEvent);
		// SMK's duplicate-payment report counts as a success directly, skipping the delayed
		// validation.
		SMKPluginMsgManager.duplicatePaidDelegateEvent += new SMKPluginMsgManager.ParamDuplicatePaidDelegate (purchaseSuccessful);				

		KPayPluginMsgManager.checkKPayExistEvent += new KPayPluginMsgManager.OnCheckKPayExistDelegate (billingSupportedEvent);
		KPayPluginMsgManager.paySuccessfulEvent += new KPayPluginMsgManager.OnPaySuccessfulDelegate (purchaseSuccessful);
		KPayPluginMsgManager.payFailedEvent += new KPayPluginMsgManager.OnPayFailedDelegate (purchaseFailed);
		
		AsiaPayPluginMsgManager.purchaseCancelledEvent+=new AsiaPayPluginMsgManager.OnPurchaseCancelledDelegate(purchaseCancelled);
		AsiaPayPluginMsgManager.purchaseSuccessfulEvent+=new AsiaPayPluginMsgManager.OnPurchaseSuccessfulDelegate(purchaseSuccessful);
		AsiaPayPluginMsgManager.purchaseFailedEvent+=new AsiaPayPluginMsgManager.OnPurchaseFailedDelegate(purchaseFailed);
		
		PlasmaPluginMsgManager.checkPlasmaExistEvent += new PlasmaPluginMsgManager.OnCheckPlasmaExistDelegate(billingSupportedEvent);
		PlasmaPluginMsgManager.payCancelledEvent += new PlasmaPluginMsgManager.OnPurchaseCancelledDelegate(purchaseCancelled);
		PlasmaPluginMsgManager.paySuccessfulEvent += new PlasmaPluginMsgManager.OnPurchaseSuccessfulDelegate(purchaseSuccessful);
		PlasmaPluginMsgManager.payFailedEvent += new PlasmaPluginMsgManager.OnPurchaseFailedDelegate(purchaseFailed);
		
		UnicomVACPluginMsgManager.purchaseOKEvent += new UnicomVACPluginMsgManager.ParamPurchaseOKDelegate(purchaseSuccessful);
		UnicomVACPluginMsgManager.purchaseFailEvent += new UnicomVACPluginMsgManager.ParamPurchaseFailDelegate(purchaseFailed);
		UnicomVACPluginMsgManager.purchaseCancelEvent += new UnicomVACPluginMsgManager.ParamPurchaseCancelDelegate(purchaseCancelled);
		
		CMPluginMsgManager.purchaseOKEvent += new CMPluginMsgManager.ParamPurchaseOKDelegate(purchaseSuccessful);
		CMPluginMsgManager.purchaseFailEvent += new CMPluginMsgManager.ParamPurchaseFailDelegate(purchaseFailed);
		CMPluginMsgManager.purchaseCancelEvent += new CMPluginMsgManager.ParamPurchaseCancelDelegate(purchaseCancelled);
		
		// CM and EGAME are initialised here, once per process, rather than in Update. The music
		// setting is taken from the CM plugin.
		if (!_initedOnce && androidPayMethod == AndroidPayMethod.CM) {
			CMPlugin.init();
			GameConfig.IS_ENABLE_MUSIC = CMPlugin.isBackgroundMusicEnable();
		}
		
		EGamePluginMsgManager.purchaseOKEvent += new EGamePluginMsgManager.ParamPurchaseOKDelegate(purchaseSuccessful);
		EGamePluginMsgManager.purchaseFailEvent += new EGamePluginMsgManager.ParamPurchaseFailDelegate(purchaseFailed);
		EGamePluginMsgManager.purchaseCancelEvent += new EGamePluginMsgManager.ParamPurchaseCancelDelegate(purchaseCancelled);
		
		if (!_initedOnce && androidPayMethod == AndroidPayMethod.EGAME) {
			EGamePlugin.init();
		}
		
        MMPayPluginMsgManager.initEvent += new MMPayPluginMsgManager.ParamOnInitDelegate(billingSupportedEvent);
        MMPayPluginMsgManager.purchaseOKEvent += new MMPayPluginMsgManager.ParamPurchaseOKDelegate(purchaseSuccessful);
        MMPayPluginMsgManager.purchaseFailEvent += new MMPayPluginMsgManager.ParamPurchaseFailDelegate(purchaseFailed);
        MMPayPluginMsgManager.purchaseCancelEvent += new MMPayPluginMsgManager.ParamPurchaseCancelDelegate(purchaseCancelled);
      
        initTest = false;
	    // Starting UNAVAILABLE means Update does nothing until MsgRequestPurchase or
	    // MsgRestoreCompleteTransaction moves the state to STOP.
	    shopStep = ShopStepEnum.UNAVAILABLE;
        initTest = gInitTest;
        canMakePayments = gCanMakePayments;


		shopStepTime = Time.realtimeSinceStartup;
		lastLogMessageTime = Time.realtimeSinceStartup;
	    delayPurchaseQueue = new List<string>();    
		_initedOnce = true;
	}
	
	/// <summary>
	/// Unsubscribing with new delegate instances works because delegates compare equal when their
	/// target and method match. This list must mirror Start's so that no static event keeps a
	/// destroyed manager.
	/// </summary>
	private void removeHandler ()
	{
		IABAndroidManager.billingSupportedEvent -= new IABAndroidManager.IABAndroidBillingSupportedDelegate(billingSupportedEvent);
        IABAndroidManager.purchaseSucceededEvent -= new IABAndroidManager.IABAndroidPurchaseDelegate(purchaseSuccessful);
        IABAndroidManager.purchaseCancelledEvent -= new IABAndroidManager.IABAndroidPurchaseDelegate(purchaseCancelled);
        IABAndroidManager.purchaseRefundedEvent -= new IABAndroidManager.IABAndroidPurchaseDelegate(purchaseRefunded);
        IABAndroidManager.purchaseFailedEvent -= new IABAndroidManager.IABAndroidPurchaseDelegate(purchaseFailed);
        IABAndroidManager.transactionsRestoredEvent -= new IABAndroidManager.IABAndroidEmptyDelegate(restoreTransactionsFinished);
        IABAndroidManager.transactionRestoreFailedEvent -= new IABAndroidManager.IABAndroidErrorDelegate(restoreTransactionsFailed);		

		SMKPluginMsgManager.checkSMKExistDelegateEvent -= new SMKPluginMsgManager.ParamCheckSMKExistDelegate(billingSupportedEvent);
		SMKPluginMsgManager.payFailedDelegateEvent -= new SMKPluginMsgManager.ParamPayFailedDelegate (purchaseFailed);
		SMKPluginMsgManager.paySucceededDelegateEvent -= new SMKPluginMsgManager.ParamPaySucceededDelegate(paySucceededEvent);
        SMKPluginMsgManager.validatePaidDelegateEvent -= new SMKPluginMsgManager.ParamValidatePaidDelegate(validatePaidDelegateEvent);
		SMKPluginMsgManager.duplicatePaidDelegateEvent -= new SMKPluginMsgManager.ParamDuplicatePaidDelegate (purchaseSuccessful);
		
		KPayPluginMsgManager.checkKPayExistEvent -= new KPayPluginMsgManager.OnCheckKPayExistDelegate (billingSupportedEvent);
		KPayPluginMsgManager.paySuccessfulEvent -= new KPayPluginMsgManager.OnPaySuccessfulDelegate (purchaseSuccessful);
		KPayPluginMsgManager.payFailedEvent -= new KPayPluginMsgManager.OnPayFailedDelegate (purchaseFailed);
		
		AsiaPayPluginMsgManager.purchaseCancelledEvent-=new AsiaPayPluginMsgManager.OnPurchaseCancelledDelegate(purchaseCancelled);
		AsiaPayPluginMsgManager.purchaseSuccessfulEvent-=new AsiaPayPluginMsgManager.OnPurchaseSuccessfulDelegate(purchaseSuccessful);
		AsiaPayPluginMsgManager.purchaseFailedEvent-=new AsiaPayPluginMsgManager.OnPurchaseFailedDelegate(purchaseFailed);
		
		PlasmaPluginMsgManager.checkPlasmaExistEvent -= new PlasmaPluginMsgManager.OnCheckPlasmaExistDelegate(billingSupportedEvent);
		PlasmaPluginMsgManager.payCancelledEvent -= new PlasmaPluginMsgManager.OnPurchaseCancelledDelegate(purchaseCancelled);
		PlasmaPluginMsgManager.paySuccessfulEvent -= new PlasmaPluginMsgManager.OnPurchaseSuccessfulDelegate(purchaseSuccessful);
		PlasmaPluginMsgManager.payFailedEvent -= new PlasmaPluginMsgManager.OnPurchaseFailedDelegate(purchaseFailed);		
		
		UnicomVACPluginMsgManager.purchaseOKEvent -= new UnicomVACPluginMsgManager.ParamPurchaseOKDelegate(purchaseSuccessful);
		UnicomVACPluginMsgManager.purchaseFailEvent -= new UnicomVACPluginMsgManager.ParamPurchaseFailDelegate(purchaseFailed);
		UnicomVACPluginMsgManager.purchaseCancelEvent -= new UnicomVACPluginMsgManager.ParamPurchaseCancelDelegate(purchaseCancelled);
		
		CMPluginMsgManager.purchaseOKEvent -= new CMPluginMsgManager.ParamPurchaseOKDelegate(purchaseSuccessful);
		CMPluginMsgManager.purchaseFailEvent -= new CMPluginMsgManager.ParamPurchaseFailDelegate(purchaseFailed);
		CMPluginMsgManager.purchaseCancelEvent -= new CMPluginMsgManager.ParamPurchaseCancelDelegate(purchaseCancelled);
		
		EGamePluginMsgManager.purchaseOKEvent -= new EGamePluginMsgManager.ParamPurchaseOKDelegate(purchaseSuccessful);
		EGamePluginMsgManager.purchaseFailEvent -= new EGamePluginMsgManager.ParamPurchaseFailDelegate(purchaseFailed);
		EGamePluginMsgManager.purchaseCancelEvent -= new EGamePluginMsgManager.ParamPurchaseCancelDelegate(purchaseCancelled);
        MMPayPluginMsgManager.initEvent -= new MMPayPluginMsgManager.ParamOnInitDelegate(billingSupportedEvent);
        MMPayPluginMsgManager.purchaseOKEvent -= new MMPayPluginMsgManager.ParamPurchaseOKDelegate(purchaseSuccessful);
        MMPayPluginMsgManager.purchaseFailEvent -= new MMPayPluginMsgManager.ParamPurchaseFailDelegate(purchaseFailed);
        MMPayPluginMsgManager.purchaseCancelEvent -= new MMPayPluginMsgManager.ParamPurchaseCancelDelegate(purchaseCancelled);
	}
	
	void Update ()
	{
		// Each case advances at most one step per frame. States not listed here are left only
		// through callbacks or public calls.
		switch (shopStep) {
			case ShopStepEnum.STOP:
				// A cached successful init skips both the delay and the plugin init.
				if (initTest) {
					shopStep = ShopStepEnum.FINISH_INIT;
					shopStepTime = Time.realtimeSinceStartup;
				} else if (Time.realtimeSinceStartup > shopStepTime + CONNECT_SERVER_DELAY) {
					if (requestProductIdentifiers.Length > 0) {
						// WAIT_INIT is set before calling the plugin because several branches
						// below report support synchronously through billingSupportedEvent, which
						// acts only in WAIT_INIT.
						shopStep = ShopStepEnum.WAIT_INIT;
						shopStepTime = Time.realtimeSinceStartup;
                        LogMessage("starting In App Billing");
						
						if (androidPayMethod == AndroidPayMethod.GOOGLE_MARKET) {
							char[] androidKey = new char[androidKeyLen];
							for (int i = 0; i < androidKeyLen; ++i) {
								// Each character is read from the permuted position i^13 and XORed
								// with 5; for example, i = 0 reads index 13 and i = 13 reads index
								// 0.
								androidKey[i] = (char)(encAndroidKey[i^13]^5);
							}
							string androidKeyStr = new string(androidKey);
							IABAndroid.init(androidKeyStr);		
						}
						else {
							if (androidPayMethod == AndroidPayMethod.SMK) {
								SMKPlugin.init(gameName, senderId);
							}
							if (androidPayMethod == AndroidPayMethod.KPAY) {
								KPayPlugin.init();
							}
							if (androidPayMethod == AndroidPayMethod.ASIAPAY) {
								AsiaPayPlugin.init(gameIdentifier);
								// These methods report support immediately, so the state becomes
								// FINISH_INIT within this same call.
								billingSupportedEvent(true);
							}
							if (androidPayMethod == AndroidPayMethod.SAMSUNG_PLASMA) {
								PlasmaPlugin.init(itemGroupId,requestProductIdentifiers.Length);
								billingSupportedEvent(true);
							}
							if (androidPayMethod == AndroidPayMethod.UNICOM_VAC) {
								UnicomVACPlugin.init();
								billingSupportedEvent(true);			
							}
							if (androidPayMethod == AndroidPayMethod.CM) {
								billingSupportedEvent(true);
							}
							if (androidPayMethod == AndroidPayMethod.EGAME) {
								billingSupportedEvent(true);
							}
							if (androidPayMethod == AndroidPayMethod.MMPay) {
								MMPayPlugin.init("YOUR_MM_APP_ID", "YOUR_MM_APP_KEY");
							}
                            if (androidPayMethod == AndroidPayMethod.MMPAY_UNICOM_VAC)
                            {
                                // The same SIM check is repeated in MsgRequestPurchase to pick the
                                // plugin that performs the purchase.
                                if (UnitySimCard.isUnicomCard())
                                {
                                    UnicomVACPlugin.init();
                                    billingSupportedEvent(true);
                                }
                                else
                                {
                                    MMPayPlugin.init("YOUR_MM_APP_ID", "YOUR_MM_APP_KEY");
                                }
                            }
						}				
					}
				}
				break;
			case ShopStepEnum.FINISH_INIT:
				// Init failure ends in FAILED_END: queued purchases and any pending restore are
				// dropped. Only the SMK and KPAY rechecks in MsgRequestPurchase leave that state.
				if (!initTest) {
					shopStep = ShopStepEnum.FAILED_END;
					shopStepTime = Time.realtimeSinceStartup;
	                LogMessage("In app billing not supported");	                
	                delayPurchaseQueue.Clear();    
	                restoreTransaction = false;
				} else {
					LogMessage("In app billing supported");
					if (canMakePayments) {
	                    shopStep = ShopStepEnum.FINISH_BILLING_AVAILABLE;
	                    shopStepTime = Time.realtimeSinceStartup;
	                } else {
	                    // The state is set before the checks because most branches answer
	                    // synchronously through billingSupportedEvent, which records
	                    // canMakePayments only in WAIT_BILLING_AVAILABLE.
	                    shopStep = ShopStepEnum.WAIT_BILLING_AVAILABLE;
	                    shopStepTime = Time.realtimeSinceStartup;   	
                        LogMessage("start connecting to In app billing server");
						
						if (androidPayMethod == AndroidPayMethod.GOOGLE_MARKET) {
							IABAndroid.startCheckBillingAvailableRequest();
						}
						else {
							if (androidPayMethod == AndroidPayMethod.SMK) {
								SMKPlugin.checkSMKExist();
							}
							if (androidPayMethod == AndroidPayMethod.KPAY) {
								KPayPlugin.isKPayExist();
							}
							if (androidPayMethod == AndroidPayMethod.ASIAPAY) {
								billingSupportedEvent(true);
							}
							if (androidPayMethod == AndroidPayMethod.SAMSUNG_PLASMA) {
								PlasmaPlugin.isPlasmaExist();
							}
							if (androidPayMethod == AndroidPayMethod.UNICOM_VAC) {
								billingSupportedEvent(true);
							}
							if (androidPayMethod == AndroidPayMethod.CM) {
								billingSupportedEvent(true);
							}
							if (androidPayMethod == AndroidPayMethod.EGAME) {
								billingSupportedEvent(true);
							}
							if (androidPayMethod == AndroidPayMethod.MMPay) {
								billingSupportedEvent(true);
							}
                            if (androidPayMethod == AndroidPayMethod.MMPAY_UNICOM_VAC) {
                                billingSupportedEvent(true);
                            }
						}		                         	                       	
	                } 
				}
				break;
			case ShopStepEnum.FINISH_BILLING_AVAILABLE: 
				// Unavailable billing drops queued work but can be retried, since from UNAVAILABLE
				// the next request restarts at STOP.
				if (!canMakePayments) {
					shopStep = ShopStepEnum.UNAVAILABLE;
					shopStepTime = Time.realtimeSinceStartup;
	                LogMessage("In app billing currently not available");	                
	                delayPurchaseQueue.Clear();    
	                restoreTransaction = false;
					
				} else {
					shopStep = ShopStepEnum.IDLE; 
					shopStepTime = Time.realtimeSinceStartup;
	                LogMessage("In app billing server is connected");	                                    
				}
				break;
			case ShopStepEnum.VALIDATE_PURCHASE:
				// Waits 9 s after the pay success, or after the last rejected validation, before
				// asking SMK.
				if (Time.realtimeSinceStartup > shopStepTime + VALIDATE_PAY_RESULT_DELAY) {
					shopStep = ShopStepEnum.WAIT_VALIDATE_PURCHASE;
	                shopStepTime = Time.realtimeSinceStartup;        
					LogMessage ("validating purchased status");
					
					// The answer arrives in validatePaidDelegateEvent, which acts only in
					// WAIT_VALIDATE_PURCHASE.
					SMKPlugin.validatePaid(frontPayResult.orderNo, frontPayResult.transNo,frontPayResult.productIdentifier);
				}
				break;
			case ShopStepEnum.FINISH_RESTORE_TRANSACTION:
				shopStep = ShopStepEnum.IDLE;
				shopStepTime = Time.realtimeSinceStartup;
				break;
			case ShopStepEnum.FINISH_PURCHASE:
				shopStep = ShopStepEnum.IDLE;
				shopStepTime = Time.realtimeSinceStartup;
				break;
			case ShopStepEnum.IDLE:
				// Takes one queued entry per frame. A purchase moves the state off IDLE, so later
				// entries wait until it finishes.
				if (delayPurchaseQueue.Count > 0) {
					string productId = delayPurchaseQueue[0];
					delayPurchaseQueue.RemoveAt(0);
					// Marker queued by MsgStopBillingService when the stop was requested during a
					// busy state.
					if (productId.Equals("!STOP!")) {
						MsgStopBillingService();
					} else {
						MsgRequestPurchase(productId);                                        
					}
				} else if (restoreTransaction) {
					restoreTransaction = false;
					MsgRestoreCompleteTransaction();                    
				} else if (Time.realtimeSinceStartup - shopStepTime > 120) {        	
					MsgStopBillingService(); //long period of time no action     
				}
				break;
		}
	}

	public void OnGUI ()
	{
		// Draws only while messages exist, and only for 10 s after the latest LogMessage.
		if (!string.IsNullOrEmpty (concatLogMessage) && Time.realtimeSinceStartup - lastLogMessageTime < 10) {
			Rect guiRect = getGUIRect ();
			GUI.BeginGroup (guiRect);
	        Rect rect = ScaleRectLeftTop (logMessageLRRect, guiRect);
			// Shifting up by the height makes the scaled y the label's bottom edge. In a 1080x1620
			// area, y 955 scales to 1611.5625 and the label starts at 1557.5625.
			rect.y -= rect.height;			
            GUI.Label(rect, concatLogMessage);
			GUI.EndGroup ();
        }		
	}
	
	/// <summary>
	/// True only in IDLE; GetShopIdle also counts the resting states.
	/// </summary>
	public bool IsIdle ()
	{
		return shopStep == ShopStepEnum.IDLE;
	}

	public void LogMessage (string logStr)
	{                
        if (logMessageList == null) {
            logMessageList = new List<string>();
        }
		// Drops the oldest line first, so at most three lines are shown.
		if (logMessageList.Count >= MAX_RESULT_LIST) {
			logMessageList.RemoveAt (0);
		}
		// Lines of 60 or more characters keep only their first 60; a 75-character line loses its
		// last 15.
		if (logStr.Length < MAX_LINE_LENGTH) {			
			logMessageList.Add (logStr);	
		} else {
			logMessageList.Add (logStr.Remove (MAX_LINE_LENGTH));	
		}
		concatLogMessage = string.Join ("\n", logMessageList.ToArray ());
		lastLogMessageTime = Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// Returns the title at the matching index of requestProductTitle, and unknown ids come back
	/// unchanged. productIdentifier must not be null, since Equals is called on it.
	/// </summary>
	public string translateProductTitle (string productIdentifier)
	{
		for (int i = 0; i < requestProductIdentifiers.Length; ++i) {
			if (productIdentifier.Equals(requestProductIdentifiers[i])) {
				return requestProductTitle[i];
			}
		}
		return productIdentifier;
	}
	
	/// <summary>
	/// Exact, case-sensitive linear match. MsgRequestPurchase uses it to refuse unknown ids in
	/// IDLE.
	/// </summary>
	public bool isValidProduct (string productIdentifier)
	{
		for (int i = 0; i < requestProductIdentifiers.Length; ++i) {
			if (productIdentifier.Equals(requestProductIdentifiers[i])) {
				return true;
			}
		}
		return false;
	}
	
	public bool isProductIdentifierConsumable (string productIdentifier) {
		// Stops at the shorter of the two arrays, so an id beyond the end of
		// requestProductIsConsumable reports false, just like an unknown id.
		for (int i = 0; i < requestProductIdentifiers.Length && i < requestProductIsConsumable.Length; ++i) {
			if (productIdentifier.Equals(requestProductIdentifiers[i])) {
				return requestProductIsConsumable[i];
			}
		}
		return false;
	}
	
	/// <summary>
	/// The outcome depends on shopStep. UNAVAILABLE restarts and queues the product, FAILED_END
	/// tries one recheck per plugin, IDLE buys, and any other state logs and drops the request.
	/// </summary>
	public void MsgRequestPurchase (string productIdentifier)
	{
		if (GameConfig.DISABLE_PURCHASE) {
			Debug.Log ("DISABLE_PURCHASE");
			return;
		}
		// Debug and auto-purchase modes report success at once without any plugin. shopStep
		// changes only if it happens to be WAIT_PURCHASE.
		if (GameConfig.IS_DEBUG_MODE || GameConfig.AUTO_PURCHASED) {
			Debug.Log ("tmp testing");
			purchaseSuccessful (productIdentifier);
			return;
		}
		
		if (shopStep == ShopStepEnum.UNAVAILABLE) {
			shopStep = ShopStepEnum.STOP;
			// Backdating lets the STOP case start init on the next frame instead of after 3 s. The
			// product is bought once IDLE is reached.
			shopStepTime = Time.realtimeSinceStartup - CONNECT_SERVER_DELAY;
            delayPurchaseQueue.Add(productIdentifier);
		} else if (shopStep == ShopStepEnum.FAILED_END) {
			bool tried = false;
			// Only SMK and KPAY get a retry from FAILED_END. The product is not queued, so it must
			// be requested again after the recheck reaches IDLE.
			if (androidPayMethod == AndroidPayMethod.SMK && !recheckedSMKExist) {
				recheckedSMKExist = true;
				shopStep = ShopStepEnum.WAIT_BILLING_AVAILABLE;
                    shopStepTime = Time.realtimeSinceStartup;
                LogMessage("try reconnecting to In app billing server");
				SMKPlugin.checkSMKExist();
				tried = true;
			}

			if (androidPayMethod == AndroidPayMethod.KPAY && !recheckedKPayExist) {
				recheckedKPayExist = true;
				shopStep = ShopStepEnum.WAIT_BILLING_AVAILABLE;
                    shopStepTime = Time.realtimeSinceStartup;
                LogMessage("try reconnecting to In app billing server");
				KPayPlugin.isKPayExist();
				tried = true;
			}		
			
			if(!tried) {
				LogMessage("products are not available for sale");
			}
        } else if (shopStep == ShopStepEnum.IDLE) {
            if (!isValidProduct(productIdentifier)) {
                LogMessage("product is not available for sale");
            } else {
                LogMessage("purchasing " + translateProductTitle(productIdentifier) + " ...");
                // Entered before the plugin call, so synchronous success, failure or cancel
                // callbacks find WAIT_PURCHASE and move to FINISH_PURCHASE.
                shopStep = ShopStepEnum.WAIT_PURCHASE;
                shopStepTime = Time.realtimeSinceStartup;
				
				if (androidPayMethod == AndroidPayMethod.GOOGLE_MARKET) {
					IABAndroid.purchaseProduct(productIdentifier);
				} else {
					if (androidPayMethod == AndroidPayMethod.SMK) {
						SMKPlugin.pay(productIdentifier);
					}		
					
					if (androidPayMethod == AndroidPayMethod.KPAY) {
						KPayPlugin.pay(productIdentifier);
					}
					
					if (androidPayMethod == AndroidPayMethod.ASIAPAY) {
						AsiaPayPlugin.pay(productIdentifier);
					}
					if (androidPayMethod == AndroidPayMethod.SAMSUNG_PLASMA) {
						PlasmaPlugin.pay(productIdentifier);
					}
					if (androidPayMethod == AndroidPayMethod.UNICOM_VAC) {
						UnicomVACPlugin.purchase(productIdentifier);
					}
					if (androidPayMethod == AndroidPayMethod.CM) {
						CMPlugin.purchase(productIdentifier);
					}
					if (androidPayMethod == AndroidPayMethod.EGAME) {
						EGamePlugin.purchase(productIdentifier);
					}
					if (androidPayMethod == AndroidPayMethod.MMPay) {
                        MMPayPlugin.purchase(productIdentifier);
					}
                    if (androidPayMethod == AndroidPayMethod.MMPAY_UNICOM_VAC)
                    {
                        if (UnitySimCard.isUnicomCard())
                        {
                            UnicomVACPlugin.purchase(productIdentifier);
                        }
                        else
                        {
                            MMPayPlugin.purchase(productIdentifier);
                        }
                    }
				}
            }            
        } else if (shopStep == ShopStepEnum.STOP && !canMakePayments) {
            LogMessage("cannot make payment");
		} else {
            LogMessage("busy connecting to server, please try again later");
        }        
	}
	
	/// <summary>
	/// Stops only from IDLE. Resting states ignore the call, and busy states defer it by queueing
	/// "!STOP!" for the next IDLE frame.
	/// </summary>
	public void MsgStopBillingService ()
	{   
	
	    switch (shopStep) 
	    {
	    case ShopStepEnum.STOP:
	    case ShopStepEnum.UNAVAILABLE:
	    case ShopStepEnum.FAILED_END:
	        break;
	    case ShopStepEnum.IDLE:				
	        shopStep = ShopStepEnum.UNAVAILABLE;
	        shopStepTime = Time.realtimeSinceStartup;
	        
			// Only the GOOGLE_MARKET service is stopped explicitly; other methods just reset the
			// flags.
			if (androidPayMethod == AndroidPayMethod.GOOGLE_MARKET) {
	        LogMessage("end In App Billing");
			IABAndroid.stopBillingService ();
			}
				
	        // Clearing both flags makes the next restart repeat init and the availability check
	        // instead of skipping them.
	        canMakePayments = false;
	        initTest = false;
	        break;
	    default:
	        delayPurchaseQueue.Add("!STOP!");
	        break;
	    }
	}

	/// <summary>
	/// Shared availability callback for every plugin and for the synchronous calls in Update.
	/// Outside the two wait states it only logs, so repeated calls cannot move the state machine.
	/// </summary>
	private void billingSupportedEvent (bool isSupported)
	{
        if (shopStep == ShopStepEnum.WAIT_INIT)
        {
            initTest = isSupported;
            shopStep = ShopStepEnum.FINISH_INIT;
            shopStepTime = Time.realtimeSinceStartup;
        }
        else if (shopStep == ShopStepEnum.WAIT_BILLING_AVAILABLE)
        {
            canMakePayments = isSupported;
            shopStep = ShopStepEnum.FINISH_BILLING_AVAILABLE;
            shopStepTime = Time.realtimeSinceStartup;
        }
        else
        {
            LogMessage("billingSupportedEvent " + isSupported);
        }
	}
	//------------------------------------------------------
	private void purchaseFailed (string error)
	{
		// The failure is always forwarded to the game. The state moves only when a purchase is
		// pending, so failures reported during validation retries also reach subscribers.
		LogMessage ("purchase failed: " + error);
		if (shopStep == ShopStepEnum.WAIT_PURCHASE) {
				shopStep = ShopStepEnum.FINISH_PURCHASE;
				shopStepTime = Time.realtimeSinceStartup;
		}
		

		if (_msgProductPurchasFailedEvent != null) {
			_msgProductPurchasFailedEvent (error); 
		}
	}
	
	//------------------------------------------------------

	private void purchaseCancelled (string productIdentifier)
	{
		// The product id is discarded, and subscribers receive an empty string.
		LogMessage ("purchase cancelled");
		if (shopStep == ShopStepEnum.WAIT_PURCHASE) {
				shopStep = ShopStepEnum.FINISH_PURCHASE;
				shopStepTime = Time.realtimeSinceStartup;
		}

		if (_msgProductPurchasCancelledEvent != null) {
			_msgProductPurchasCancelledEvent (string.Empty); 
		}
	}
	
	//------------------------------------------------------
	private void paySucceededEvent (SMKPlugin.FrontPayResult frontPayResult)
	{		
		// SMK only: success is not final until the server confirms it, so the result is held for
		// Update's delayed validatePaid. A report outside WAIT_PURCHASE is logged and ignored.
		LogMessage ("received purchase ok status, please wait a while");
		if (shopStep == ShopStepEnum.WAIT_PURCHASE) {
			shopStep = ShopStepEnum.VALIDATE_PURCHASE;
			shopStepTime = Time.realtimeSinceStartup;
			validateTryCount = 0;
			this.frontPayResult = frontPayResult;
		}
	}

	//------------------------------------------------------


	private void validatePaidDelegateEvent (string productIdentifier, string orderNo,string transNo, int validate)
	{
		// validate is 1 for a confirmed payment and 0 for a rejection; any nonzero value counts as
		// confirmed.
		LogMessage ("validate purchase result: " + (validate == 1));
		if (shopStep == ShopStepEnum.WAIT_VALIDATE_PURCHASE) {
			// Returning to WAIT_PURCHASE first lets purchaseFailed and purchaseSuccessful, which
			// act only in WAIT_PURCHASE, close the purchase to FINISH_PURCHASE.
			shopStep = ShopStepEnum.WAIT_PURCHASE;
			if (validate == 0) {
				if (validateTryCount >= VALIDATE_PAY_TRY) {
					purchaseFailed ("validate failed");
					validateTryCount = 0;
				} else {
					// purchaseFailed moves the state to FINISH_PURCHASE and notifies the game. The
					// state is then overwritten to VALIDATE_PURCHASE, so the 9 s wait starts
					// again.
					purchaseFailed ("validate failed, retrying, please wait");
					shopStep = ShopStepEnum.VALIDATE_PURCHASE;
					shopStepTime = Time.realtimeSinceStartup;
					validateTryCount++;
				}
			} else {
				purchaseSuccessful(productIdentifier);
			}
		}
	}
		
	private void purchaseSuccessful (string productIdentifier)
	{   
        // Always 1 here; subscribers split the payload on the comma.
        int validate = 1;		
		LogMessage (translateProductTitle (productIdentifier) + " is purchased");
		if (shopStep == ShopStepEnum.WAIT_PURCHASE) {
			shopStep = ShopStepEnum.FINISH_PURCHASE;
			shopStepTime = Time.realtimeSinceStartup;
		}
		if (_msgProductPurchasedEvent != null) {
			_msgProductPurchasedEvent(productIdentifier + "," + validate);
		}
	}
	
	//------------------------------------------------------
	private void purchaseRefunded (string productIdentifier)
	{
		// Logs and closes a pending purchase. No game event is raised for refunds.
		LogMessage ("purchase is refunded");
        if (shopStep == ShopStepEnum.WAIT_PURCHASE) {
            shopStep = ShopStepEnum.FINISH_PURCHASE;
            shopStepTime = Time.realtimeSinceStartup;
        }
	}
	
	private void restoreTransactionsFailed (string error)
	{
		// Failure and success both end in FINISH_RESTORE_TRANSACTION, which Update turns into IDLE
		// on the next frame.
		LogMessage ("restore transaction failed: " + error);
		if (shopStep == ShopStepEnum.WAIT_RESTORE_TRANSACTION) {
			shopStep = ShopStepEnum.FINISH_RESTORE_TRANSACTION;
			shopStepTime = Time.realtimeSinceStartup;
		}
	}
	private void restoreTransactionsFinished ()
	{
		LogMessage ("finish restoring transaction");
		if (shopStep == ShopStepEnum.WAIT_RESTORE_TRANSACTION) {
			shopStep = ShopStepEnum.FINISH_RESTORE_TRANSACTION;
			shopStepTime = Time.realtimeSinceStartup;
        }
	}

	public void MsgRestoreCompleteTransaction ()
	{
		// Restoring exists only for GOOGLE_MARKET; other methods return without logging. From
		// UNAVAILABLE the restore is deferred until IDLE and runs after any queued purchases.
		if (androidPayMethod != AndroidPayMethod.GOOGLE_MARKET) {
			return;
		}
		
		if (shopStep == ShopStepEnum.UNAVAILABLE) {
			shopStep = ShopStepEnum.STOP;
			shopStepTime = Time.realtimeSinceStartup - CONNECT_SERVER_DELAY;		
			restoreTransaction = true;
		} else if (shopStep == ShopStepEnum.IDLE) {
			shopStep = ShopStepEnum.WAIT_RESTORE_TRANSACTION;
			shopStepTime = Time.realtimeSinceStartup;
			LogMessage("start restoring transaction");
			IABAndroid.restoreTransactions();
		} else if (shopStep == ShopStepEnum.STOP && !canMakePayments) {
            LogMessage("cannot make payment");
		} else {
			LogMessage("busy connecting to server, please try again later");
		}
    }
    
    /// <summary>
    /// Returns the largest area with 640x960 proportions: full width at the top on tall screens,
    /// full height and centred on wide ones. On 1920x1080, width = 1080*640/960 = 720 in integer
    /// math and x = 600, while 1080x1920 gives 1080x1620 at the origin.
    /// </summary>
    private static Rect getGUIRect ()
	{
		//SCREEN ([0,0] - [640,960])
		if (Screen.width * BASE_GUI_HEIGHT <= Screen.height * BASE_GUI_WIDTH) {
			return new Rect (0f, 0f, Screen.width, Screen.width * BASE_GUI_HEIGHT / BASE_GUI_WIDTH);
		}
		float width = Screen.height * BASE_GUI_WIDTH / BASE_GUI_HEIGHT;
		return new Rect ((Screen.width - width) / 2, 0f, width, Screen.height);
	}
	
	private static Rect ScaleRectLeftTop (Rect srcRect, Rect multiRect)
	{
		// Scales position only, and width and height stay in pixels. In a 1080-wide area, x 5
		// becomes 5*1080/640 = 8.4375.
		return new Rect (srcRect.x * multiRect.width / BASE_GUI_WIDTH, srcRect.y * multiRect.height / BASE_GUI_HEIGHT, srcRect.width, srcRect.height);
	}

	

	/// <summary>
	/// True whenever no step is in progress, including the stopped and failed states.
	/// </summary>
	public bool GetShopIdle ()
	{
		switch (shopStep)
		{
		case ShopStepEnum.STOP:
		case ShopStepEnum.UNAVAILABLE:
		case ShopStepEnum.FAILED_END:
		case ShopStepEnum.IDLE:
			return true;
		}
		
		return false;
	}
	
	public bool IsWaitingPurchase(){		
		return shopStep == ShopStepEnum.WAIT_PURCHASE;
  	}

	public void OnApplicationPause (bool flag)
	{	
		// Forwards the pause state only for UNICOM_VAC, not for MMPAY_UNICOM_VAC.
		if (androidPayMethod == AndroidPayMethod.UNICOM_VAC) {
			UnicomVACPlugin.onPause(flag);
		}
	}
}

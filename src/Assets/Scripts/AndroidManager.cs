/*
 * Bridges Unity to the current Android activity for in-app purchases. Instance finds or creates
 * one persistent component. Init must run once before BuyItem, because Init fetches the activity
 * through UnityPlayer and calls the activity's own Init with a key string. BuyItem forwards an
 * item id and payload to the activity. Results come back as JSON strings to JavaCallback, which
 * logs them and, after a successful consume or purchase, sends the order data to the login server
 * as buy_cash_result. Every log line goes both into androidLog and to GameManager's log.
 */
using SimpleJSON;
using UnityEngine;

public class AndroidManager : NetworkMessageReceiver
{
	private static AndroidManager _instance;
	
	private AndroidJavaObject activity = null;
	private string androidLog = "No Log";
	
	public static AndroidManager Instance
	{
		get
		{
			// Lazy lookup: first any AndroidManager already in the scene, else a new GameObject
			// named after the type that carries a fresh component.
			if (_instance == null)
			{
				_instance = GameObject.FindObjectOfType(typeof(AndroidManager)) as AndroidManager;

				if (_instance == null)
				{
					_instance = new GameObject(typeof(AndroidManager).ToString(), typeof(AndroidManager)).GetComponent<AndroidManager>();
				}
			}
			
			return _instance;
		}
	}
	
	/// <summary>
	/// Unlike Instance it never searches or creates. _instance is set only by the Instance getter,
	/// so this returns null until Instance has been read at least once.
	/// </summary>
	public static AndroidManager SafeInstance	// use when instance on program exit condition
	{
		get
		{
			if (_instance != null)
			{
				return _instance;
			}
			
			return null;
		}
	}
	
	private bool _initialized = false;
	
	void Awake()
	{
		// Keeps the object alive across scene loads, so the activity reference and the log text
		// persist.
		DontDestroyOnLoad(gameObject);
	}
	
	public void Init()
	{
		// The flag is set before the Java calls, so a later Init does nothing even if the first
		// attempt threw.
		if (!_initialized)
		{
			_initialized = true;
			
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			// activity stays null until this line runs, and every later Call depends on it.
			activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			
			string base64EncodedPublicKey = "YOUR_BASE64_ENCODED_PUBLIC_KEY";
			
			activity.Call("Init", new object[] { base64EncodedPublicKey });
		}
	}
	
	/// <summary>
	/// Requires Init to have run; before that activity is null and the Call cannot be made.
	/// </summary>
	public void BuyItem(string strItemId, string payload)
	{
		LogLabel("Call BuyItem : " + strItemId);
		activity.Call("BuyItem", new object[] { strItemId, payload });
	}
	
	public void LogLabel(string _addlog) 
	{ 
		// Appends with no separator onto the running text, which starts as "No Log".
		androidLog += _addlog;
		GameManager.Instance.Log(_addlog, false); 
	}

	////////////////////////////////////////////////////////////////////////////////////
	/// CallBack Functions
	////////////////////////////////////////////////////////////////////////////////////
	
	private void JavaCallback(string strResult)
	{
		// Parses one JSON result string and dispatches on its Callback field. Only four callback
		// names are handled; any other name is ignored.
		JSONNode jObj = JSON.Parse(strResult);
		string methodName = jObj["Callback"].Value;
		
		if (methodName == "JavaConsumeResultFunc" || methodName == "JavaPurchaseResultFunc" || methodName == "JavaBuyItemFailResult")
		{
			if (methodName == "JavaConsumeResultFunc" || methodName == "JavaPurchaseResultFunc")
			{
				// Both success callbacks carry the same order fields, so they are read once here.
				string orderId = jObj["OrderId"].Value;
				string purchaseSku = jObj["Sku"].Value;
				string purchaseData = jObj["purchaseData"].Value;
				string signature = jObj["signature"].Value;
				
				if (methodName == "JavaConsumeResultFunc")
				{
					string payload = jObj["payload"].Value;
					int result = jObj["Result"].AsInt;
					
					// Result 0 means success; any other code is only logged, and nothing is sent
					// to the server.
					if (result != 0)
					{
						LogLabel("Consume Failed(" + result + ")");
					}
					else
					{
						LogLabel("Consume Success(" + payload + ", " + orderId + ", " + purchaseSku + ")");
						
						WWWForm form = new WWWForm();
						
						// consume=1 marks a consume result. The purchase branch sends the same
						// fields with consume=0.
						form.AddField("consume", 1);
						form.AddField("payload", payload);
						form.AddField("orderid", orderId);
						form.AddField("sku", purchaseSku);
						form.AddField("purchasedata", purchaseData);
						form.AddField("signature", signature);
						
						// GameManager.Instance, not this object, is passed as the first argument
						// of the send.
						NetworkManager.Instance.SendPacketToLoginServer(GameManager.Instance, "buy_cash_result", form, true);					
					}
				}
				else if (methodName == "JavaPurchaseResultFunc")
				{
					string payload = jObj["payload"].Value;
					int result = jObj["Result"].AsInt;
					
					if (result != 0)
					{
						LogLabel("Purchase Failed(" + result + ")");
					}
					else
					{
						LogLabel("Purchase Success(" + payload + ", " + orderId + ", " + purchaseSku + ")");
						
						WWWForm form = new WWWForm();
						
						form.AddField("consume", 0);
						form.AddField("payload", payload);
						form.AddField("orderid", orderId);
						form.AddField("sku", purchaseSku);
						form.AddField("purchasedata", purchaseData);
						form.AddField("signature", signature);
						
						NetworkManager.Instance.SendPacketToLoginServer(GameManager.Instance, "buy_cash_result", form, true);
					}
				}
			}
			else if (methodName == "JavaBuyItemFailResult")
			{
				int result = jObj["Result"].AsInt;
			
				// Result 0 produces no log at all. -1005 is logged as a user cancel, and any other
				// code as a failure.
				if (result != 0)
				{
					// 사용자의 취소 (IABHELPER_USER_CANCELLED -1005 )
					switch (result)
					{
					default:
						LogLabel("BuyItem Failed(" + result + ")");
						break;
					case -1005 :
						LogLabel("BuyItem Cancel(" + result + ")");
						break;
					}
						
				}
			}
		}
		else if(methodName == "JavaInitBillingOk")
		{
			// Billing setup success is only logged, with the message text from the Java side.
			LogLabel("JavaInitBillingOk : " + jObj["Message"].Value);
		}
	}
}

// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Unity engine), written for this project's callers: the Java side of Google Play billing.
using System;

namespace UnityEngine
{
	// The Java objects the game reaches: UnityPlayer.currentActivity, whose billing plugin answers through
	// UnitySendMessage("AndroidManager", "JavaCallback", json) at the start of the next frame. Init answers
	// JavaInitBillingOk; BuyItem answers unpaid: JavaBuyItemFailResult with Result -1005 (the user cancelled, nothing
	// was paid). Only a test's own JavaCallback message can make a purchase succeed.
	public class AndroidJavaObject : IDisposable
	{
		const string Receiver = "AndroidManager";
		readonly string m_ClassName;

		/// <summary>The sku and payload of the last BuyItem: what the purchase dialog holds (a test that pays answers with them).</summary>
		public static string[] LastBuyItem;

		public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }

		public void Call(string methodName, params object[] args)
		{
			if (methodName == "Init")
				EngineHost.QueueUnityMessage(Receiver, "JavaCallback", "{\"Callback\":\"JavaInitBillingOk\",\"Message\":\"billing ready (stand-in)\"}");
			else if (methodName == "BuyItem")
			{
				LastBuyItem = new[] { (string)args[0], (string)args[1] };
				EngineHost.QueueUnityMessage(Receiver, "JavaCallback", "{\"Callback\":\"JavaBuyItemFailResult\",\"Result\":-1005}");
			}
		}

		public T GetStatic<T>(string fieldName)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(m_ClassName + "." + fieldName);
			return default(T);
		}

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

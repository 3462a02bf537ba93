// Stand-in for the Facebook SDK's FB class (global namespace here, as the calling file has no using), written for this project's callers: it initialises and does nothing else.
public delegate void InitDelegate();

public delegate void HideUnityDelegate(bool isUnityShown);

public static class FB
{
	public static bool IsInitialized { get; private set; }

	public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		IsInitialized = true;
		if (onInitComplete != null) onInitComplete();
	}

	// The app-activation analytics event: nothing to send.
	public static void ActivateApp()
	{
	}

	internal static void ResetForHost() { IsInitialized = false; }
}

/*
 * Network-aware popup base with empty overridable hooks for close, network failure and star credit
 * refresh.
 */
using UnityEngine;

public class Popup : NetworkMessageReceiver
{
	public virtual void OnClose()
	{
		
	}
	
	public virtual void NetworkFailCallback()
	{
				
	}

	public virtual void RefreshStarCredit()
	{
		
	}
}

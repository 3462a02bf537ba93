/*
 * An override point for an order string and its JSON data; the base version does nothing.
 */
using UnityEngine;
using SimpleJSON;

public class NetworkMessageReceiver : MonoBehaviour
{
	virtual public void	ProcessNetworkMessage(string order, JSONNode data) {
		
	}
}

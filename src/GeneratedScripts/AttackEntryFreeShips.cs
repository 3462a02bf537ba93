/*
 * Groups the pool's ship entries under this object and forwards Init, count lookups and count
 * updates to the child whose ship id matches. Each call searches the children again, and
 * GetComponentsInChildren without arguments skips inactive children.
 */
using UnityEngine;

public class AttackEntryFreeShips : MonoBehaviour {
	
	public void Init()
	{
		AttackEntryFreeShip[] ships = transform.GetComponentsInChildren<AttackEntryFreeShip>();
		for (int i = 0, n = ships.Length; i < n; i++) {
			ships[i].Init();
		}
	}
	
	public int GetShipCount(int shipid)
	{
		AttackEntryFreeShip[] ships = transform.GetComponentsInChildren<AttackEntryFreeShip>();
		for (int i = 0, n = ships.Length; i < n; i++) {
			if (ships[i].GetShipId() == shipid) {
				return ships[i].GetShipCount();
			}
		}
		// An id with no matching child reads as 0 ships.
		return 0;
	}
	
	public void SetShipCount(int shipid, int shipcount)
	{
		AttackEntryFreeShip[] ships = transform.GetComponentsInChildren<AttackEntryFreeShip>();
		for (int i = 0, n = ships.Length; i < n; i++) {
			if (ships[i].GetShipId() == shipid) {
				ships[i].SetShipCount(shipcount);
				break;
			}
		}
	}
}

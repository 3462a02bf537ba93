/*
 * Draws a line between two formation slots of one sub-formation. Init stores the sub-formation and
 * slot ids and finds both slot objects through the popup. LateUpdate looks them up again whenever
 * one is missing or now carries another slot id. It then places this object on the first slot and
 * rotates and stretches its line child toward the second, and it hides the line if either slot
 * can't be found.
 */
using UnityEngine;

public class AttackEntrySpaceFormationLink : MonoBehaviour {
	
	public int sub_formation_id = 0;
	public int slot1 = 0;
	public int slot2 = 0;
	
	private PopupAttackEntry popupAttackEntry = null;
	
	public AttackEntryFormationEmptySlot emptySlot1 = null;
	public AttackEntryFormationEmptySlot emptySlot2 = null;
	
	private GameObject objLineToTarget = null;
	
	public void Init(PopupAttackEntry _popupAttackEntry, int _sub_formation_id, int _slot1, int _slot2)
	{
		popupAttackEntry = _popupAttackEntry;
		
		sub_formation_id = _sub_formation_id;
		slot1 = _slot1;
		slot2 = _slot2;
		if (popupAttackEntry != null) {
			emptySlot1 = popupAttackEntry.GetAttackEntryFormationEmptySlotByFormationSlotId(_sub_formation_id, _slot1);
			emptySlot2 = popupAttackEntry.GetAttackEntryFormationEmptySlotByFormationSlotId(_sub_formation_id, _slot2);
		}
		
		if (objLineToTarget == null) {
			objLineToTarget = transform.Find("Scaler").Find("LineToTarget").gameObject;
		}
	}
	
	void LateUpdate()
	{
		if (popupAttackEntry != null) {
			if (emptySlot1 == null || emptySlot1.GetSubFormationSlotId() != slot1) {
				emptySlot1 = popupAttackEntry.GetAttackEntryFormationEmptySlotByFormationSlotId(sub_formation_id, slot1);
			}
			if (emptySlot2 == null || emptySlot2.GetSubFormationSlotId() != slot2) {
				emptySlot2 = popupAttackEntry.GetAttackEntryFormationEmptySlotByFormationSlotId(sub_formation_id, slot2);
			}
		}
		if (emptySlot1 != null && emptySlot2 != null && objLineToTarget != null) {
			
			objLineToTarget.SetActive(true);
			
			transform.position = emptySlot1.transform.position;

			// The second slot is converted into the parent's local space so it can be compared
			// with localPosition.
			Vector3 pos2 = transform.parent.worldToLocalMatrix.MultiplyPoint3x4(emptySlot2.transform.position);
			Vector3 delta = pos2 - transform.localPosition;

			// The y component is multiplied by the same factor for both angle and length. Example:
			// delta (30, 0) gives angle 0, rotation -90 and length 30, so the y scale becomes
			// 3.75.
			float angle = Mathf.Atan2(delta.y*1.751313f, delta.x) * Mathf.Rad2Deg;
			float scale = new Vector3(delta.x, delta.y*1.751313f, 0.0f).magnitude;

			objLineToTarget.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angle-90.0f);
			objLineToTarget.transform.localScale = new Vector3(2.0f, scale/8.0f, 1.0f);
			
		} else {
			if (objLineToTarget != null) {
				objLineToTarget.SetActive(false);
			}
		}
	}
}

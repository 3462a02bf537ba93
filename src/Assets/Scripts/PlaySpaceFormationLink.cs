/*
 * Draws a line between the ships in two slots of one sub-formation. LateUpdate looks up either
 * ship again when it is missing or no longer in its slot. The line is hidden while either ship is
 * absent.
 */
using UnityEngine;

public class PlaySpaceFormationLink : MonoBehaviour {
	public int sub_formation_id;
	public int slot1;
	public int slot2;

	private PlayScript playScript;
	public PlaySpaceObject playSpaceObject1;
	public PlaySpaceObject playSpaceObject2;
	private GameObject objLineToTarget;

	public void Init(int _sub_formation_id, int _slot1, int _slot2) {
		sub_formation_id = _sub_formation_id;
		slot1 = _slot1;
		slot2 = _slot2;
		if(playScript == null) {
			playScript = transform.parent.parent.GetComponent<PlayScript>();
		}
		if(playScript != null) {
			playSpaceObject1 = playScript.GetPlaySpaceObjectByFormationSlotId(_sub_formation_id, _slot1);
			playSpaceObject2 = playScript.GetPlaySpaceObjectByFormationSlotId(_sub_formation_id, _slot2);
		}

		if(objLineToTarget == null) {
			objLineToTarget = transform.Find("Scaler").Find("LineToTarget").gameObject;
		}
	}

	private void LateUpdate() {
		if(playScript != null) {
			// The lookups are skipped until Init has found playScript.
			if((playSpaceObject1 == null) || (playSpaceObject1.GetSubFormationSlotId() != slot1)) {
				playSpaceObject1 = playScript.GetPlaySpaceObjectByFormationSlotId(sub_formation_id, slot1);
			}
			if((playSpaceObject2 == null) || (playSpaceObject2.GetSubFormationSlotId() != slot2)) {
				playSpaceObject2 = playScript.GetPlaySpaceObjectByFormationSlotId(sub_formation_id, slot2);
			}
		}

		if(playSpaceObject1 != null && playSpaceObject2 != null && objLineToTarget != null) {
			objLineToTarget.SetActive(true);

			transform.position = playSpaceObject1.transform.position;

			Vector3 targetPos = transform.parent.worldToLocalMatrix.MultiplyPoint3x4(playSpaceObject2.transform.position);
			Vector3 v = targetPos-transform.localPosition;
			// The y stretch here is always 1.751313, and the length is divided by 8, the same as a
			// controller with no target.
			float scale=1.751313f;
			float a = Mathf.Atan2(v.y*scale, v.x)*Mathf.Rad2Deg;
	        Vector3 v2 = new Vector3(v.x, v.y*scale, 0);
	        float dist = v2.magnitude;
			objLineToTarget.transform.localRotation = Quaternion.Euler(0,0,a-90f);
			objLineToTarget.transform.localScale = new Vector3(2, dist/8f, 1);
		} else if(objLineToTarget != null) {
			objLineToTarget.SetActive(false);
		}
	}
}

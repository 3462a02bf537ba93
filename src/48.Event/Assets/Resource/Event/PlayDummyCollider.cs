/*
 * Turns a click on empty space into a world-point command. Before the formation is set, the click
 * places the sub-formation start position. During battle, it either picks a skill target or moves
 * the first selected formation controller under space, and can also refocus the camera on that
 * controller.
 */
using UnityEngine;

// 충돌체가 없는 곳 누르면 캐릭을 이동 시킴
public class PlayDummyCollider : MonoBehaviour {
	public GameObject space;
	private PlayScript playScript;

	public void OnClick() {
		if (playScript == null) {
			// Cached lazily from the grandparent transform. If it is missing, only the battle
			// branch can run, and it does so without skill targeting or camera focus.
			playScript = transform.parent.parent.GetComponent<PlayScript>();
		}

		if (playScript != null && playScript.ready_complete && !playScript.setformation_complete) {
			playScript.OnClickSubformationStartPos(UICamera.currentCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y,0)));
		} else if (GenericSingleton<PlayInfo>.Instance.battle_started) {
			if (playScript != null && playScript.playUISkillPanel != null && playScript.playUISkillPanel.IsActiveSkillWaitTarget()) {
				playScript.playUISkillPanel.SkillTargetSelect(0, 0, UICamera.currentCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0)));
			} else {
				PlaySpaceFormationController[] playSpaceFormationControllers = space.GetComponentsInChildren<PlaySpaceFormationController>();
				for (int i = 0, imax = playSpaceFormationControllers.Length; i < imax; i++) {
					if (playSpaceFormationControllers[i].isSelected) {
						playSpaceFormationControllers[i].SetTargetPos(UICamera.currentCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y,0)));
						if (GameManager.Instance.optionAutoFocus && playScript != null)
							playScript.MoveFocus(playSpaceFormationControllers[i].transform.localPosition, 1.5f);
						break;
					}
				}
			}
		}
	}
}

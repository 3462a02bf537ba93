/*
 * A drag handle kept above the play space follows one formation controller. Init snaps the handle
 * onto the controller and activates it. Every LateUpdate either forwards the handle's position as
 * a drag or snaps it back, and hides the handle once the controller is gone or inactive. A click
 * picks a skill target or selects the controller. If the controller is already selected and has no
 * target, the click raycasts for a living enemy to bind, falling back to moving to the clicked
 * point.
 */
using UnityEngine;

// 스페이스에 지지 않아 view가 스크롤 되지 않도록 맨 위에 별도로 있는 floatingdrag컨트롤러 관련
public class PlayFloatingDragController : MonoBehaviour {
	public PlaySpaceFormationController playSpaceFormationController;
	private PlayScript playScript;

	public void Init(PlaySpaceFormationController _playSpaceFormationController) {
		this.playSpaceFormationController = _playSpaceFormationController;
		if (playScript == null)
			playScript = this.transform.parent.parent.GetComponent<PlayScript>();
		
		transform.position = _playSpaceFormationController.transform.position;
		gameObject.SetActive(true);
	}

	// OnPress, OnDrag, OnClick 등은 공간이 조금이라도 생기면 view가 스크롤된다
	// 별도로 조그맣게 마스크향 드래그 컨트롤러를 만들어 줄 수는 있으나 방법이 복잡해서 업데이트로 해결
	void LateUpdate() {
		if(playSpaceFormationController != null && playSpaceFormationController.gameObject.activeSelf) {
			// Snaps back when the controller already has a target or refuses the drag; otherwise
			// the handle stays where it was dragged.
			if(playSpaceFormationController.isTargetExist || !playSpaceFormationController.OnDragByFloatingController(transform.position)) {
				transform.position = playSpaceFormationController.transform.position;
			}
		} else {
			gameObject.SetActive(false);
		}
	}

	public void OnClick() {
		GameManager.Instance.Log("PlayFloatingDragController.OnClick()");
		if(playSpaceFormationController != null) {
			if (playScript != null && playScript.playUISkillPanel != null && playScript.playUISkillPanel.IsActiveSkillWaitTarget()) {
				playScript.playUISkillPanel.SkillTargetSelect(0, 0, UICamera.currentCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0)));
			} else {
				// 선택되지 않았다면 선택
				if(!playSpaceFormationController.isSelected)
					playSpaceFormationController.SetFocus();
				else if(!playSpaceFormationController.isTargetExist)
				{
					// 선택된 건데 타겟없으면
					// 오브젝트가 있는 지 체크 함
					Vector3 vClick = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
					Ray cameraRay = UICamera.currentCamera.ScreenPointToRay(vClick);
					// Uses the same layers and range the NGUI camera uses for events, falling back
					// to the far-minus-near clip distance when no range is set.
					int mask = UICamera.currentCamera.cullingMask & (int)UICamera.current.eventReceiverMask;
					float rdistance = (UICamera.current.rangeDistance > 0f) ? UICamera.current.rangeDistance : (UICamera.currentCamera.farClipPlane - UICamera.currentCamera.nearClipPlane);
					RaycastHit[] hits = Physics.RaycastAll(cameraRay, rdistance, mask);
					bool bTargetMatch = false;
					// A single hit is not searched, so the click goes straight to moving toward
					// the point.
					if(hits.Length > 1) {
						for(int i = 0; i < hits.Length; i++) {
							GameObject hitGo = hits[i].collider.gameObject;
							PlaySpaceObject playSpaceObject = hitGo.GetComponent<PlaySpaceObject>();
							if(playSpaceObject != null) {
								// 적이고, 살아있으면 바인딩
								if(playSpaceObject.possesion_type == 2 && playSpaceObject.alive >= 0) {
									playSpaceObject.OnClick();
									bTargetMatch = true;
									break;
								}
							} else {
								continue;
							}
						}
					}
					
					if(!bTargetMatch)
						playSpaceFormationController.SetTargetPos(UICamera.currentCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y,0)));
				}
			}
		}
	}
}

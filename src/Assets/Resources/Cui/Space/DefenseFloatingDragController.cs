using UnityEngine;

// 본부에서 선택된 방어유닛을 드래그할 때 쓰는 컨트롤러 (Space/FloatingDragController, PlayFloatingDragController 의 방어판)
// 유닛의 UIDragObject 가 이 오브젝트를 움직이면, 움직인 위치를 유닛에 넘겨 10 단위로 따라오게 하고,
// 손을 떼면 유닛이 위치를 검사해서 move_defense_unit 으로 저장한다 (DefenseSpaceObject.ValidatePos → SavePos).
public class DefenseFloatingDragController : MonoBehaviour {
	private DefenseSpaceObject defenseSpaceObject;

	private Vector3 lastPosition;

	public void Init(DefenseSpaceObject _defenseSpaceObject) {
		this.defenseSpaceObject = _defenseSpaceObject;

		// 유닛과 같은 부모(Space) 아래에 있으므로 로컬 좌표가 같다
		transform.localPosition = _defenseSpaceObject.transform.localPosition;
		lastPosition = transform.localPosition;
		gameObject.SetActive(true);
	}

	void LateUpdate() {
		if(defenseSpaceObject != null && defenseSpaceObject.gameObject.activeSelf && defenseSpaceObject.isFocused()) {
			Vector3 pos = transform.localPosition;
			if(pos != lastPosition) {
				// 드래그로 움직였다
				lastPosition = pos;
				defenseSpaceObject.OnDragByFloatingController(pos);
			} else if(pos != defenseSpaceObject.transform.localPosition) {
				// 움직임이 멈추면 유닛 위치(10 단위, 또는 되돌려진 위치)로 맞춘다
				transform.localPosition = defenseSpaceObject.transform.localPosition;
				lastPosition = transform.localPosition;
			}
		} else {
			gameObject.SetActive(false);
		}
	}

	// 드래그를 놓았을 때
	void OnPress(bool isPressed) {
		if(!isPressed && defenseSpaceObject != null && defenseSpaceObject.isFocused()) {
			defenseSpaceObject.ValidatePos(defenseSpaceObject.GetUnitNo());
		}
	}
}

using UnityEngine;

// 본부에서 선택된 함대의 순찰 지점을 드래그할 때 쓰는 컨트롤러 (Space/FloatingDragControllerForPatrolPoint)
// 움직인 위치를 함대에 넘겨 순찰 지점이 10 단위로 따라오게 하고,
// 손을 떼면 함대가 위치를 검사해서 move_defense_unit 으로 저장한다 (DefenseSpaceObject.ValidatePos → SavePos).
public class DefenseFloatingDragControllerForPatrolPoint : MonoBehaviour {
	private DefenseSpaceObjectShips defenseSpaceObjectShips;

	private Vector3 lastPosition;

	public void Init(DefenseSpaceObjectShips _defenseSpaceObjectShips) {
		this.defenseSpaceObjectShips = _defenseSpaceObjectShips;

		transform.position = _defenseSpaceObjectShips.patrolPoint.transform.position;
		lastPosition = transform.localPosition;
		gameObject.SetActive(true);
	}

	void LateUpdate() {
		if(defenseSpaceObjectShips != null && defenseSpaceObjectShips.gameObject.activeSelf && defenseSpaceObjectShips.isFocused()) {
			Vector3 pos = transform.localPosition;
			if(pos != lastPosition) {
				// 드래그로 움직였다 (유닛과 같은 부모 아래의 로컬 좌표)
				lastPosition = pos;
				defenseSpaceObjectShips.OnDragByFloatingControllerForPatrolPoint(pos);
			} else if(transform.position != defenseSpaceObjectShips.patrolPoint.transform.position) {
				// 움직임이 멈추면 순찰 지점 위치로 맞춘다
				transform.position = defenseSpaceObjectShips.patrolPoint.transform.position;
				lastPosition = transform.localPosition;
			}
		} else {
			gameObject.SetActive(false);
		}
	}

	// 드래그를 놓았을 때
	void OnPress(bool isPressed) {
		if(!isPressed && defenseSpaceObjectShips != null && defenseSpaceObjectShips.isFocused()) {
			defenseSpaceObjectShips.ValidatePos(defenseSpaceObjectShips.GetUnitNo());
		}
	}
}

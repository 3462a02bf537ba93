using UnityEngine;

// 원래 위치에서 offsetX 만큼 옆으로 옮겨서 붙어 있게 한다 (RemainTimer 의 "종료" 태그)
public class FloatingAlign : MonoBehaviour
{
	public float offsetX = 0f;

	private Vector3 basePosition;
	private float appliedOffsetX = 0f;

	void Awake()
	{
		basePosition = transform.localPosition;
	}

	void LateUpdate()
	{
		if(appliedOffsetX != offsetX)
		{
			appliedOffsetX = offsetX;
			transform.localPosition = new Vector3(basePosition.x + offsetX, basePosition.y, basePosition.z);
		}
	}
}

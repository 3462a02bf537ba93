using UnityEngine;

// 누르고 있는 동안 클릭(OnRepeatClick)을 반복해서 보내고, 손을 떼면 OnEndOfRepeatClick 을 보내는 버튼
// 받는 쪽은 이 오브젝트나 그 부모 중 OnRepeatClick 을 가진 스크립트 (ShipBuildPanel, ShipBuildQueue, AttackEntryFreeShip)
public class AutoRepeatButton : MonoBehaviour
{
	const float repeatDelay = 0.5f;		// 처음 누르고 반복이 시작되기까지
	const float repeatInterval = 0.1f;		// 반복 간격

	private bool buttonEnabled = true;
	private bool pressed = false;
	private float nextRepeatTime = 0f;
	private GameObject receiver = null;

	public void SetEnabled(bool _enabled)
	{
		buttonEnabled = _enabled;

		UIButton button = GetComponent<UIButton>();
		if(button != null)
		{
			button.isEnabled = _enabled;
		}

		if(!_enabled && pressed)
		{
			EndRepeat();
		}
	}

	void OnPress(bool isPressed)
	{
		if(isPressed)
		{
			if(!buttonEnabled) return;

			pressed = true;
			nextRepeatTime = Time.time + repeatDelay;
			SendToReceiver("OnRepeatClick");
		}
		else if(pressed)
		{
			EndRepeat();
		}
	}

	void Update()
	{
		if(pressed && nextRepeatTime <= Time.time)
		{
			nextRepeatTime = Time.time + repeatInterval;
			SendToReceiver("OnRepeatClick");
		}
	}

	void OnDisable()
	{
		if(pressed)
		{
			EndRepeat();
		}
	}

	void EndRepeat()
	{
		pressed = false;
		SendToReceiver("OnEndOfRepeatClick");
	}

	void SendToReceiver(string functionName)
	{
		if(receiver == null)
		{
			receiver = FindReceiver();
		}
		if(receiver != null && receiver.activeInHierarchy == true)
		{
			receiver.SendMessage(functionName);
		}
	}

	// 자신부터 위로 올라가며 OnRepeatClick 을 가진 스크립트가 붙은 오브젝트를 찾는다
	GameObject FindReceiver()
	{
		for(Transform tr = transform; tr != null; tr = tr.parent)
		{
			MonoBehaviour[] behaviours = tr.GetComponents<MonoBehaviour>();
			for(int i = 0, cnt = behaviours.Length; i < cnt; i++)
			{
				if(behaviours[i] != this && behaviours[i].GetType().GetMethod("OnRepeatClick") != null)
				{
					return tr.gameObject;
				}
			}
		}
		return null;
	}
}

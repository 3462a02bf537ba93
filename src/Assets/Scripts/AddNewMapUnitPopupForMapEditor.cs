/*
 * Popup whose OK button calls a method, by name, on the object handed to Init, playing a UI sound
 * on open, on OK and on cancel.
 */
using UnityEngine;

public class AddNewMapUnitPopupForMapEditor : MonoBehaviour
{
	public InputLabel inputUnitIdLabel;
	public InputLabel inputSpecializationIdLabel;
	public InputLabel inputLevelLabel;
	public InputLabel inputCountLabel;

	GameObject receiver;
	string okFunction;

	public void Init(GameObject _receiver, string _okFunction)
	{
		receiver = _receiver;
		okFunction = _okFunction;

		SoundManager.Instance.PlayUISound ("일반 버튼 선택 효과음_Take");
	}

	public void OnClickOk()
	{
		// SendMessage is skipped when Init was never called or the receiver is inactive; cancel
		// never notifies anyone.
		if (receiver != null && receiver.activeInHierarchy && okFunction != null)
		{
			receiver.SendMessage(okFunction);
		}

		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
	}
	
	public void OnClickCancel()
	{
		SoundManager.Instance.PlayUISound ("일반 취소 효과음");
	}
}

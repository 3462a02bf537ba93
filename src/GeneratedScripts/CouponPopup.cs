/*
 * Collects one line of text and passes it to a method chosen by the caller on an object the caller
 * gives. Init hands the same receiver and method name to the input label, so submitting from the
 * field reaches it too. OK sends the typed value by SendMessage only while the receiver is active
 * in the hierarchy; Cancel only plays a sound.
 */
using UnityEngine;

public class CouponPopup : MonoBehaviour {
	
	public InputLabel inputLabel = null;
	
	private GameObject receiver = null; 
	private string okFunction = null;
	
	public void Init(GameObject _receiver, string _okFunction)
	{
		receiver = _receiver;
		okFunction = _okFunction;
		
		inputLabel.submitEventReceiver = receiver;
		inputLabel.submitEventName = okFunction;
		
		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
	}
	
	public void OnClickOk()
	{
		if (receiver != null && receiver.activeInHierarchy && okFunction != null) {
			receiver.SendMessage(okFunction, inputLabel.mInput.value);
		}

		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
	}
	
	public void OnClickCancel()
	{
		SoundManager.Instance.PlayUISound("일반 취소 효과음");
	}
}

/*
 * Confirmation popup. Init registers it with GameManager as a breaking popup and shows the
 * message. OK, Cancel or Escape then sends the matching method name to the receiver, plays a sound
 * and unregisters the popup.
 */
using UnityEngine;

public class OkCancelPopup : MonoBehaviour
{
	public UILabel label;

	// 확인을 눌렀을때 실행시킬 리시버와 함수
	GameObject receiver;
	string okFunction;
	string cancelFunction;

	public void Init(GameObject _receiver, string _okFunction, string _cancelFunction, string _labelText)
	{
		GameManager.Instance.AddBreakingPopup(this.gameObject);

		this.receiver = _receiver;
		this.okFunction = _okFunction;
		this.cancelFunction = _cancelFunction;
		if(this.label != null)
		{
			// Turns literal backslash-n sequences in the text into real line breaks.
			this.label.text = _labelText.Replace("\\n", System.Environment.NewLine);
		}

		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
	}

	public void OnClickOk()
	{
		// The callback is skipped when the receiver is null, inactive or has no method name, but
		// the popup is still unregistered.
		if(this.receiver != null && this.receiver.activeInHierarchy == true && this.okFunction != null)
		{
			this.receiver.SendMessage(this.okFunction);
		}

		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");

		GameManager.Instance.RemoveBreakingPopup(this.gameObject);
	}

	public void OnClickCancel()
	{
		if(this.receiver != null && this.receiver.activeInHierarchy == true && this.cancelFunction != null)
		{
			this.receiver.SendMessage(this.cancelFunction);
		}

		SoundManager.Instance.PlayUISound("일반 취소 효과음");

		GameManager.Instance.RemoveBreakingPopup(this.gameObject);
	}

	public void OnPressEscape()
	{
		if(this.receiver != null && this.receiver.activeInHierarchy == true && this.cancelFunction != null)
		{
			this.receiver.SendMessage(this.cancelFunction);
		}

		SoundManager.Instance.PlayUISound("일반 취소 효과음");

		// Unlike the click handlers, Escape deactivates the popup itself before unregistering it.
		this.gameObject.SetActive(false);

		GameManager.Instance.RemoveBreakingPopup(this.gameObject);
	}
}

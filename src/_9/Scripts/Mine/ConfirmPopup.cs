using UnityEngine;

// 확인 버튼 하나만 있는 알림 팝업 (OkCancelPopup의 단일 버튼형)
public class ConfirmPopup : MonoBehaviour
{
	public UILabel label;

	// 확인을 눌렀을때 실행시킬 리시버와 함수
	GameObject receiver;
	string okFunction;

	public void Init(GameObject _receiver, string _okFunction, string _labelText)
	{
		GameManager.Instance.AddBreakingPopup(this.gameObject);

		this.receiver = _receiver;
		this.okFunction = _okFunction;
		if(this.label != null)
		{
			this.label.text = _labelText.Replace("\\n", System.Environment.NewLine);
		}

		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
	}

	public void OnClickOk()
	{
		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");

		this.Close();
	}

	// 버튼이 하나뿐이므로 뒤로가기도 확인과 같다
	public void OnPressEscape()
	{
		this.Close();
	}

	void Close()
	{
		// 팝업은 이름으로 재사용되므로, 리시버가 같은 팝업을 다시 띄울 수 있도록 먼저 닫는다
		GameManager.Instance.RemoveBreakingPopup(this.gameObject);
		this.gameObject.SetActive(false);

		if(this.receiver != null && this.receiver.activeInHierarchy == true && this.okFunction != null)
		{
			this.receiver.SendMessage(this.okFunction);
		}
	}
}

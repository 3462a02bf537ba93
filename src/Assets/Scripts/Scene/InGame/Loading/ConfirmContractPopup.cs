using UnityEngine;

// 첫 실행시 이용약관 동의 팝업 (Loading 씬)
public class ConfirmContractPopup : MonoBehaviour
{
	// 동의를 눌렀을때 실행시킬 리시버와 함수
	GameObject receiver;
	string okFunction;

	public void Init(GameObject _receiver, string _okFunction)
	{
		this.receiver = _receiver;
		this.okFunction = _okFunction;

		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
	}

	public void OnClickOk()
	{
		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");

		this.gameObject.SetActive(false);

		if(this.receiver != null && this.receiver.activeInHierarchy == true && this.okFunction != null)
		{
			this.receiver.SendMessage(this.okFunction);
		}
	}
}

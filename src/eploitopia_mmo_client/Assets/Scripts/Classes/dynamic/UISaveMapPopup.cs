/*
 * Input popup that titles itself for saving or loading and forwards the typed text to a
 * caller-chosen receiver and method through SendMessage, the same target the field's submit event
 * uses. Init must run first to set that target; Cancel here only plays a sound.
 */
using UnityEngine;

public class SaveMapPopup : MonoBehaviour {
    public UILabel lbTitle;
    public InputLabel inputLabel;

    GameObject receiver;
    string okFunction;

    public void Init(GameObject _receiver, string _okFunction, bool save) {
        receiver = _receiver;
        okFunction = _okFunction;
        
        inputLabel.submitEventReceiver = receiver;
        inputLabel.submitEventName = okFunction;
        
        if (save) {
            lbTitle.text = "저장하기";
        } else {
           lbTitle.text = "불러오기";
        }
        
        SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
    }
    
    public void OnClickOk() {
        if (receiver != null && receiver.activeInHierarchy && okFunction != null) {
            receiver.SendMessage(okFunction, inputLabel.mInput.value);
        }
        SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
    }

    public void OnClickCancel() {
		SoundManager.Instance.PlayUISound("일반 취소 효과음");
    }
}

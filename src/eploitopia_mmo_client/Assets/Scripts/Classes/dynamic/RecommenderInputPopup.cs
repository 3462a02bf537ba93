/*
 * Shows a titled input popup and passes the typed string to a caller-chosen receiver and method
 * through SendMessage. Init must run before any button is used, because it also wires the same
 * receiver and method into the InputLabel, so submitting from the field reaches the same handler
 * as OK.
 */
using UnityEngine;

public class RecommenderInputPopup : MonoBehaviour {
    public UILabel lbTitle;
    public UILabel lbText;
    public InputLabel inputLabel;

    GameObject receiver;
    string okFunction;

    public void Init(string title, string text, GameObject _receiver, string _okFunction) {
        lbTitle.text = title;
        lbText.text = text;
        receiver = _receiver;
        okFunction = _okFunction;
        
        inputLabel.submitEventReceiver = receiver;
        inputLabel.submitEventName = okFunction;
        
        SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
    }
    
    public void OnClickOk() {
        // The message is sent only while the receiver exists, is active in the hierarchy and a
        // method name was given; otherwise OK only plays the sound.
        if (receiver != null && receiver.activeInHierarchy && okFunction != null) {
            receiver.SendMessage(okFunction, inputLabel.mInput.value);
        }
        SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
    }

    public void OnClickCancel() {
        GameObject go = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
        if (go != null) {
            string msg = string.Format ("추천인 입력을 중단하시겠습니까?\n추천인을 입력하지 않아도 통치자님께서 손해보시는 것은 없습니다.");
            go.GetComponent<OkCancelPopup> ().Init (gameObject, "OnClickCancelOk", null, msg);
            go.SetActive(true);
        }
    }
    
    public void OnClickCancelOk() {
        // Reached by name from the confirmation popup opened in OnClickCancel; it removes this
        // popup and marks the check_recommend tutorial flag as cleared.
        Destroy (this.gameObject);
        UIManager.Instance.sceneBase.SetTutorialCleared("check_recommend", true);
    }
}

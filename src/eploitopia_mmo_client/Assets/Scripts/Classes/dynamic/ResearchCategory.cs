/*
 * Handles a tap on a research category tab of PopupResearch. It shows the scroll view panel named
 * for this category, hides the sibling panels, records the current category and toggles the back
 * button. Without the PopupResearch from Init, a tap only plays the sound.
 */
using UnityEngine;

public class ResearchCategory : MonoBehaviour {
	private PopupResearch popupResearch;
	
	public int category;

	public void Init(PopupResearch _popupResearch) {
		popupResearch = _popupResearch;
	}

	public void OnClick() {
		// Categories 7 and 8 only open a notice popup and return, without switching panels or
		// playing the sound.
		if (category == 7 || category == 8) {
			GameObject go = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true);
			if (go != null) {
				go.SetActive(true);
				go.GetComponent<ConfirmPopup>().Init(null, null, "업데이트 준비중입니다.");
			}
			return;
		}
		
		if (popupResearch != null) {
            UIPanel[] panels = popupResearch.trContext.GetComponentsInChildren<UIPanel>(true);
            for (int i = 0, j = panels.Length; i < j; i++) {
                // Only direct children of trContext are switched, so panels nested inside a scroll
                // view are untouched; category 3 shows the panel named ResearchScrollViewCate3.
                if (panels[i].transform.parent == popupResearch.trContext) {
                        if (panels[i].name != "ResearchScrollViewCate" + category) {
                            panels[i].gameObject.SetActive(false);
                        } else {
                            panels[i].gameObject.SetActive(true);
                            popupResearch.currentCategory = category;

                            UIManager.Instance.sceneBase.SetTutorialEvent("selectresearchcate", null, category);
                        }
                }
            }
		
                // Category 0 hides the back button; every other category shows it.
                if (category == 0) {
                    popupResearch.btnBack.gameObject.SetActive(false);
                } else {
                    popupResearch.btnBack.gameObject.SetActive(true);
                }
        }

		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
	}
}

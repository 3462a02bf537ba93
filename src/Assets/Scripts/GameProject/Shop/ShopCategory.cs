/*
 * Holds one shop tab. Init keeps the PopupShop and labels the tab from its category key; an
 * unknown key leaves the label unchanged. A click passes the key to the popup, sends the tutorial
 * event for "defense", and always plays the selection sound.
 */
using UnityEngine;

public class ShopCategory : MonoBehaviour {
	
	public string			category = "starcredit";
	public UISprite			spImage;
	public UISprite			spSale;
	public UILabel			lbLabel;
	
	private PopupShop		popupShop;
	
	public void Init( PopupShop _popupShop ) {
		popupShop = _popupShop;

		if( category == "starcredit" ) {
			lbLabel.text = "스타크레딧";
		} else if( category == "resource" ) {
			lbLabel.text = "자원";
		} else if( category == "adjutant" ) {
			lbLabel.text = "부관";
		} else if( category == "defense" ) {
			lbLabel.text = "방어시설";
		} else if( category == "skillcard" ) {
			lbLabel.text = "스킬카드";
		} else if( category == "etc" ) {
			lbLabel.text = "기타";
		}
	}
	
	void Update () {
		
	}
	
	public void OnClickCategory() {
		// If Init has not run, popupShop is null and the click only plays the sound, plus the
		// event for "defense".
		if( null != popupShop ) {
			popupShop.SetCategory(category);
		}

		if( category == "defense" ) {
			UIManager.Instance.sceneBase.SetTutorialEvent("clickshopdefense", null, 0);
		}

		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
	}
}

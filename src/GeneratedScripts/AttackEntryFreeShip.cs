/*
 * Shows one ship type in the attack-entry pool with its level icon and the count still available
 * to place. Init reads level, specialization and count from the user's unit data, or uses fixed
 * values while the first-attack tutorial is open, and then builds the icon. Each repeat click asks
 * the popup to add one ship and lowers the local count only if the popup accepts. SetShipCount
 * overwrites the count from outside and redraws it.
 */
using UnityEngine;

public class AttackEntryFreeShip : MonoBehaviour {
	
	public int shipid = 0;
	private int shipLevel = 0;
	private int shipSpecialization = 0;
	
	private int shipCount = 0;
	private int shipCountStart = 0;
	
	private PopupAttackEntry popupAttackEntry = null;
	
	public void Init()
	{
		// Takes the first unit entry whose unitid matches; with no match the fields keep their
		// earlier values, which are 0 on the first call, so the entry shows as empty.
		foreach (var userunitdatapair in GenericSingleton<UserInfo>.Instance.unitsData) {
			if (userunitdatapair.Value.unitid == shipid) {
				shipLevel = userunitdatapair.Value.free_unit_level;
				shipSpecialization = userunitdatapair.Value.free_unit_specialization_id;
				shipCount = userunitdatapair.Value.free_unit_count;
				shipCountStart = userunitdatapair.Value.free_unit_count;
				break;
			}
		}
		
		// The tutorial values replace the owned ones, so these ships appear with fixed counts
		// during it even if the player owns none.
		if (!UIManager.Instance.sceneBase.GetTutorialCleared("firstattack")) {
			if (shipid == 102) {
				shipLevel = 1;
				shipSpecialization = 11;
				shipCount = 20;
				shipCountStart = 20;
			} else if (shipid == 103) {
				shipLevel = 1;
				shipSpecialization = 11;
				shipCount = 10;
				shipCountStart = 10;
			} else if (shipid == 106) {
				shipLevel = 1;
				shipSpecialization = 32;
				shipCount = 5;
				shipCountStart = 5;
			}
		}
		
		// The icon key joins ship id and specialization: ship 5 with specialization 7 gives "507",
		// used below as "mss_507".
		string shipIconName = (shipid*100 + shipSpecialization).ToString();
		
		UISprite spShip = transform.Find("Ship").GetComponent<UISprite>();
		UISprite spShipGray = transform.Find("ShipGray").GetComponent<UISprite>();
		UISprite spLevelIcon = transform.Find("LevelIcon").GetComponent<UISprite>();
		UILabel lbCount = transform.Find("Count").GetComponent<UILabel>();
		UILabel lbEmpty = transform.Find("Empty").GetComponent<UILabel>();
		AutoRepeatButton arButton = GetComponent<AutoRepeatButton>();
		
		ResourceManager.Instance.SetSpriteAtlas("ShipyardIconAtlas", spShip, false);
		
		ResourceManager.Instance.SetSpriteAtlas("ShipyardIconAtlasGrayRef", spShipGray, false);
		
		// A level of 0 marks a ship the player lacks: the entry shows the empty label and its
		// auto-repeat button is disabled.
		if (shipLevel > 0) {
			// A used-up ship switches to the gray sprite, and its count is wrapped in an NGUI
			// color tag.
			if (shipCount > 0) {
				spShip.gameObject.SetActive(true);
				spShipGray.gameObject.SetActive(false);
				lbCount.text = string.Format("{0:#0}", shipCount);
			} else {
				spShip.gameObject.SetActive(false);
				spShipGray.gameObject.SetActive(true);
				lbCount.text = string.Format("[666666]{0:#0}[-]", shipCount);
			}
			
			spShip.spriteName = "mss_" + shipIconName;
			spShipGray.spriteName = "mss_" + shipIconName;
			
			spLevelIcon.gameObject.SetActive(true);
			lbCount.gameObject.SetActive(true);
			lbEmpty.gameObject.SetActive(false);
			spLevelIcon.spriteName = "levelship" + shipLevel;
			
			arButton.SetEnabled(true);
		} else {
			spShip.gameObject.SetActive(false);
			spShipGray.gameObject.SetActive(false);
			spLevelIcon.gameObject.SetActive(false);
			lbCount.gameObject.SetActive(false);
			lbEmpty.gameObject.SetActive(true);
			
			arButton.SetEnabled(false);
		}
	}
	
	public int GetShipId()
	{
		return shipid;
	}
	
	public int GetShipCount()
	{
		return shipCount;
	}
	
	public void SetShipCount(int _shipCount)
	{
		// Ignored for ships at level 0, so a locked entry keeps its empty look.
		if (shipLevel > 0) {
			shipCount = _shipCount;
			UILabel lbCount = transform.Find("Count").GetComponent<UILabel>();
			UISprite spShip = transform.Find("Ship").GetComponent<UISprite>();
			UISprite spShipGray = transform.Find("ShipGray").GetComponent<UISprite>();
			if (shipCount > 0) {
				spShip.gameObject.SetActive(true);
				spShipGray.gameObject.SetActive(false);
				lbCount.text = string.Format("{0:#0}", shipCount);
			} else {
				spShip.gameObject.SetActive(false);
				spShipGray.gameObject.SetActive(true);
				lbCount.text = string.Format("[666666]{0:#0}[-]", shipCount);
			}
		}
	}
	
	public void OnRepeatClick()
	{
		GameManager.Instance.Log("AttackEntryFreeShip::OnRepeatClick()....shipid:"+shipid);
		
		SoundManager.Instance.PlayUISound("조선소 - 함선 생산");
		
		if (shipCount > 0) {
			// The popup is looked up on first use and then cached.
			if (popupAttackEntry == null) {
				GameObject objPopup = UIManager.Instance.GetInstantPanelPopup("UI", "PopupAttackEntry", false);
				if (objPopup != null) {
					popupAttackEntry = objPopup.GetComponent<PopupAttackEntry>();
				}
			}
			if (popupAttackEntry != null) {
				// The count drops only when AddShip returns true, so a refused add leaves the pool
				// unchanged.
				if (popupAttackEntry.AddShip(shipid)) {
					if (shipLevel > 0) {
						shipCount--;
						UILabel lbCount = transform.Find("Count").GetComponent<UILabel>();
						UISprite spShip = transform.Find("Ship").GetComponent<UISprite>();
						UISprite spShipGray = transform.Find("ShipGray").GetComponent<UISprite>();
						if (shipCount > 0) {
							spShip.gameObject.SetActive(true);
							spShipGray.gameObject.SetActive(false);
							lbCount.text = string.Format("{0:#0}", shipCount);
						} else {
							spShip.gameObject.SetActive(false);
							spShipGray.gameObject.SetActive(true);
							lbCount.text = string.Format("[666666]{0:#0}[-]", shipCount);
						}
					}
				}
			}
		} else {
			// With no ships left, the tutorial is notified instead of adding one.
			UIManager.Instance.sceneBase.SetTutorialEvent("firstattackshipmax", null, shipid);
		}
	}
	
	public void OnEndOfRepeatClick()
	{
		GameManager.Instance.Log("AttackEntryFreeShip::OnEndOfRepeatClick()....shipid:"+shipid);
	}
}

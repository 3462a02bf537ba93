/*
 * Shows one specialization choice for a unit, keyed as unitid × 100 + specialization_id in the
 * user's specialization data. A missing record sets exist to false, and clicks are then ignored.
 * An unlocked specialization (level above 0) gets a color icon and a level badge; a locked one
 * gets the gray icon only. The background marks three states: the unit's current free
 * specialization, another unlocked one that sets isReformable, or a locked one.
 */
using UnityEngine;

public class ShipyardSpecializationIcon : MonoBehaviour {

	private bool exist = true;

	private int unitid = 0;		// 구조선 ID
	private bool isSelected = false;
	private bool isReformable = false;

	public int specialization_id = 11;	// 1은 공격형 11, 2는 방어형 12, 3은 화물형 13

	public PopupShipyard popupShipyard;
	public UISprite spBg;
	public UISprite spShipIcon;
	public UISprite spShipIconGray;
	
	public UISprite spShipLevel;
	
	public void Init( int _unitid ) {
		unitid = _unitid;
		exist = true;
		isSelected = false;
		isReformable = false;

		UserUnitData unitdata = GenericSingleton<UserInfo>.Instance.unitsData[_unitid];

		// For example, unit 101 with specialization_id 12 looks up 10112.
		int specialization_select_id = (_unitid * 100) + specialization_id;
		if( GenericSingleton<UserInfo>.Instance.unitSpecializationsData.ContainsKey(specialization_select_id) ) {
			UserUnitSpecializationData spec_data = GenericSingleton<UserInfo>.Instance.unitSpecializationsData[specialization_select_id];

			if( spec_data.specialization_unitlevel > 0 ) {
				spShipIcon.gameObject.SetActive(true);
				spShipIconGray.gameObject.SetActive(false);
				spShipLevel.gameObject.SetActive(true);

				spShipLevel.spriteName = "levelship" + spec_data.specialization_unitlevel;
			} else {
				spShipIcon.gameObject.SetActive(false);
				spShipIconGray.gameObject.SetActive(true);
				spShipLevel.gameObject.SetActive(false);
			}

			spShipIcon.spriteName = "mss_" + specialization_select_id;
			spShipIconGray.spriteName = "mss_" + specialization_select_id;

			ResourceManager.Instance.SetSpriteAtlas("ShipyardIconAtlas",spShipIcon,false,1.0f);
			
			ResourceManager.Instance.SetSpriteAtlas("ShipyardIconAtlasGrayRef",spShipIconGray,false,1.0f);
			
			if( spec_data.specialization_unitlevel > 0 ) {
				if( unitdata.free_unit_specialization_id == this.specialization_id ) {
					spBg.spriteName = "fleet_upgrade_pan1";
				} else {
					spBg.spriteName = "fleet_upgrade_pan2";
					isReformable = true;
				}
			} else {
				spBg.spriteName = "fleet_upgrade_pan3";
			}
		} else {
			exist = false;
		}
	}

	public void OnClick() {
		// isSelected changes only through SetSelect, so the owner must clear it for a selected
		// icon to respond again.
		if( exist && unitid > 0 && false == isSelected ) {
			popupShipyard.SelectSpecialization( specialization_id, true );
			UIManager.Instance.sceneBase.SetTutorialEvent("clickshiptype", null, 0);
		}
	}

	public void SetSelect( bool _isSelected ) {
		isSelected = _isSelected;
	}

}

/*
 * Shows one ship card in the player info popup from the static unit table, and does nothing if
 * either the unit or its specialization is missing. The icon name is built as
 * unitid*100+specializationid, so unit 12 with specialization 3 gives msb_1203, and the same name
 * goes to both the colored and the gray sprite. A level above zero shows the colored icon with
 * bright labels; zero or below shows the gray copy with dimmed labels.
 */
using UnityEngine;

public class PlayerInfoPopupShipItem : MonoBehaviour
{
	public UISprite				spBg;
	public UISprite				spImage;
	public UISprite				spImageGray;
	public UILabel				lbLevel;
	public UILabel				lbName;
	
	public void Init(int unitid, int specializationid, int unitlevel)
	{
		if(GameManager.Instance.unitInfos.ContainsKey(unitid))
		{
			UnitInfo	unitInfo					= GameManager.Instance.unitInfos[unitid];
			
			if(unitInfo.unitSpecializationInfos.ContainsKey(specializationid))
			{
				UnitSpecializationInfo unitSpecializationInfo = unitInfo.unitSpecializationInfos[specializationid];
				spImage.spriteName = "msb_"+(unitid*100+specializationid);
				spImageGray.spriteName = "msb_"+(unitid*100+specializationid);
				// Each sprite is bound to its own atlas, colored or gray, so the same sprite name
				// resolves in both; only one of the two stays active below.
				ResourceManager.Instance.SetSpriteAtlas("ShipyardIconAtlas", spImage, false, 1f);
				ResourceManager.Instance.SetSpriteAtlas("ShipyardIconAtlasGrayRef", spImageGray, false, 1f);
				if(unitlevel > 0)
				{
					spBg.spriteName = "info_back3_pan1";
					spImage.gameObject.SetActive(true);
					spImageGray.gameObject.SetActive(false);
					lbLevel.text = "[60e5f5]LV."+unitlevel+"[-]";
					lbName.text = "[ffffff]"+unitSpecializationInfo.specialization_unitname+"[-]";
				}
				else
				{
					spBg.spriteName = "info_back3_pan2";
					spImage.gameObject.SetActive(false);
					spImageGray.gameObject.SetActive(true);
					lbLevel.text = "[434343]LV."+unitlevel+"[-]";
					lbName.text = "[797979]"+unitSpecializationInfo.specialization_unitname+"[-]";
				}
			}
		}
	}
}

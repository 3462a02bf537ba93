/*
 * Shows one adjutant slot in the player info popup and opens the adjutant info popup when clicked.
 * Init stores the slot index, the id and both data dictionaries, which OnClick later passes on, so
 * Init must run before any click.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerInfoPopupAdjutantItem : MonoBehaviour
{
	public UISprite				spImage;
	public UILabel				lbLevel;
	private int					idx;
	private int					adjutantid;
	private Dictionary<int, UserAdjutantData>			adjutantsData;
	private Dictionary<int, UserAdjutantSkillcardData>	adjutantSkillcardsData;
	
	public void Init(int _idx, int _adjutantid, Dictionary<int, UserAdjutantData> _adjutantsData, Dictionary<int, UserAdjutantSkillcardData> _adjutantSkillcardsData)
	{
		idx						= _idx;
		adjutantid				= _adjutantid;
		adjutantsData			= _adjutantsData;
		adjutantSkillcardsData	= _adjutantSkillcardsData;
		// Slots sit 76 units apart, starting from x = -417; slot 2 lands at -417 + 152 = -265.
		transform.localPosition	= new Vector3(-417+76*idx, 160, 0);
		if(adjutantsData.ContainsKey(adjutantid))
		{
			// The id is zero-padded to three digits, so id 7 gives result_ch007; an id missing
			// from the dictionary leaves the sprite and the level label untouched.
			spImage.spriteName = string.Format("result_ch{0:000}", adjutantid);
			lbLevel.text = adjutantsData[adjutantid].levelno.ToString();
			ResourceManager.Instance.SetSpriteAtlas("CommonAdjutantAtlas", spImage, false, 1f);
		}
	}
	
	public void OnClick()
	{
		// An id of zero or less opens nothing.
		if(adjutantid > 0)
		{
			GameObject objAdjutantInfoPopup = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantInfoPopup", true);
			if(objAdjutantInfoPopup != null)
			{
				objAdjutantInfoPopup.SetActive(true);
				objAdjutantInfoPopup.GetComponent<AdjutantInfoPopup>().Init(null, adjutantid, true, adjutantsData, adjutantSkillcardsData);
			}
		}
	}
}

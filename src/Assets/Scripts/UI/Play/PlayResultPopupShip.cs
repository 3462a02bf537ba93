/*
 * Shows one slot of the result screen's fleet row, either as a ship icon with level and survivor
 * count or as an adjutant portrait with level. Each Init or InitByAdjutant call places the slot by
 * its index and toggles which child widgets are visible.
 */
using UnityEngine;

using SimpleJSON;

public class PlayResultPopupShip : MonoBehaviour 
{
	public int slotid;

	public UISprite spShipIcon;
	public UISprite spShipLevel;
	public UILabel lbShipCount;
	
	public UISprite spAdjutant;
	public UISprite spAdjutantLevelBg;
	public UILabel lbAdjutantLevel;
	
	/// <summary>
	/// Slots sit 87 units apart starting at x = -261, so slot 0 is at -261 and slot 3 at 0. The
	/// ship widgets are set only when id, specialization and level are all positive; otherwise the
	/// children keep their prefab state.
	/// </summary>
	public void Init(int _slotid, int _shipid, int _ship_specialization_id, int _ship_level, int _remaincount, int _totalcount)
	{
		slotid = _slotid;
		
		// recalc position
		transform.localPosition = new Vector3(-261 + 87 * _slotid, 0f, 0f);
		
		// show as shipicon
		if((_shipid > 0) && (_ship_specialization_id > 0) && (_ship_level > 0))
		{
			spShipIcon.gameObject.SetActive(true);
			spShipLevel.gameObject.SetActive(true);
			lbShipCount.gameObject.SetActive(true);
			spAdjutant.gameObject.SetActive(false);
			spAdjutantLevelBg.gameObject.SetActive(false);
			lbAdjutantLevel.gameObject.SetActive(false);
			
			// The icon name packs id and specialization as id * 100 + specialization, so ship 3
			// with specialization 2 gives "mss_302".
			spShipIcon.spriteName = "mss_" + (_shipid * 100 + _ship_specialization_id);
			spShipLevel.spriteName = "levelship" + _ship_level;
			lbShipCount.text = _remaincount + "/" + _totalcount;
			
			ResourceManager.Instance.SetSpriteAtlas("ShipyardIconAtlas", spShipIcon, false);
		}
	}
	
	public void InitByAdjutant(int _slotid, int _adjutantid, int _adjutantlevel)
	{
		slotid = _slotid;
		
		// recalc position
		transform.localPosition = new Vector3(-261 + 87 * _slotid, 0f, 0f);
		
		// show as adjutant icon
		if(_adjutantid > 0)
		{
			spShipIcon.gameObject.SetActive(false);
			spShipLevel.gameObject.SetActive(false);
			lbShipCount.gameObject.SetActive(false);
			spAdjutant.gameObject.SetActive(true);
			spAdjutantLevelBg.gameObject.SetActive(true);
			lbAdjutantLevel.gameObject.SetActive(true);
			
			// The adjutant id is zero-padded to three digits, so 7 gives "result_ch007". Nothing
			// is changed when the id is not positive.
			spAdjutant.spriteName = string.Format("result_ch{0:000}", _adjutantid);
			lbAdjutantLevel.text = string.Format("{0}", _adjutantlevel);
			
			ResourceManager.Instance.SetSpriteAtlas("CommonAdjutantAtlas", spAdjutant, false);
		}
	}
}

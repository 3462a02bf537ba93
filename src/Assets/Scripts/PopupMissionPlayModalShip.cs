/*
 * One slot in the required-ships grid. It places itself by slot index, shows the ship's icon and
 * required count, and turns red when the user has fewer free units than required.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using SimpleJSON;

public class PopupMissionPlayModalShip : MonoBehaviour
{
	public int slotid;
	public UISprite spBg;
	public UISprite spShipIcon;
	public UILabel lbShipCount;
	public UILabel lbShipCountX;

	public void Init(int _slotid, int _shipid, int _totalcount)
	{
		slotid = _slotid;
		// Two columns, 78 apart: slot 0 sits at (322, 112), slot 1 at (400, 112) and slot 2 at
		// (322, 34).
		transform.localPosition = new Vector3(322 + 78 * (_slotid % 2), 112 - 78 * (_slotid / 2), 0);

		if (GenericSingleton<UserInfo>.Instance.unitsData.ContainsKey(_shipid))
		{
			// If the user has no entry for the ship id, the slot keeps its previous content.
			// Specialization 11 is used unless free_unit_level > 0, so ship 101 gives "mss_10111".
			int specialization_id = 11;
			UserUnitData data = GenericSingleton<UserInfo>.Instance.unitsData[_shipid];
			if (data.free_unit_level > 0)
				specialization_id = data.free_unit_specialization_id;

			ResourceManager.Instance.SetSpriteAtlas("ShipyardIconAtlas", spShipIcon, false, 1.0f);
			spShipIcon.spriteName = "mss_" + (_shipid*100 + specialization_id);
			lbShipCount.text = _totalcount.ToString();
			if (data.free_unit_count < _totalcount)
			{
				spBg.spriteName = "result_ship2";
				lbShipCount.gradientTop = new Color32(183, 0, 0, 255);
				lbShipCount.gradientBottom = new Color32(183, 0, 0, 255);
				lbShipCountX.gradientTop = new Color32(183, 0, 0, 255);
				lbShipCountX.gradientBottom = new Color32(183, 0, 0, 255);
			}
			else
			{
				spBg.spriteName = "result_ship";
				lbShipCount.gradientTop = new Color32(154, 189, 196, 255);
				lbShipCount.gradientBottom = new Color32(154, 189, 196, 255);
				lbShipCountX.gradientTop = new Color32(154, 189, 196, 255);
				lbShipCountX.gradientBottom = new Color32(154, 189, 196, 255);
			}
		}
	}
}

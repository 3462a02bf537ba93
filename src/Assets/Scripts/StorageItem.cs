/*
 * Fills one cell of a storage list from a JSON record holding a unit id, level and count. Init
 * places the cell in a five-column grid and looks the unit up in GameManager to set its picture,
 * labels and population use. The reinstall button hands the unit back to DefenseScript, and
 * GetPopulationUse reports the cell's share of population.
 */
using SimpleJSON;
using UnityEngine;

public class StorageItem : MonoBehaviour {
	public UILabel lbName;
	public UISprite spImage;
	public UILabel lbCount;
	public UILabel lbPop;

	private StoragePopup parentPopup;

	private int unitid;
	private int unitlevel;

	private int unitcount;

	private int population_use;

	public void Init(StoragePopup _parentPopup, JSONNode item, int _idx) {
		parentPopup = _parentPopup;

		// Cells are 180 apart across and 250 down. Index 7 is column 2, row 1, placed at x 0, y
		// -300.
		transform.localPosition = new Vector3(-360 + 180 * (_idx % 5), -50 - 250 * (_idx / 5), 0f);

		unitid = item["unitid"].AsInt;
		unitlevel = item["unitlevel"].AsInt;
		unitcount = item["unitcount"].AsInt;

		population_use = 0;

		if (GameManager.Instance.unitInfos.ContainsKey(unitid)) {
			UnitInfo unitInfo = GameManager.Instance.unitInfos[unitid];

			// Combines id and level, so unit 12 at level 3 uses "1203_poppic".
			spImage.spriteName = string.Format("{0}_poppic", unitid * 100 + unitlevel);
			ResourceManager.Instance.SetSpriteAtlas("DefenseUnitItemAtlas", spImage, true, 0.5f);
			lbName.text = string.Format("{0} [60e5f5]Lv.{1}[-]", unitInfo.unitname, unitlevel);
			lbCount.text = unitcount.ToString();
			lbPop.text = unitInfo.population.ToString();

			// Stays 0 when the unit id is unknown, so unknown units add nothing to totals.
			population_use = unitInfo.population * unitcount;
		}
	}

	public void OnClickReinstall() {
		// Runs only when id, level and count are all positive; otherwise the click does nothing.
		if (unitid > 0 && unitlevel > 0 && unitcount > 0) {
			DefenseScript dScript = UIManager.Instance.uiRoot.GetComponent<DefenseScript>();
			if (dScript != null) {
				dScript.InstallStoragedUnit(unitid, unitlevel);
			}
		}
	}

	public int GetPopulationUse() {
		return population_use;
	}
}

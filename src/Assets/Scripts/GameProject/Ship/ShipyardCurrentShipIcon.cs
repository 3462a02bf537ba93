/*
 * Places one ship icon in a row centred on x = 40 at y = −220, 70 units per slot, and shows its
 * "msb_" sprite and ship count.
 */
using UnityEngine;

public class ShipyardCurrentShipIcon : MonoBehaviour {

	public UISprite spShipIcon;
	public UILabel lbShipCount;

	public void Init(int unitid, int specialization_id, int unitcount, int fleet_idx, int fleet_count) {
		const int panel_width = 70;

		// Integer arithmetic with the multiplication first: 3 icons sit at −30, 40 and 110, and 2
		// icons sit at 5 and 75.
		transform.localPosition = new Vector3( 40 - (fleet_count - 1) * panel_width / 2 + fleet_idx * panel_width, -220, 0.0f );

		int specialization_select_id = unitid * 100 + specialization_id;
		spShipIcon.spriteName = "msb_" + specialization_select_id;
		lbShipCount.text = unitcount.ToString();

		ResourceManager.Instance.SetSpriteAtlas("ShipyardIconAtlas",spShipIcon,false,1.0f);
	}
}

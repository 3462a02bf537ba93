/*
 * Draws one slot in a mission row's requirement list, either a ship type with its count or the
 * assigned adjutant with its level. Both init methods place the slot 71 units apart starting at x
 * = 57, so slot 3 sits at x = 270. When the id is missing from UserInfo, they set only the
 * position and slotid.
 */
using UnityEngine;

public class PopupMissionPanelShip : MonoBehaviour 
{
    public int slotid;
    public UISprite spShipIcon;
    public UISprite spShipLevel;
    public UILabel lbShipCount;
    public UILabel lbShipCountX;
    public UISprite spAdjutant;
    public UISprite spAdjutantLevelBg;
    public UILabel lbAdjutantLevel;

    public void Init(int _slotid, int _shipid, int _totalcount, bool dark)
    {
        slotid = _slotid;
        transform.localPosition = new Vector3(57 + 71 * _slotid, -13, 0);

        // Without data for this ship id, the sprites and labels keep whatever state they had
        // before.
        if (GenericSingleton<UserInfo>.Instance.unitsData.ContainsKey(_shipid))
        {
            // The default specialization is used when free_unit_level is 0; the icon name combines
            // the ship id and the specialization, so ship 103 with 11 gives mss_10311.
            int specialization_id = 11;

            UserUnitData unit = GenericSingleton<UserInfo>.Instance.unitsData[_shipid];
            if(unit.free_unit_level > 0)
            {
                specialization_id = unit.free_unit_specialization_id;
            }

            spShipIcon.gameObject.SetActive(true);
            spShipLevel.gameObject.SetActive(false);
            lbShipCount.gameObject.SetActive(true);
            spAdjutant.gameObject.SetActive(false);
            spAdjutantLevelBg.gameObject.SetActive(false);
            lbAdjutantLevel.gameObject.SetActive(false);


            spShipIcon.spriteName = "mss_" + (_shipid * 100 + specialization_id);
            ResourceManager.Instance.SetSpriteAtlas("ShipyardIconAtlas", spShipIcon);

            lbShipCount.text = _totalcount.ToString();
            // In-progress missions get gray count text and others get light blue; both labels get
            // a flat gradient of one color.
            if (dark)
            {
                lbShipCount.gradientTop = new Color32(135, 135, 135, 255);
                lbShipCount.gradientBottom = new Color32(135, 135, 135, 255);
                lbShipCountX.gradientTop = new Color32(135, 135, 135, 255);
                lbShipCountX.gradientBottom = new Color32(135, 135, 135, 255);
            }
            else
            {
                lbShipCount.gradientTop = new Color32(154, 189, 196, 255);
                lbShipCount.gradientBottom = new Color32(154, 189, 196, 255);
                lbShipCountX.gradientTop = new Color32(154, 189, 196, 255);
                lbShipCountX.gradientBottom = new Color32(154, 189, 196, 255);
            }
        }
    }

    public void InitByAdjutant(int _slotid, int _adjutantid)
    {
        slotid = _slotid;
        transform.localPosition = new Vector3(57 + 71 * _slotid, -13, 0);

        if (GenericSingleton<UserInfo>.Instance.adjutantsData.ContainsKey(_adjutantid))
        {
            UserAdjutantData adjutant = GenericSingleton<UserInfo>.Instance.adjutantsData[_adjutantid];

            spShipIcon.gameObject.SetActive(false);
            spShipLevel.gameObject.SetActive(false);
            lbShipCount.gameObject.SetActive(false);
            spAdjutant.gameObject.SetActive(true);
            spAdjutantLevelBg.gameObject.SetActive(true); 
            lbAdjutantLevel.gameObject.SetActive(true);

            // The adjutant id is padded to three digits for the sprite name, so id 7 gives
            // result_ch007.
            spAdjutant.spriteName = string.Format("result_ch{0:000}", _adjutantid);
            lbAdjutantLevel.text = string.Format("{0}", adjutant.levelno);
            ResourceManager.Instance.SetSpriteAtlas("CommonAdjutantAtlas", spAdjutant);
        }
    }	
}

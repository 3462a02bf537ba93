/*
 * One selectable ship in the support-request picker. shipid is set on the component, and Init
 * works out how many ships of that type the player's support cap allows. A positive count shows
 * the colour icon with the count and lets a click forward the ship to the modal. Zero shows the
 * grey icon, and a click shows a notice instead.
 */
using UnityEngine;

public class PopupSupportSelectShipItem : MonoBehaviour {
    public int shipid;
    public UISprite spShipIcon;
    public UISprite spShipIconGray;
    public UILabel lbShipCount;
    
    private PopupSupportSelectShipModal popupSupportSelectShipModal;
    private int available_count;

    public void Init(PopupSupportSelectShipModal _popupSupportSelectShipModal)
    {
        popupSupportSelectShipModal = _popupSupportSelectShipModal;
        
        if ( GameManager.Instance.unitInfos.ContainsKey(shipid) )
        {
            UnitInfo info = GameManager.Instance.unitInfos[shipid];
            
            // calc ship count
            int shipPop = info.population;
            available_count = 0;
            if ( shipPop > 0 )
                available_count = GenericSingleton<UserInfo>.Instance.support_population_max / shipPop;

            if ( available_count > 0 )
            {
                spShipIcon.gameObject.SetActive(true);
                spShipIcon.spriteName = ("msb_" + (shipid * 100 + 11));
                spShipIconGray.gameObject.SetActive(false);
                lbShipCount.gameObject.SetActive(true);
                lbShipCount.text = available_count.ToString();
            }
            else
            {
                spShipIcon.gameObject.SetActive(false);
                spShipIconGray.gameObject.SetActive(true);
                spShipIconGray.spriteName = ("msb_" + (shipid * 100 + 11));
                lbShipCount.gameObject.SetActive(false);
            }
            // Both atlases are assigned on every Init, whichever icon is shown.
            ResourceManager.Instance.SetSpriteAtlas("ShipyardIconAtlas", spShipIcon);
            ResourceManager.Instance.SetSpriteAtlas("ShipyardIconAtlasGrayRef", spShipIconGray);
        }
    }
    
    public void OnClick ()
    {
        // The count from Init also decides the click, so an item greyed in Init cannot send a
        // request.
        if ( available_count > 0 )
        {
            popupSupportSelectShipModal.RequestShip(shipid);
        }
        else
        {
            GameObject objConfirmPopup = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true);
            if ( objConfirmPopup != null )
            {
                objConfirmPopup.GetComponent<ConfirmPopup>().Init(null, null, string.Format("지원을 요청할 수 없습니다.\n워프게이트를 업그레이드하세요."));
                objConfirmPopup.SetActive(true);
            }
        }
    }
}

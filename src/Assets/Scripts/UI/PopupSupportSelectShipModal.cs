/*
 * Ship picker opened from PopupSupport. Its ten item slots are refreshed on each Init. Choosing
 * one closes the modal and hands the ship id back to PopupSupport, which sends the request.
 */
using UnityEngine;

public class PopupSupportSelectShipModal : PopupModal {
    public UILabel lbTitle;
    public UILabel lbDesc;

    public PopupSupportSelectShipItem shipItem01;
    public PopupSupportSelectShipItem shipItem02;
    public PopupSupportSelectShipItem shipItem03;
    public PopupSupportSelectShipItem shipItem04;
    public PopupSupportSelectShipItem shipItem05;
    public PopupSupportSelectShipItem shipItem06;
    public PopupSupportSelectShipItem shipItem07;
    public PopupSupportSelectShipItem shipItem08;
    public PopupSupportSelectShipItem shipItem09;
    public PopupSupportSelectShipItem shipItem10;

    private PopupSupport popupSupport;

    public void Init(PopupSupport _popupSupport)
    {
        // init modal
        InitModal(_popupSupport);
        popupSupport = _popupSupport;
        // update with current data
        Refresh();
        // show modal
        if ( IsShow() )
        {
            // If the modal is already open, it is hidden and marked to reopen instead of being
            // shown again.
            Hide();
            SetReopen();
        }
        else
        {
            Show();
        }
    }
    
    public void Refresh()
    {
        shipItem01.Init(this);
        shipItem02.Init(this);
        shipItem03.Init(this);
        shipItem04.Init(this);
        shipItem05.Init(this);
        shipItem06.Init(this);
        shipItem07.Init(this);
        shipItem08.Init(this);
        shipItem09.Init(this);
        shipItem10.Init(this);
        
        lbTitle.text = "지원 요청";
        lbDesc.text = "지원 요청할 함선을 선택하세요.";
    }
    
    public void RequestShip(int _ship_id)
    {
        // The modal closes before the request is sent through PopupSupport.
        OnClose();
        popupSupport.RequestShip(_ship_id);
    }
}

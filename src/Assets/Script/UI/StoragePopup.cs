/*
 * A full-screen popup that lists stored items from server data and shows defense and storage
 * population gauges. Init shows the popup at once in an empty state and requests the data after a
 * short delay. ProcessNetworkMessage keeps the returned array and calls Refresh again to build the
 * list. Refresh reuses the StorageItem children under the scroll view, creates more when the data
 * is longer, and sums their population use for the storage counter. The add-population button asks
 * for confirmation and then opens the shop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class StoragePopup : PopupFullscreen
{
    public UISprite spBgImage;
    public GameObject objPopGauge;
    public UILabel lbPopNumber;
    public UILabel lbPopLabel;
    public UILabel lbPopStorageNumber;
    public UILabel lbPopStorageLabel;
    public UILabel lbTitle;
    public UILabel lbWarning;
    public UIScrollView scrollView;

    /// <summary>
    /// Last array received from the server; null until the first successful response.
    /// </summary>
    JSONNode storagedata;
	
	public void Init()
	{
        InitPopup();

        // An empty pass runs first, so the popup can be shown before any data arrives.
        Refresh(true);

        if (IsShow() == false)
            Show();

        StartCoroutine(NetworkInit());
	}

    private IEnumerator NetworkInit()
    {
        //잠시 다른 네트워크 작업(배 동기화)를 기다려서 순서 꼬이는 문제 방지
        yield return new WaitForSeconds(0.2f);
        // Sets network_waiting, which the get_storage_data handler clears on both success and
        // failure.
        NetworkManager.Instance.SendPacketToGameServer(this, "get_storage_data", null, true);
        network_waiting = true;
    }

    public void Refresh(bool showEmpty)
    {
        ResourceManager.Instance.SetSpriteAtlas("FullBgAtlas", spBgImage, false, 1f);

        int total_pop = 0;
        //우선 전부 다 끈다
        StorageItem[] settedps = scrollView.transform.GetComponentsInChildren<StorageItem>(true);
        for (int i = 0, imax = settedps.Length; i < imax; ++i)
            settedps[i].gameObject.SetActive(false);

        if (showEmpty == false)
        {
            int item_count = 0;
            int dummypad_y_pos = 0;
            if (storagedata != null)
            {
                StorageItem storageitem = null;
                JSONArray dataarray = storagedata.AsArray;
                for (int i = 0; i < dataarray.Count; ++i)
                {
                    JSONNode spdata = dataarray[i];

                    // Existing items are reused by position, and entries beyond them instantiate a
                    // new StorageItem under the scroll view. After a longer list, the extra items
                    // stay in the hierarchy, and later refreshes hide them.
                    if (i < settedps.Length)
                    {
                        settedps[i].gameObject.SetActive(true);
                        storageitem = settedps[i];
                    }
                    else
                    {
                        GameObject item_obj = ResourceManager.Instance.CreateObject("UI", "StorageItem", scrollView.gameObject, false);
                        storageitem = item_obj.GetComponent<StorageItem>();
                    }

                    // After Init, the local y of the last item is kept as dummypad_y_pos, and the
                    // dummy padding background is placed at that height.
                    storageitem.Init(this, spdata, item_count);
                    total_pop += storageitem.GetPopulationUse();

                    dummypad_y_pos = Mathf.RoundToInt(storageitem.transform.localPosition.y);
                    ++item_count;
                }
            }      

            // Data that is present but holds an empty array shows the warning, just as the
            // showEmpty path does.
            if (item_count == 0)
            {
                lbWarning.gameObject.SetActive(true);
            }
            else
            {
                lbWarning.gameObject.SetActive(false);
            }

            //더미 패딩
            scrollView.transform.Find("dummyPaddingBg").transform.localPosition = new Vector3(0f, (float)dummypad_y_pos, 0f);

            //스크롤 뷰 당겨온다.
            scrollView.ResetPosition();
        }
        else
        {
            lbWarning.gameObject.SetActive(true);
        }

        int defense_population_use = GenericSingleton<UserInfo>.Instance.defense_population_use;
        int defense_population_max = GenericSingleton<UserInfo>.Instance.defense_population_max;
        // Gauge width is use divided by max, capped at 1: 30 of 40 gives 0.75 and 50 of 40 gives
        // 1. A max of 0 or less gives 0, so nothing divides by zero.
        if (defense_population_max > 0)
        {
            if (defense_population_use < defense_population_max)
                objPopGauge.transform.localScale = new Vector3((float)defense_population_use / (float)defense_population_max, 1f, 1f);
            else
                objPopGauge.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        else
        {
            objPopGauge.transform.localScale = new Vector3(0f, 1f, 1f);
        }

        lbPopLabel.text = "위성 인구수";
        // [5bc0d2]...[-] is NGUI colour markup around the max value, and {0:0} prints whole
        // numbers.
        lbPopNumber.text = string.Format("{0:0} / [5bc0d2]{1:0}[-]", defense_population_use, defense_population_max);

        lbPopStorageLabel.text = "격납고 인구수";
        // Capacity is the base max plus the added max. The used figure is the item total built
        // above, so it reads 0 on the empty pass.
        lbPopStorageNumber.text = string.Format("{0:0} / [5bc0d2]{1:0}[-]",
            total_pop, GenericSingleton<UserInfo>.Instance.storage_population_max + GenericSingleton<UserInfo>.Instance.storage_population_max_add);

        lbTitle.text = "위성 격납고";
    }

    public void OnClickAddPop()
    {
        // Passes this object and the method name OnClickAddPopOk to the popup as its OK callback.
        GameObject popup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
        if (popup != null)
        {
            string msg = "로봇관리소의 위성 격납고 최대 인구수입니다.\n격납고의 최대 인구수를 증가시키기 위하여 상점으로 이동하시겠습니까?";
            popup.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickAddPopOk", null, msg);
            popup.SetActive(true);
        }
    }

    public void OnClickAddPopOk()
    {
        string category = "etc";
        // Sends the player to the shop's etc category at item 40002.
        int item_id = 40002;          //하드코딩
        GameManager.Instance.GotoShop(category, item_id);
    }

    //=========< 네트워킹 콜백 >==========
    public override void ProcessNetworkMessage(string order, JSONNode data)
    {
        switch (order)
        {
            case "get_storage_data":
                // A positive ret means success: the handler syncs the server time, keeps
                // storagedata and rebuilds the list. Otherwise it only clears network_waiting, and
                // the popup stays empty.
                if (data["ret"].AsInt > 0)
                {
                    network_waiting = false;

                    GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);

                    storagedata = data["storagedata"];

                    Refresh(false);
                }
                else
                {
                    network_waiting = false;
                }
                break;
            default:
                // Any other order goes to the base popup handler.
                base.ProcessNetworkMessage(order, data);
                break;
        }
    }
}

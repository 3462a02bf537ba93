/*
 * Shows one building tile in the planet grid with picture, name, level and, while an upgrade runs,
 * a countdown to its completion time. Init reads the building table and user data and picks one of
 * four looks: upgrading, built, unbuilt but upgradable, or locked. Update ticks the countdown once
 * a second and, at zero, asks the server once for fresh planet data, whose reply makes the parent
 * re-Init every tile. Tapping the tile opens the construction modal for this building.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class PopupBuildItem : MonoBehaviour
{
	public UISprite spImage;
	public UISprite spUpgrading;
	public UILabel lbUpgradingTimer;
	public UILabel lbName;
	
    /// <summary>
    /// Kept only to pass on to the construction modal.
    /// </summary>
    PopupFullscreen parentFullPopup;
	public int buildingId;
    int level;
    int upgradetime;
    int buildtime;
    bool upgradable;

    DateTime completedate;
    string complete_msg;
    bool refresh_called;

    NetworkMessageReceiver receiver;
	
    /// <summary>
    /// Time.time of the last countdown update; 0 makes the first Update run at once.
    /// </summary>
    float lastupdatetime;
	
    public void Init(PopupFullscreen _parentFullPopup, int _buildingId)
    {
        parentFullPopup = _parentFullPopup;
		buildingId = _buildingId;

		if (GameManager.Instance.buildingInfos.ContainsKey(buildingId))
		{
			BuildingInfo info = GameManager.Instance.buildingInfos[buildingId];
			// 현재 레벨 데이타 갱신
            if (GenericSingleton<UserInfo>.Instance.buildingData.ContainsKey(buildingId))
            {
                UserBuildingData buildingData = GenericSingleton<UserInfo>.Instance.buildingData[buildingId];
                gameObject.SetActive(true);
                level = buildingData.level;
                upgradetime = buildingData.upgradeTime;
                // Upgradable means the user data lists no required buildings.
                upgradable = (buildingData.requiredBuildings.Count == 0) ? true : false;
                if (upgradetime > 0)
                {
                    // Sprite names use the id modulo 100, e.g. building 103 gives
                    // "buildpoppic003"; the locked look adds "_2".
                    spImage.spriteName = "buildpoppic00" + (buildingId % 100);
                    spUpgrading.gameObject.SetActive(true);
                    lbName.text = string.Format("{0} [60e5f5]Lv.{1}[-]", info.buildingName, level);
                    buildtime = 0;
                    if (level < info.buildingLevels.Count)
                    {
                        // Since levels are stored at index level - 1, index level holds the next
                        // level; its build time is cut by reduce_build_time percent, e.g. 600 with
                        // 20 gives 480.
                        BuildingLevel data = info.buildingLevels[level];
                        if (data.buildtime > 0)
                            buildtime = Mathf.RoundToInt(data.buildtime * (100f - GenericSingleton<UserInfo>.Instance.reduce_build_time) * 0.01f);
                    }


                    completedate = GameUtils.ToDateTime(upgradetime);
                    complete_msg = GameManager.Instance.GetBuildingUpgradeMessage(buildingId, level+1);
                    refresh_called = false;
                    // Looked up three parents above the tile and used to send the refresh request;
                    // if absent, no request is sent.
                    receiver = transform.parent.parent.parent.GetComponent<NetworkMessageReceiver>();
                }
                else if (level > 0)
                {
                    spImage.spriteName = "buildpoppic00" + (buildingId % 100);
                    spUpgrading.gameObject.SetActive(false);
                    lbName.text = string.Format("{0} [60e5f5]Lv.{1}[-]", info.buildingName, level);
                }
                else if (upgradable)
                {
                    spImage.spriteName = "buildpoppic00" + (buildingId % 100);
                    spUpgrading.gameObject.SetActive(false);
                    lbName.text = string.Format("{0}", info.buildingName);
                }
                else
                {
                    spImage.spriteName = "buildpoppic00" + (buildingId % 100) + "_2";
                    spUpgrading.gameObject.SetActive(false);
                    lbName.text = string.Format("[898989]{0}[-]", info.buildingName);
                }
            }
			
		}
	}
	void Update()
	{
		if (upgradetime > 0)
		{
			// Limits updates to once per second of game time.
			if (lastupdatetime == 0 || lastupdatetime + 1 <= Time.time)
			{
			    lastupdatetime = Time.time;

                int realseconds = (int)(completedate - DateTime.Now).TotalSeconds;

                if (realseconds < 0)
                {
                    realseconds = 0;
                    // Allows one request and message per Init; the next Init, after the reply,
                    // resets it.
                    if (!refresh_called)
                    {
                        refresh_called = true;
                        // Nothing is sent or shown in visit mode or with showMessageMode off,
                        // though the timer still shows 0.
                        if (!GameManager.Instance.isVisitMode && GameManager.Instance.showMessageMode)
                        {
                            if (receiver != null)
                                NetworkManager.Instance.SendPacketToGameServer(receiver, "get_planet_data");

                            if (complete_msg != null && complete_msg != string.Empty)
                                UIManager.Instance.ShowInstantMessage(complete_msg, 3);
                        }
                    }
                }

                if (lbUpgradingTimer != null)
                    lbUpgradingTimer.text = GameUtils.SecondsToTimeFormat(realseconds);
			}
		}
	}

    public void OnClickBuildingBg()
    {
        if (buildingId > 0)
        {
            // 업그레이드 모달 팝업 생성(애니메이션을 위한 모달 팝업 컨테이너)
            GameObject itemModalPopup = UIManager.Instance.GetInstantPanelPopup("UI", "PopupBuildItemConstructionModal", true);
            if (itemModalPopup != null)
            {
                itemModalPopup.SetActive(true);
                itemModalPopup.GetComponent<PopupBuildItemConstructionModal>().Init(parentFullPopup, buildingId);
            }
        }
    }
}

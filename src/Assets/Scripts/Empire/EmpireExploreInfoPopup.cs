/*
 * Full-screen popup listing the empire explore raid members. Init sets the fixed texts, shows the
 * popup and starts a coroutine that requests member data after a short delay.
 * ProcessNetworkMessage then rebuilds the scroll list from the reply, reusing existing member
 * panels before creating new ones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class EmpireExploreInfoPopup : PopupFullscreen
{
	public UILabel lbTitle;
	public UILabel lbSubTitle;
	public UILabel lbSubTitleDesc;

    public UIScrollView svMemberScrollView;



	public void Init()
    {
        InitPopup();

        lbTitle.text = "제국 탐험 토벌대";
        lbSubTitle.text = "참여 현황";
        lbSubTitleDesc.text = "- 제국 토벌은 24시간 이내에 1인당 2번의 공격 기회가 주어집니다.";

        Refresh(true);

        if (IsShow() == false)
        {
            Show();
        }

        StartCoroutine(NetworkInit());
    }

    IEnumerator NetworkInit()
    {
        // Waits 0.2 seconds before sending; network_waiting is raised once the packet is out and
        // cleared by either reply branch.
        yield return new WaitForSeconds(0.2f);

        NetworkManager.Instance.SendPacketToLoginServer(this, "get_empire_explore_member");
        network_waiting = true;
    }

    public void Refresh(bool showEmpty)
    {
        svMemberScrollView.UpdatePositionForce();
    }

    public override void ProcessNetworkMessage(string order, JSONNode data)
    {
        switch (order)
        {
            case "get_empire_explore_member":
                if (data["ret"].AsInt > 0)
                {
                    network_waiting = false;

					// includeInactive is true so panels hidden by an earlier reply are found and
					// reused.
					EmpireExploreInfoPopupMemberPanel[] members = svMemberScrollView.GetComponentsInChildren<EmpireExploreInfoPopupMemberPanel>(true);
                    for (int i = 0, cnt = members.Length; i < cnt; ++i)
                    {
                        members[i].gameObject.SetActive(false);
                    }

                    JSONNode mapData = data["memberdata"];
                    if (mapData != null)
					{
                        JSONArray mapJsonArr = mapData.AsArray;
						// Entry i goes to existing panel i when there is one; extra entries get
						// new panels. The number of panel objects therefore only grows, while the
						// number shown matches the reply.
						for (int i = 0; i < mapJsonArr.Count; i++)
						{
							JSONNode member = mapJsonArr[i];
							if (i < members.Length)
							{
                                members[i].gameObject.SetActive(true);
                                members[i].Init(member, i);
							}
							else
							{
								GameObject goSub = ResourceManager.Instance.CreateObject("UI", "EmpireExploreInfoPopupMemberPanel", svMemberScrollView.gameObject);
                                goSub.GetComponent<EmpireExploreInfoPopupMemberPanel>().Init(member, i);
							}
						}
					}
                    Refresh(false);
                }
                else
                {
                    // A failed reply only clears the waiting flag, leaving the previous rows as
                    // they were.
                    network_waiting = false;
                }
                break;

            default:
                base.ProcessNetworkMessage(order, data);
                break;
        }
    }
}

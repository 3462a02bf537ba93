/*
 * Draws one row of the explore raid member list. It shows up to two circles for the member's
 * attempts, each colored by success, or a fixed label when there were none, and fills the shared
 * player info block.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class EmpireExploreInfoPopupMemberPanel : MonoBehaviour
{
    public PlayerInfo playerInfo;
	public GameObject objPlayCircle1;
	public GameObject objPlayCircle2;
	public UISprite spPlayCircle1Bg;
	public UISprite spPlayCircle2Bg;
	public UILabel lbPlayCircle1;
    public UILabel lbPlayCircle2;
    public UILabel lbDesc;

	List<int> plays;
    List<int> playssuccess;

    public void Init(JSONNode member, int _idx)
    {
        // Rows sit 70 units apart starting at y 60, e.g. index 2 lands at -80.
        gameObject.transform.localPosition = new Vector3(0, 60 - (70 * _idx), 0);

        plays = GameUtils.GetPacketIntList(member["plays"].Value);
        playssuccess = GameUtils.GetPacketIntList(member["playssuccess"].Value);

        // playssuccess is read at the same indexes as plays, so it needs at least as many entries.
        // Only the first two attempts are drawn.
        if (plays.Count > 0)
        {
            objPlayCircle1.SetActive(true);
            lbDesc.gameObject.SetActive(false);

			if (playssuccess[0] == 1)
			{
				spPlayCircle1Bg.spriteName = "explore_stage2";
            }
			else
			{
				spPlayCircle1Bg.spriteName = "explore_stage3";
            }
            lbPlayCircle1.text = string.Format("{0:00}", plays[0]);

            if (plays.Count > 1)
            {
				if (playssuccess[1] == 1)
				{
					spPlayCircle2Bg.spriteName = "explore_stage2";
				}
				else
				{
					spPlayCircle2Bg.spriteName = "explore_stage3";
				}
                lbPlayCircle2.text = string.Format("{0:00}", plays[1]);
                objPlayCircle2.SetActive(true);

                // With two circles the first one moves left to 240 to make room; a lone circle
                // sits at 270.
                objPlayCircle1.transform.localPosition = new Vector3(240f, 0f, 0f);

            }
			else
			{
				objPlayCircle2.SetActive(false);
                objPlayCircle1.transform.localPosition = new Vector3(270f, 0f, 0f);
			}
        }
        else
        {
			objPlayCircle1.SetActive(false);
			objPlayCircle2.SetActive(false);

            lbDesc.gameObject.SetActive(true);
            lbDesc.text = "참여안함";
        }


        playerInfo.Init(member["accountno"].AsLong, member["nickname"].Value, member["userlevel"].AsInt, member["ranking_point"].AsInt, member["rank"].AsInt, 209);
    }
}

/*
 * Fills a player badge with nickname, level and ranking emblem, and opens a nickname popup for
 * that account when clicked.
 */
using UnityEngine;

public class PlayerInfo : MonoBehaviour
{
    public UILabel lbNickname;
    public UILabel lbLevel;
    public UISprite spRankingEmblem;

    private long accoutno;
    /// <summary>
    /// Stays 210 until Init replaces it, and is passed to the popup opened by OnClickProfile.
    /// </summary>
    private int depth = 210;

    public void Init(long _accoutno, string nickname, int userlevel, int ranking_point, int rank, int _depth)
    {
        accoutno = _accoutno;
        depth = _depth;

        lbNickname.text = nickname;
        lbLevel.text = "Lv." + userlevel;

        int ranking_division = 1;
        int ranking_division_level = 1;
        int ranking_emblem_level = 1;
        
        GameManager.Instance.GetRankingLeagueInfo(ranking_point, rank,
            out ranking_division, out ranking_division_level, out ranking_emblem_level);

        // The emblem level from GameManager is padded to two digits, so level 7 gives offense_07_s
        // and level 12 gives offense_12_s.
        spRankingEmblem.spriteName = string.Format("offense_{0:00}_s", ranking_emblem_level);
        ResourceManager.Instance.SetSpriteAtlas("PlayerEmblemAtlas", spRankingEmblem);
    }

    public void OnClickProfile()
    {
        GameObject popupNickname = UIManager.Instance.GetInstantPanelPopup("UI", "NicknameClickPanel", true);
        if (popupNickname != null)
        {
            popupNickname.SetActive(true);
            popupNickname.GetComponent<NicknameClickPanel>().Init(depth, transform, accoutno);
        }
    }
}

/*
 * Fills the war-report card shown inside a chat message. Init copies the report's fields and
 * derives both sides' league emblems, the outcome text and the looted resource totals. It also
 * orients the arrow by which side the viewer took. The nickname handlers open the nickname menu
 * for either account. OnClickReplay loads the stored battle into the Play scene: it writes the
 * shared PlayInfo flags and the battle server address, then switches scenes.
 */
using UnityEngine;
using SimpleJSON;

public class EmpireChatMessageReportPanel : MonoBehaviour
{
    public UISprite spBg;
    public UILabel lbResult;
    public UILabel lbNickname;
    public UISprite spEmblem;
    public UILabel lbOpponentNickname;
    public UISprite spOpponentEmblem;
    public UISprite spArrow;
    public UILabel lbCrystalNum;
    public UILabel lbGasNum;
    public UILabel lbAntimatterNum;

    long accountno;
    long warsimno;
    int i_am_attacker;
    long opponentno;
    int winner;
    int destroy_percent;
    int defenderpower;
    int attacker_ranking;
    int attacker_ranking_get;
    int attacker_rank;
    int defender_ranking;
    int defender_ranking_get;
    int defender_rank;
    int steal_crystal;
    int steal_gas;
    int steal_antimatter;
    int attacker_bonus_crystal;
    int attacker_bonus_gas;
    int attacker_bonus_antimatter;

    /// <summary>
    /// Battle server address taken from the report; replay is refused while it is empty.
    /// </summary>
    string warsimServerUri = string.Empty;
    string opponentnickname = string.Empty;

    public void Init(JSONNode report, string nickname)
    {
        accountno = report["accountno"].AsLong;
        warsimno = report["warsimno"].AsLong;
        warsimServerUri = (string)report["warserver"];
        i_am_attacker = report["i_am_attacker"].AsInt;
        opponentno = report["opponentno"].AsLong;
        opponentnickname = (string)report["opponentnickname"];
        winner = report["winner"].AsInt;
        destroy_percent = report["destroy_percent"].AsInt;
        defenderpower = report["defenderpower"].AsInt;
        attacker_ranking = report["attacker_ranking"].AsInt;
        attacker_ranking_get = report["attacker_ranking_get"].AsInt;
        attacker_rank = report["attacker_rank"].AsInt;
        defender_ranking = report["defender_ranking"].AsInt;
        defender_ranking_get = report["defender_ranking_get"].AsInt;
        defender_rank = report["defender_rank"].AsInt;
        steal_crystal = report["steal_crystal"].AsInt;
        steal_gas = report["steal_gas"].AsInt;
        steal_antimatter = report["steal_antimatter"].AsInt;
        attacker_bonus_crystal = report["attacker_bonus_crystal"].AsInt;
        attacker_bonus_gas = report["attacker_bonus_gas"].AsInt;
        attacker_bonus_antimatter = report["attacker_bonus_antimatter"].AsInt;

        lbNickname.text = nickname;
        lbOpponentNickname.text = opponentnickname;

        // 공수 티어 계산
        int myTierLevel = 1;
        int myLeagueLevel = 1;
        int myLeagueRankingLevel = 1;
        // The attacker's and the defender's ranking values go through the same lookup. Despite the
        // names, my* always holds the attacker's result and opponent* the defender's. Only the
        // third output, the league ranking level, is used below.
        GameManager.Instance.GetRankingLeagueInfo(attacker_ranking, attacker_rank, out myTierLevel, out myLeagueLevel, out myLeagueRankingLevel);

        int opponentTierLevel = 1;
        int opponentLeagueLevel = 1;
        int opponentLeagueRankingLevel = 1;
        GameManager.Instance.GetRankingLeagueInfo(defender_ranking, defender_rank, out opponentTierLevel, out opponentLeagueLevel, out opponentLeagueRankingLevel);

        // Because my* holds the attacker, the swap in the else branch keeps spEmblem on the side
        // of lbNickname. An attacker sees the attacker emblem there with the arrow at +90 degrees;
        // a defender sees the defender emblem with the arrow at -90. A level of 3 gives the sprite
        // name offense_03_s.
        if (i_am_attacker == 1)
        {
            spEmblem.spriteName = string.Format("offense_{0:00}_s", myLeagueRankingLevel);
            spOpponentEmblem.spriteName = string.Format("offense_{0:00}_s", opponentLeagueRankingLevel);

            spArrow.transform.localEulerAngles = new Vector3(0, 0, 90);
        }
        else
        {
            spEmblem.spriteName = string.Format("offense_{0:00}_s", opponentLeagueRankingLevel);
            spOpponentEmblem.spriteName = string.Format("offense_{0:00}_s", myLeagueRankingLevel);

            spArrow.transform.localEulerAngles = new Vector3(0, 0, -90);
        }
        ResourceManager.Instance.SetSpriteAtlas("PlayerEmblemAtlas", spEmblem, false, 1f);
        ResourceManager.Instance.SetSpriteAtlas("PlayerEmblemAtlas", spOpponentEmblem, false, 1f);

        // winner 1 means the attacker won and 2 the defender; the text is chosen from the viewer's
        // side. Any other combination leaves the label's earlier text.
        if (i_am_attacker == 1 && winner == 1)
        {
            lbResult.text = "[bed9dc]공격성공[-]";
        }
        else if (i_am_attacker == 1 && winner == 2)
        {
            lbResult.text = "[bed9dc]공격실패[-]";
        }
        else if (i_am_attacker == 0 && winner == 2)
        {
            lbResult.text = "[bed9dc]방어성공[-]";
        }
        else if (i_am_attacker == 0 && winner == 1)
        {
            lbResult.text = "[bed9dc]방어실패[-]";
        }

        string str_color = "e7f6fb";

        // Each shown amount is the stolen value plus the attacker bonus, with thousands
        // separators, e.g. 12000 + 345 gives 12,345.
        lbCrystalNum.text = string.Format("[{1}]{0:#,##0}[-]", steal_crystal + attacker_bonus_crystal, str_color);
        lbGasNum.text = string.Format("[{1}]{0:#,##0}[-]", steal_gas + attacker_bonus_gas, str_color);

        // The antimatter label appears only when its total is positive.
        if (steal_antimatter + attacker_bonus_antimatter > 0)
        {
            lbAntimatterNum.gameObject.SetActive(true);
            lbAntimatterNum.text = string.Format("[{1}]{0:#,##0}[-]", steal_antimatter + attacker_bonus_antimatter, str_color);
        }
        else
        {
            lbAntimatterNum.gameObject.SetActive(false);
        }
    }

    public void OnClickMyNickname()
    {
		GameObject goNicknameClickPanel = UIManager.Instance.GetInstantPanelPopup("UI", "NicknameClickPanel");
		if (goNicknameClickPanel != null)
		{
			goNicknameClickPanel.SetActive(true);
			// Anchors the menu to the nickname label and passes the report's account number.
			goNicknameClickPanel.GetComponent<NicknameClickPanel>().Init(204, lbNickname.transform, accountno);
		}
    }

    public void OnClickOpponentNickname()
    {
		GameObject goNicknameClickPanel = UIManager.Instance.GetInstantPanelPopup("UI", "NicknameClickPanel");
		if (goNicknameClickPanel != null)
		{
			goNicknameClickPanel.SetActive(true);
			// Same menu for the other side, anchored to its label and using opponentno.
			goNicknameClickPanel.GetComponent<NicknameClickPanel>().Init(204, lbOpponentNickname.transform, opponentno);
		}
    }

    public void OnClickReplay()  // 팝업창 - 다시보기 버튼
    {
        // Both a battle number and a server address are required; otherwise the click does
        // nothing.
        if (warsimno > 0 && warsimServerUri != string.Empty)
        {
            // Every mode flag is reset so nothing from an earlier attack, exercise, revenge,
            // tutorial or resumed battle carries into the replay. explore_mission is false because
            // this replay comes from a chat war report.
            GenericSingleton<PlayInfo>.Instance.explore_mission = false;
            GenericSingleton<PlayInfo>.Instance.replay_mode = true;
            GenericSingleton<PlayInfo>.Instance.forceshow = false;
            GenericSingleton<PlayInfo>.Instance.iam_attacking_now = false;
            GenericSingleton<PlayInfo>.Instance.is_excersice = false;
            GenericSingleton<PlayInfo>.Instance.is_revenge = false;
            GenericSingleton<PlayInfo>.Instance.is_tutorial_first_attack = false;
            GenericSingleton<PlayInfo>.Instance.is_tutorial_replay = false;
            GenericSingleton<PlayInfo>.Instance.is_resumed = false;
            GenericSingleton<PlayInfo>.Instance.warsimno = warsimno;
            // The battle number and server address are in place before the scene change is
            // requested.
            NetworkManager.Instance.WarsimServerUri = warsimServerUri;

            GameManager.Instance.ChangeScene("Play");

            SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
        }
    }
}

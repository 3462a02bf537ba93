/*
 * Shows one play record of an empire explore stage. Init places the row, computes how long ago the
 * play happened, styles the card and result by success and fills the player info. OnClickReplay
 * opens that battle in the Play scene as an explore-mission replay.
 */
using UnityEngine;
using SimpleJSON;

public class EmpireExploreStagePlayReportPanel : MonoBehaviour
{
    public UISprite spBg;
    public UILabel lbResult;
    public UILabel lbRegTime;
    public PlayerInfo playerInfo;

    int explorestageid;
    long warsimno;
    int regtime;
    int success;

    string warsimServerUri = string.Empty;

    public void Init(JSONNode report, int _report_idx, int _explorestageid)
    {
        // Rows step down 80 units from y 180, e.g. index 3 sits at -60.
        gameObject.transform.localPosition = new Vector3(0, 180 - (80 * _report_idx), 0);

        explorestageid = _explorestageid;
        warsimno = report["warsimno"].AsLong;
        warsimServerUri = (string)report["warserver"];

        // Only positive server times are converted; otherwise regtime stays 0.
        if (report["regtime"].AsInt > 0)
        {
            regtime = GameManager.Instance.ServerTimeToClientTime(report["regtime"].AsInt);
        }
        else
        {
            regtime = 0;
        }
        // Elapsed time is computed once here and never refreshed; a future time is clamped to zero
        // seconds.
        System.TimeSpan time_span = System.DateTime.Now - GameUtils.ToDateTime(regtime);

        int diffSecs = (int)time_span.TotalSeconds;
        if (diffSecs < 0)
        {
            diffSecs = 0;
        }

        success = report["success"].AsInt;
        // Any value other than 1 counts as failure, with its own background sprite and color tags.
        if (success == 1)
        {
            spBg.spriteName = "explore_pan_s";

            lbResult.text = "[bed9dc]성공[-]";

            lbRegTime.text = string.Format("[a0b7bf]{0} 전[-]", GameUtils.SecondsToTimeString(diffSecs));
        }
        else
        {
            spBg.spriteName = "explore_pan_f";

            lbResult.text = "[d49fa0]실패[-]";

            lbRegTime.text = string.Format("[b08686]{0} 전[-]", GameUtils.SecondsToTimeString(diffSecs));
        }

        playerInfo.Init(report["accountno"].AsLong, report["nickname"].Value, report["userlevel"].AsInt, report["ranking_point"].AsInt, report["rank"].AsInt, 209);
    }

    public void OnClickReplay()  // 팝업창 - 다시보기 버튼
    {
        if (warsimno > 0 && warsimServerUri != string.Empty)
        {
            // Unlike the chat report replay, explore_mission is true, and the stage id is stored
            // with the battle number.
            GenericSingleton<PlayInfo>.Instance.explore_mission = true;
            GenericSingleton<PlayInfo>.Instance.replay_mode = true;
            GenericSingleton<PlayInfo>.Instance.forceshow = false;
            GenericSingleton<PlayInfo>.Instance.iam_attacking_now = false;
            GenericSingleton<PlayInfo>.Instance.is_excersice = false;
            GenericSingleton<PlayInfo>.Instance.is_revenge = false;
            GenericSingleton<PlayInfo>.Instance.is_tutorial_first_attack = false;
            GenericSingleton<PlayInfo>.Instance.is_tutorial_replay = false;
            GenericSingleton<PlayInfo>.Instance.is_resumed = false;
            GenericSingleton<PlayInfo>.Instance.warsimno = warsimno;
            GenericSingleton<PlayInfo>.Instance.explorestageid = explorestageid;
            NetworkManager.Instance.WarsimServerUri = warsimServerUri;

            GameManager.Instance.ChangeScene("Play");

            SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
        }
    }
}

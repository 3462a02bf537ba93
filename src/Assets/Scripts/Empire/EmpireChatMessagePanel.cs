/*
 * Renders one empire chat entry from a server JSON message. Init places the entry and fills the
 * nickname, then takes one of two paths. If the message carries a war simulation number and a
 * matching report exists, it embeds a war-report card; otherwise it shows the text in a color
 * picked by role. The posting time is converted once in Init and turned into an elapsed-time label
 * by RefreshTime, which can be called again to update it. GetHeight gives the space the entry
 * needs.
 */
using UnityEngine;
using SimpleJSON;

public class EmpireChatMessagePanel : MonoBehaviour
{
    public UILabel lbNickname;
    public UILabel lbMessage;
    public UILabel lbRegTime;
    /// <summary>
    /// Created on the first report message and then kept, so re-initialising the same entry reuses
    /// one card instead of adding another child.
    /// </summary>
    EmpireChatMessageReportPanel empireChatMessageReportPanel;

    long accountno;
    long warsimno;
    int regdate;

    public void Init(JSONNode message, bool is_emperor, bool is_minister, int _last_message_y, JSONNode warreports)
    {
        gameObject.transform.localPosition = new Vector3(-435, _last_message_y, 0);

        accountno = message["accountno"].AsLong;
        warsimno = message["warsimno"].AsLong;
        lbNickname.text = message["nickname"].Value;
        // The message label gets what is left of a 530-unit row after the nickname, e.g. a
        // 130-wide nickname leaves 400.
        lbMessage.width = 530 - lbNickname.width;

        if (warsimno > 0 && warreports != null)
        {
            lbMessage.text = string.Empty;
            if (empireChatMessageReportPanel == null)
            {
                GameObject goEmpire = ResourceManager.Instance.CreateObject("UI", "EmpireChatMessageReportPanel", gameObject);
                empireChatMessageReportPanel = goEmpire.GetComponent<EmpireChatMessageReportPanel>();
                goEmpire.transform.localPosition = new Vector3(285, -70, 0);
            }
            bool warreport_show = false;
            // Linear search for the report with the same warsimno; the first match wins and ends
            // the loop.
            for (int i = 0; i < warreports.AsArray.Count; i++)
            {
                JSONNode report = warreports.AsArray[i];
                if (report["warsimno"].AsLong == warsimno)
                {
                    empireChatMessageReportPanel.gameObject.SetActive(true);
                    empireChatMessageReportPanel.Init(report, message["nickname"].Value);
                    warreport_show = true;
                    break;
                }
            }
            // No matching report: the card is hidden and a fixed notice takes the text label
            // instead.
            if (warreport_show == false)
            {
                lbMessage.text = "보고서가 삭제되었습니다.";
                empireChatMessageReportPanel.gameObject.SetActive(false);
            }
        }
        else
        {
            // Either flag gives the role color; otherwise messages from the local account get a
            // second color tag and all others a third.
            if (is_emperor || is_minister)
            {
                lbMessage.text = string.Format("[ffd92a]{0}[-]", message["message"].Value);
            }
            else
            {
                if (GenericSingleton<UserInfo>.Instance.accountno == accountno)
                {
                    lbMessage.text = string.Format("[60e5f5]{0}[-]", message["message"].Value);
                }
                else
                {
                    lbMessage.text = string.Format("[ffffff]{0}[-]", message["message"].Value);
                }
            }

            // A reused entry may still hold a card from an earlier report message, so it is hidden
            // here.
            if (empireChatMessageReportPanel != null)
            {
                empireChatMessageReportPanel.gameObject.SetActive(false);
            }
        }

        regdate = message["regdate"].AsInt;
        // Only positive times are converted; a missing time stays 0.
        if (regdate > 0)
        {
            regdate = GameManager.Instance.ServerTimeToClientTime(message["regdate"].AsInt);
        }
        RefreshTime();
    }

    public void RefreshTime()
    {
        System.TimeSpan time_span = System.DateTime.Now - GameUtils.ToDateTime(regdate);

        int diffSecs = (int)time_span.TotalSeconds;
        // A time in the future is shown as zero seconds ago rather than as a negative span.
        if (diffSecs < 0)
        {
            diffSecs = 0;
        }
        lbRegTime.text = string.Format("[a0b7bf]{0} 전[-]", GameUtils.SecondsToTimeString(diffSecs));
    }

    public int GetHeight()
    {
        // This checks warsimno alone, so a report message gets the fixed card height even when its
        // report was not found. Text messages use label height plus 20, e.g. 40 for a 20-high
        // label.
        if (warsimno > 0)
        {
            return 145;
        }
        return lbMessage.height + 20;
    }

    public void OnClickProfileIcon()
    {
        if (accountno > 0)
        {
            GameObject goPlayerInfoPopup = UIManager.Instance.GetInstantPanelPopup("UI", "PlayerInfoPopup");
            if (goPlayerInfoPopup != null)
            {
                goPlayerInfoPopup.SetActive(true);
                goPlayerInfoPopup.GetComponent<PlayerInfoPopup>().Init(accountno);
            }
        }
    }
}

/*
 * Shows one empire entry in the join list. Init copies the entry's fields from a JSON node, draws
 * its mark and labels, and places the panel by its 1-based index. Clicking the entry opens that
 * empire's manage popup. The request button opens an input popup whose confirm callback sends a
 * join request, and the reply goes back to the parent chat popup.
 */
using UnityEngine;

public class PopupEmpireChatEmpirePanel : MonoBehaviour
{
    public EmpireMark empireMark;
    public UILabel lbEmpireName;
    public UILabel lbEmpireIntro;
    public UILabel lbScore;
    public UILabel lbScoreLabel;
    public UILabel lbEmpireMemberCount;
    public UIButton btnRequest;

    PopupEmpireChat parentPopup;

    long empireno = 0;
    string empirename = string.Empty;
    string empireintro = string.Empty;
    int membercount = 0;
    int score = 0;
    int mark_shape = 0;
    int mark_shape_color = 0;
    int mark_pattern = 0;
    int mark_pattern_color = 0;

    public void Init(PopupEmpireChat _parentPopup, JSONNode empire, int _idx)
    {
        parentPopup = _parentPopup;
        // Index 1 sits at y 100 and each following entry 70 lower; for example, idx 3 gives 100 -
        // 140 = -40.
        transform.localPosition = new Vector3(0f, 100 - 70 * (_idx - 1), 0f);

        empireno = empire["empireno"].AsLong;
        empirename = empire["empirename"].Value;
        empireintro = empire["empireintro"].Value;
        membercount = empire["membercount"].AsInt;
        score = empire["score"].AsInt;
        mark_shape = empire["mark_shape"].AsInt;
        mark_shape_color = empire["mark_shape_color"].AsInt;
        mark_pattern = empire["mark_pattern"].AsInt;
        mark_pattern_color = empire["mark_pattern_color"].AsInt;

        empireMark.Init(mark_shape, mark_shape_color, mark_pattern, mark_pattern_color);
        lbEmpireName.text = empirename;
        lbEmpireIntro.text = empireintro;
        // The member count is shown against a fixed capacity of 20.
        lbEmpireMemberCount.text = string.Format("{0} / 20", membercount);
        lbScore.text = string.Format("{0:0}", score);
        lbScoreLabel.text = "점";
    }

    public void OnClickEmpire()
    {
        var popup = UIManager.Instance.GetInstantPanelPopup("UI", "PopupEmpireManage", true);
        if (popup.activeInHierarchy == false)
        {
            popup.SetActive(true);
        }

        popup.GetComponent<PopupEmpireManage>().Init(empireno);
    }

    public void OnClickRequestBtn()
    {
        var popup = UIManager.Instance.GetInstantPanelPopup("UI", "CustomInputPopup", true);
        if (popup != null)
        {
            popup.SetActive(true);
            // The input popup receives this object and the method name OnClickRequestBtnOk, which
            // is called with the typed message.
            popup.GetComponent<CustomInputPopup>().Init("제국 가입 신청", "가입 요청 메세지를 입력하세요.", gameObject, "OnClickRequestBtnOk");
        }
        SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
    }

    public void OnClickRequestBtnOk(string _msg)
    {
        WWWForm form = new WWWForm();
        form.AddField("empireno", empireno.ToString());
        form.AddField("message", _msg);
        // The reply is routed to the parent PopupEmpireChat, which shows the outcome;
        // network_waiting is not set here.
        NetworkManager.Instance.SendPacketToLoginServer(parentPopup, "empire_join_request", form);
    }
}

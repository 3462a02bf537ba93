/*
 * Shows a small action menu for one empire member next to the clicked nickname, and hides itself
 * about two seconds after it opens. Init stores the target account, the target's role and the
 * viewer's role, and lays out the buttons that fit that pair of roles. Each button opens an
 * OK/Cancel confirmation popup that calls back into this object by method name. While that popup
 * is open, holdPanel stops Update from hiding the menu. Each OK handler posts the empire number
 * and the target account to the login server, with parentPopup as the receiver of the reply, and
 * then releases the hold.
 */
using UnityEngine;

public class MemberClickPanel : MonoBehaviour
{
	public UIPanel panel;
	public UISprite spBg;
	public UISprite spEmperor;
	public UIButton btnEmperor;
	public UILabel lbEmperor;
	public UISprite spMinister;
	public UIButton btnMinister;
	public UILabel lbMinister;
	public UISprite spFire;
	public UIButton btnFire;
	public UILabel lbFire;

	/// <summary>
	/// Passed to the login server call so that the empire manage popup, not this panel, handles the
	/// response.
	/// </summary>
	PopupEmpireManage parentPopup = null;
	/// <summary>
	/// Holds an absolute Time.time deadline, not a duration.
	/// </summary>
	float showTimer = 0;
	long accountno = 0;
	bool is_emperor = false;
	bool is_minister = false;
	bool iam_emperor = false;
	bool iam_minister = false;
	bool holdPanel = false;

	/// <summary>
	/// The role flags decide which buttons are laid out. In the branches that set no layout, the
	/// buttons keep whatever visibility and position their objects already have.
	/// </summary>
	public void Init(PopupEmpireManage _parentPopup, int panelDepth, Transform trNickname, long _accountno, bool _is_emperor, bool _is_minister, bool _iam_emperor, bool _iam_minister)
	{
		parentPopup = _parentPopup;
		panel.depth = panelDepth;
		accountno = _accountno;
		is_emperor = _is_emperor;
		is_minister = _is_minister;
		iam_emperor = _iam_emperor;
		iam_minister = _iam_minister;
		// If Init runs at Time.time 10, Update hides the panel on the first frame after 12, unless
		// a confirmation is holding it open.
		showTimer = Time.time + 2;
		holdPanel = false;
		
		lbEmperor.text = "황제 계승";
		lbFire.text = "추방";
		
		// 클릭한 사람이 황제자신
		if (iam_emperor)
		{
			if (is_emperor)	// 황제=황제자신 (이런 경우는 없어야 정상)
			{
				
			}
			else if (is_minister)	// 총리=황제자신 총리 해임가능
			{
				// An emperor looking at the minister gets three buttons stacked 60 units apart, at
				// y 60, 0 and -60, on a background 198 high. This case differs from the commoner
				// case only in the minister button's sprites and label.
				spBg.SetDimensions(152, 198);
				spEmperor.gameObject.SetActive(true);
				spMinister.gameObject.SetActive(true);
				spFire.gameObject.SetActive(true);
				spEmperor.transform.localPosition = new Vector3(-81, 60, 0);
				spMinister.transform.localPosition = new Vector3(-81, 0, 0);
				spFire.transform.localPosition = new Vector3(-81, -60, 0);
				spMinister.spriteName = "pop_basic_log_bnt3";
				btnMinister.normalSprite = "pop_basic_log_bnt3";
				btnMinister.pressedSprite = "pop_basic_log_bnt4";
				btnMinister.hoverSprite = "pop_basic_log_bnt4";
				lbMinister.text = "총리 해임";
			}
			else	// 평민=황제 총리임명 가능
			{
				spBg.SetDimensions(152, 198);
				spEmperor.gameObject.SetActive(true);
				spMinister.gameObject.SetActive(true);
				spFire.gameObject.SetActive(true);
				spEmperor.transform.localPosition = new Vector3(-81, 60, 0);
				spMinister.transform.localPosition = new Vector3(-81, 0, 0);
				spFire.transform.localPosition = new Vector3(-81, -60, 0);
				spMinister.spriteName = "pop_basic_log_bnt1";
				btnMinister.normalSprite = "pop_basic_log_bnt1";
				btnMinister.pressedSprite = "pop_basic_log_bnt2";
				btnMinister.hoverSprite = "pop_basic_log_bnt2";
				lbMinister.text = "총리 임명";
			}
		}
		// 클릭한 사람이 총리
		else if (iam_minister)
		{
			if (is_emperor)	// 황제=게스트 (이런 경우는 없어야 정상)
			{
				
			}
			else if (is_minister)	// 총리=총리자신 (이런 경우는 없어야 정상)
			{
				
			}
			else	// 평민 추방 가능
			{
				// A minister looking at a commoner gets only the expel button, centred at y 0, and
				// the background shrinks to 78 high.
				spBg.SetDimensions(152, 78);
				spEmperor.gameObject.SetActive(false);
				spMinister.gameObject.SetActive(false);
				spFire.gameObject.SetActive(true);
				spFire.transform.localPosition = new Vector3(-81, 0, 0);
			}
		}
		// 클릭한 사람이 평민
		else
		{
		}
		
		// Takes the nickname's world x and y but keeps this panel's own z. Local y is then clamped
		// to at least -175. For example, a local y of -230 becomes -175.
		transform.position = new Vector3(trNickname.position.x, trNickname.position.y, transform.position.z);
		if (transform.localPosition.y < -175)
		{
			transform.localPosition = new Vector3(transform.localPosition.x, -175, transform.localPosition.z);
		}
	}

	// 황제계승

	public void OnClickEmperorYield()
	{
		// The OK and Cancel targets are passed as method-name strings, so renaming those methods
		// breaks the link unless the strings are changed as well.
		GameObject go = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup");
		if(go != null) {
			go.SetActive (true);
			go.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickEmperorYieldOk", "OnClickCancel",
			                                      "황제를 계승하시고 황제직에서 물러나시겠습니까?");
		
			// The hold is set only when the confirmation popup was obtained. Otherwise the timer
			// can still hide the panel.
			holdPanel = true;
		}
	}

	public void OnClickCancel()
	{
		// Once the hold is released and the two seconds have already passed, the next Update hides
		// the panel.
		holdPanel = false;
	}

	public void OnClickEmperorYieldOk()
	{
		WWWForm form = new WWWForm();
		form.AddField("empireno",GenericSingleton<UserInfo>.Instance.empireno.ToString());
		form.AddField("accountno",accountno.ToString());
		
		// The server reply goes to parentPopup, so this panel takes no part in refreshing the
		// member list.
		NetworkManager.Instance.SendPacketToLoginServer(parentPopup, "empire_emperor_yield", form);

		holdPanel = false;
	}

	// 총리임명

	public void OnClickMinisterAppoint()
	{
		// Uses the is_minister flag from Init, so this action matches the label Init gave the
		// minister button: dismiss for the minister, appoint for anyone else.
		if (is_minister)	// 총리해임
		{
			GameObject go = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup");
			if(go != null) {
				go.SetActive (true);
				go.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickMinisterFireOk", "OnClickCancel",
				                                      "총리를 해임하시겠습니까?");
				holdPanel = true;
			}
		}
		else	// 총리임명
		{
			GameObject go = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup");
			if(go != null) {
				go.SetActive (true);
				go.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickMinisterAppointOk", "OnClickCancel",
				                                      "총리로 임명하시겠습니까?");
				holdPanel = true;
			}
		}
	}

	public void OnClickMinisterAppointOk()
	{
		WWWForm form = new WWWForm();
		form.AddField("empireno",GenericSingleton<UserInfo>.Instance.empireno.ToString());
		form.AddField("accountno",accountno.ToString());

		NetworkManager.Instance.SendPacketToLoginServer(parentPopup, "empire_minister_appoint", form);

		holdPanel = false;
	}

	// 총리해임

	public void OnClickMinisterFireOk()
	{
		WWWForm form = new WWWForm();
		form.AddField("empireno",GenericSingleton<UserInfo>.Instance.empireno.ToString());
		form.AddField("accountno",accountno.ToString());
		
		NetworkManager.Instance.SendPacketToLoginServer(parentPopup, "empire_minister_fire", form);

		holdPanel = false;
	}

	// 추방
	
	public void OnClickFire()
	{
		GameObject go = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup");
		if(go != null) {
			go.SetActive (true);
			go.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickFireOk", "OnClickCancel",
			                                      "제국원을 추방하시겠습니까?");
		
			holdPanel = true;
		}
	}

	public void OnClickFireOk()
	{
		WWWForm form = new WWWForm();
		form.AddField("empireno",GenericSingleton<UserInfo>.Instance.empireno.ToString());
		form.AddField("accountno",accountno.ToString());
		
		NetworkManager.Instance.SendPacketToLoginServer(parentPopup, "empire_member_fire", form);

		holdPanel = false;
	}

	void Update()
	{
		// Deactivating the object does not reset any state. A later Init sets a new deadline.
		if (showTimer < Time.time && !holdPanel)
		{
			gameObject.SetActive(false);
		}
	}
}

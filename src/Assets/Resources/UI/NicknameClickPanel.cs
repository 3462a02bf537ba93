/*
 * A small action menu placed at a clicked nickname. Init sets its depth, position and account,
 * then lays it out as three buttons for other players or only the profile button for the user's
 * own account. The menu hides itself two seconds after Init, and the visit and exercise buttons
 * send login-server requests only for other accounts.
 */
using UnityEngine;

public class NicknameClickPanel : MonoBehaviour
{
	public UIPanel panel;
	public UISprite spBg;

	public UISprite spProfile;
	public UISprite spVisit;
	public UISprite spExcercises;
	public UILabel	lbProfile;
	public UILabel	lbVisit;
	public UILabel	lbExcercises;

	float showTimer 	= 0;
	long  accountno 	= 0;

	public void Init(int panelDepth, Transform trNickname, long _accountno)
	{
		panel.depth = panelDepth;
		// Keeps its own z, so only x and y follow the nickname.
		transform.position = new Vector3(trNickname.position.x, trNickname.position.y, transform.position.z);
		accountno = _accountno;
		// Update checks this deadline every frame; calling Init again restarts the two seconds.
		showTimer = Time.time + 2;

		if(GenericSingleton<UserInfo>.Instance.accountno != accountno)
		{
			spBg.SetDimensions(152, 198);
			spProfile.gameObject.SetActive(true);
			spVisit.gameObject.SetActive(true);
			spExcercises.gameObject.SetActive(true);
			spProfile.transform.localPosition 		= new Vector3(81, 60, 0);
			spVisit.transform.localPosition 			= new Vector3(81, 0, 0);
			spExcercises.transform.localPosition	= new Vector3(81, -60, 0);
		}
		else
		{
			spBg.SetDimensions(152, 78);
			spProfile.gameObject.SetActive(true);
			spVisit.gameObject.SetActive(false);
			spExcercises.gameObject.SetActive(false);
			spProfile.transform.localPosition	= new Vector3(81, 0, 0);
		}
	}

	public void OnClickVisit()
	{
		if(GenericSingleton<UserInfo>.Instance.accountno != accountno)
		{
			// Skips the request when the user is already visiting this same account.
			if(!GameManager.Instance.isVisitMode || GenericSingleton<VisitInfo>.Instance.accountno != accountno)
			{
				WWWForm form = new WWWForm();
				form.AddField("accountno", accountno.ToString());
				NetworkManager.Instance.SendPacketToLoginServer(GameManager.Instance, "get_visit_info", form);
			}
		}
	}

	public void OnClickShowProfile()
	{
		// Shows the profile for any account, the user's own included.
		GameObject popup = UIManager.Instance.GetInstantPanelPopup("UI", "PlayerInfoPopup");
		if(popup != null) {
			popup.SetActive(true);
			popup.GetComponent<PlayerInfoPopup>().Init(accountno);
		}
	}

	public void OnClickExercises()
	{
		if(GenericSingleton<UserInfo>.Instance.accountno != accountno) {
			WWWForm form = new WWWForm();
			form.AddField("accountno", accountno.ToString());
			NetworkManager.Instance.SendPacketToLoginServer(GameManager.Instance, "get_exercise_info", form);
		}
	}

	void Update()
	{
		if(showTimer < Time.time)
		{
			gameObject.SetActive(false);
		}
	}
}

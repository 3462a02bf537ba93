/*
 * Loads the "openingimage" asset bundle, then opens the trail popup and the nickname popup,
 * handing this scene's GameObject to the nickname popup. SetNickname posts a nickname to the login
 * server, and ProcessNetworkMessage handles the reply. When the server accepts the name, it is
 * stored on UserInfo and a war server is requested. When one comes back, PlayInfo is set up for a
 * tutorial replay and the Play scene loads; otherwise the Defense scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class IntroScript : SceneBase
{
	protected override void OnStart()
	{
		StartCoroutine(LoadData());
	}

	private IEnumerator LoadData()
	{
		// Waits for the bundle load coroutine to finish before either popup is created.
		yield return StartCoroutine(ResourceManager.Instance.CoLoadBundleFile("openingimage"));

		GameObject objIntroTrailPopup = UIManager.Instance.GetInstantPanelPopup("UI", "IntroTrailPopup");
		if (objIntroTrailPopup != null)
		{
			objIntroTrailPopup.SetActive(true);
			objIntroTrailPopup.GetComponent<IntroTrailPopup>().Init();
		}

		GameObject objIntroNicknamePopup = UIManager.Instance.GetInstantPanelPopup("UI", "IntroNicknamePopup");
		if (objIntroNicknamePopup != null)
		{
			objIntroNicknamePopup.SetActive(true);
			// The nickname popup gets this scene's GameObject rather than the popup's own.
			objIntroNicknamePopup.GetComponent<IntroNicknamePopup>().Init(gameObject);
		}
	}

	public void SetNickname(string nickname)
	{
		WWWForm form = new WWWForm();
		form.AddField("nickname", nickname);
		NetworkManager.Instance.SendPacketToLoginServer(this, "set_nickname", form);
	}

	public override void ProcessNetworkMessage(string order, JSONNode data)
	{
		switch (order)
		{
			case "set_nickname":
				// A positive ret means the name was set; 0, -1, -2 and -3 each get a case below,
				// and any other negative value does nothing.
				if ((int)data["ret"].AsInt > 0)
				{
					GenericSingleton<UserInfo>.Instance.nickname = (string)data["nickname"];
					NetworkManager.Instance.SendPacketToLoginServer(this, "get_random_warserver");
				}
				else
				{
					switch (data["ret"].AsInt)
					{
						case 0:
							GameManager.Instance.Log("Account not exists.");
							break;
						case -1:
							UIManager.Instance.ShowInstantMessage("다른 사람이 이미 사용중인 닉네임입니다.", 2);
							break;
						case -2:
							// On -2 the returned nickname is still stored, but the war server
							// request is skipped and the Defense scene loads directly.
							GenericSingleton<UserInfo>.Instance.nickname = (string)data["nickname"];
							GameManager.Instance.ChangeScene("Defense");
							break;
						case -3:
							UIManager.Instance.ShowInstantMessage("사용할 수 없는 닉네임입니다.", 2);
							break;
					}
				}
				break;

			case "get_random_warserver":
				if ((int)data["ret"].AsInt > 0)
				{
					// These flags make Play run a tutorial replay; warsimno -1 is passed on
					// unchanged from this reply.
					GenericSingleton<PlayInfo>.Instance.explore_mission = false;
					GenericSingleton<PlayInfo>.Instance.replay_mode = true;
					GenericSingleton<PlayInfo>.Instance.forceshow = true;
					GenericSingleton<PlayInfo>.Instance.iam_attacking_now = false;
					GenericSingleton<PlayInfo>.Instance.is_excersice = false;
					GenericSingleton<PlayInfo>.Instance.is_revenge = false;
					GenericSingleton<PlayInfo>.Instance.is_tutorial_first_attack = false;
					GenericSingleton<PlayInfo>.Instance.is_tutorial_replay = true;
					GenericSingleton<PlayInfo>.Instance.is_resumed = false;
					GenericSingleton<PlayInfo>.Instance.warsimno = -1;

					NetworkManager.Instance.WarsimServerUri = (string)data["warserver"];

					GameManager.Instance.ChangeScene("Play");
				}
				else
				{
					// Without a war server the Defense scene loads instead of Play.
					GameManager.Instance.ChangeScene("Defense");
				}
				break;

			default:
				base.ProcessNetworkMessage(order, data);
				break;
		}
	}
}

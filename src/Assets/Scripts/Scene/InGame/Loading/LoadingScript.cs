/*
 * Runs the loading scene as a step machine polled from Update. Flags are checked in a fixed order:
 * version check, contract consent, sign-in choice, download confirmation, then download
 * completion. Only the first unfinished step acts in a given frame. popup_dialog stops a step from
 * reopening its popup every frame, and the handler that finishes the step clears it again. Sign-in
 * sends get_account or check_account, and the replies in ProcessNetworkMessage set get_account_ok.
 * Once the download is done, CoCachingObjects sets caching_ok. The scene changes only when both
 * flags are true. PlayerPrefs keys record consent, sign-in mode and download confirmation, so
 * later launches can skip those prompts.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using System.Linq;
using System;

public class LoadingScript : SceneBase
{
	public UILabel		lbVersionLabel;
	public GameObject	objLoadingGauge;
	public GameObject	objGuestButton;
	public GameObject	objLoginButton;
	public UILabel		lbDownloadLabel;
	public UILabel		lbPercentLabel;
	public GameObject	innerGauge;
	public UILabel		lbTipLabel;
	public GameObject	objTrash;

	/// <summary>
	/// Step flags, checked in Update from top to bottom. get_account_ok and caching_ok are set
	/// outside that chain and are only checked together.
	/// </summary>
	private bool		contract_ok = false;
	private bool		version_check_ok = false;
	private bool		login_button_click = false;
	private bool		get_account_ok = false;
	private bool		download_confirm_ok = false;
	private bool		download_ok = false;
	private bool		caching_ok = false;
	/// <summary>
	/// True while the current step's popup or button choice is waiting; every step handler resets
	/// it to false so the next step can act.
	/// </summary>
	private bool		popup_dialog = false;
	/// <summary>
	/// Set just before ChangeScene so the scene change is requested only once, even though Update
	/// keeps running.
	/// </summary>
	private bool		changing_scene = false;
	/// <summary>
	/// Filled by a check_account reply with ret 2 and used by OnClickMergeAccount.
	/// </summary>
	private string		new_uuid = "";
	/// <summary>
	/// Guards each sign-in attempt so that at most one check_account is sent; FailedToGoogleSignin
	/// clears it for the next attempt.
	/// </summary>
	private bool		send_check_account = false;
	/// <summary>
	/// Progress in percent, 0 to 100, drawn by Update once download_ok is true.
	/// </summary>
	private int			caching_progress	= 0;
	private int			caching_now			= 0;
	private int			caching_total		= 0;

	/// <summary>
	/// Time.time of the last tip change; 0 means no tip has been picked yet.
	/// </summary>
	private float		lastTipTime = 0f;

	/// <summary>
	/// Parallel lists: prefab i is loaded from bundle i, so both lists must be filled in step.
	/// </summary>
	List<string> bundlenames = new List<string>();
	List<string> prefabnames = new List<string>();

	protected override void OnStart()
	{
		AndroidManager.Instance.Init();

		lbVersionLabel.text		= "v" + GenericSingleton<AppInfo>.Instance.appVersionString;

		// The gauge and both buttons stay hidden until the sign-in step decides what to show.
		objLoadingGauge.SetActive(false);
		objGuestButton.SetActive(false);
		objLoginButton.SetActive(false);

		PrepareAllTip();

		SetPermanentBundles();

		// Starts the version check that Update polls through IsVersionCheckOk.
		ResourceManager.Instance.GetAppInfo();
	}

	private void Update()
	{
		if (!version_check_ok)
		{
			if (ResourceManager.Instance.IsVersionCheckOk() == true)
			{
				version_check_ok = true;
				// Clears the flag so the contract step can open its popup on the next frame.
				popup_dialog = false;
			}
		}
		else if (!contract_ok)
		{
			if (popup_dialog == false)
			{
				popup_dialog = true;
				int confirmContract = 0;
				// A missing key counts as 0, so the consent popup is shown; the popup calls back
				// to OnClickContractConfirm on this GameObject by name.
				if (PlayerPrefs.HasKey("ConfirmContract") == true)
				{
					confirmContract = PlayerPrefs.GetInt("ConfirmContract");
				}
				if (confirmContract == 0)
				{
					GameObject objConfirmContractPopup = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmContractPopup");
					if (objConfirmContractPopup != null)
					{
						objConfirmContractPopup.SetActive(true);
						objConfirmContractPopup.GetComponent<ConfirmContractPopup>().Init(gameObject, "OnClickContractConfirm");
					}
				}
				else
				{
					OnClickContractConfirm();
				}
			}
		}
		else if (!login_button_click)
		{
			if (popup_dialog == false)
			{
				popup_dialog = true;
				int confirmMode = 0;
				if (PlayerPrefs.HasKey("SignInMode") == true)
				{
					confirmMode = PlayerPrefs.GetInt("SignInMode");
				}
				// 0 or no key shows both buttons. 1 and 2 replay a saved choice without user
				// input. Any other value shows nothing and leaves popup_dialog set.
				if (confirmMode == 0)
				{
					objGuestButton.SetActive(true);
					objLoginButton.SetActive(true);
				}
				else if (confirmMode == 1)
				{
					objGuestButton.SetActive(false);
					objLoginButton.SetActive(false);
					OnClickGuestLogin();
				}
				else if (confirmMode == 2)
				{
					objGuestButton.SetActive(false);
					objLoginButton.SetActive(false);
					OnClickLogin();
				}
			}
		}
		else if (!download_confirm_ok)
		{
			if (popup_dialog == false)
			{
				popup_dialog = true;
				int confirmDownload = 0;
				if (PlayerPrefs.HasKey("ConfirmDownload") == true)
				{
					confirmDownload = PlayerPrefs.GetInt("ConfirmDownload");
				}
				// Values below 2 ask for confirmation; OnClickStartDownload stores 2, so later
				// launches skip straight to the download.
				if (confirmDownload < 2)
				{
					GameObject objConfirmPopup = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopupSystem");
					if (objConfirmPopup != null)
					{
						objConfirmPopup.SetActive(true);
						objConfirmPopup.GetComponent<ConfirmPopup>().Init(gameObject, "OnClickStartDownload", "약 30MB의 추가 파일 다운로드가 필요합니다.\nWi-Fi 환경에서 다운로드를 권장합니다.");
					}
				}
				else
				{
					OnClickStartDownload();
				}
			}
		}
		else if (!download_ok)
		{
			// Setting download_ok stops this branch and switches the gauge below to caching
			// progress.
			if (ResourceManager.Instance.IsLoadingOk() == true)
			{
				download_ok = true;

				SetRandomeTip();
				StartCoroutine(CoCachingObjects());
			}
			// Tips change on each download step change, but SetRandomeTip limits this to one
			// change every two seconds.
			if( ResourceManager.Instance.GetDownloadStepChanged() == true)
			{
				SetRandomeTip();
			}
		}

		// Checked every frame, whatever step the chain above is on.
		if( caching_ok == true && get_account_ok == true && changing_scene == false )
		{
			changing_scene = true;
			// get_account turns a literal "null" nickname into an empty string, so accounts
			// without a name go to Intro.
			if( GenericSingleton<UserInfo>.Instance.nickname == string.Empty )
			{
				GameManager.Instance.ChangeScene("Intro");
			}
			else 
			{
				// An is_warsim value of 1 from get_account resumes the simulation in Play; any
				// other value goes to Defense.
				if( GenericSingleton<UserInfo>.Instance.is_warsim == 1 )
				{
					GenericSingleton<PlayInfo>.Instance.explore_mission = false;
					GenericSingleton<PlayInfo>.Instance.replay_mode = false;
					GenericSingleton<PlayInfo>.Instance.forceshow = true;
					GenericSingleton<PlayInfo>.Instance.iam_attacking_now = false;
					GenericSingleton<PlayInfo>.Instance.is_excersice = false;
					GenericSingleton<PlayInfo>.Instance.is_revenge = false;
					GenericSingleton<PlayInfo>.Instance.is_tutorial_first_attack = false;
					GenericSingleton<PlayInfo>.Instance.is_tutorial_replay = false;
					GenericSingleton<PlayInfo>.Instance.is_resumed = true;
					GenericSingleton<PlayInfo>.Instance.warsimno = 0; // 진행중이던 워프시뮬레이션값이 서버에서 있음

					GameManager.Instance.ChangeScene("Play");
				}
				else
				{
					GameManager.Instance.ChangeScene("Defense");
				}
			}
		}

		// ResourceManager reports progress as a percent, so dividing by 100 gives the gauge's x
		// scale; for example, 45 gives 0.45. In any other loading state the labels are left as
		// they are.
		if (download_ok == false)
		{
			if (ResourceManager.Instance.GetLoadingState() == "downloading")
			{
				innerGauge.transform.localScale = new Vector3(ResourceManager.Instance.GetLoadingProgress()/100f, 1f, 1f);
				lbDownloadLabel.text = "다운로드 파일 확인중.. (" + ResourceManager.Instance.GetLoadingCurrent() + "/" + ResourceManager.Instance.GetLoadingTotal() + ")";
				lbPercentLabel.text = ResourceManager.Instance.GetLoadingProgress() + "%";
			}
			else if (ResourceManager.Instance.GetLoadingState() == "loading")
			{
				innerGauge.transform.localScale = new Vector3(ResourceManager.Instance.GetLoadingProgress()/100f, 1f, 1f);
				lbDownloadLabel.text =  "리소스 로딩중.. (" + ResourceManager.Instance.GetLoadingCurrent() + "/" + ResourceManager.Instance.GetLoadingTotal() + ")";
				lbPercentLabel.text = ResourceManager.Instance.GetLoadingProgress() + "%";
			}
		}
		else
		{
			innerGauge.transform.localScale = new Vector3(caching_progress/100f, 1f, 1f);
			lbDownloadLabel.text = "워프 가속중.. (" + caching_now + "/" + caching_total + ")";
			lbPercentLabel.text = caching_progress + "%";
		}
	}

	public void OnClickContractConfirm()
	{
		// Storing 1 makes Update skip the consent popup on later launches.
		PlayerPrefs.SetInt("ConfirmContract", 1);
		PlayerPrefs.Save();
        contract_ok = true;
        popup_dialog = false;
   	}

	public void OnClickGuestLogin()
	{
		// Records guest mode so the next launch signs in as a guest automatically.
		PlayerPrefs.SetInt("SignInMode", (int)LoginMode.LOGIN_MODE_GUEST);
		PlayerPrefs.Save();

		login_button_click = true;
		popup_dialog = false;

		objLoadingGauge.SetActive(true);
		objGuestButton.SetActive(false);
		objLoginButton.SetActive(false);

		// The gauge is shown before the account request, which is answered in
		// ProcessNetworkMessage.
		NetworkManager.Instance.SendPacketToLoginServer(this, "get_account");
	}

	public void OnClickLogin()
	{
		PlayerPrefs.SetInt("SignInMode", (int)LoginMode.LOGIN_MODE_GOOGLE);
		PlayerPrefs.Save();

		login_button_click = true;
		popup_dialog = false;

		objLoadingGauge.SetActive(true);
		objGuestButton.SetActive(false);
		objLoginButton.SetActive(false);
		
		// There are three paths. An account already marked as Google fetches get_account directly.
		// An unauthenticated user signs in first and then gets an ID token. An authenticated user
		// gets the token straight away.
		if(GenericSingleton<UserInfo>.Instance.is_google_account == true)
		{
			NetworkManager.Instance.SendPacketToLoginServer(this, "get_account");
		}
		else if( Social.localUser.authenticated == false )
		{
			Social.localUser.Authenticate((bool success) =>
			{
				if( success == true )
				{
					((PlayGamesLocalUser) Social.localUser).GetIdToken((idToken) =>
					{
						// The token callback can only send once per attempt because of this flag.
						if( send_check_account == false )
						{
							send_check_account = true;

							// A null or empty token is treated as a failed sign-in.
							if (idToken != null && idToken != string.Empty)
							{
								WWWForm form = new WWWForm();
								form.AddField("osname", GenericSingleton<AppInfo>.Instance.osName);
								// The token is encrypted with Aes before it is posted. The reply
								// is routed to UIManager's current sceneBase rather than to this
								// instance.
								form.AddField("idtoken", Aes.EncryptString(idToken));
								NetworkManager.Instance.SendPacketToLoginServer(UIManager.Instance.sceneBase, "check_account", form);
							}
							else
							{
								FailedToGoogleSignin();
							}
						}
					});
				}
				else
				{
					FailedToGoogleSignin();
				}
			});
		}
		else
		{
			((PlayGamesLocalUser) Social.localUser).GetIdToken((idToken) =>
			{
				if( send_check_account == false )
				{
					send_check_account = true;

					if (idToken != null && idToken != string.Empty)
					{
						WWWForm form = new WWWForm();
						form.AddField("osname", GenericSingleton<AppInfo>.Instance.osName);
						form.AddField("idtoken", Aes.EncryptString(idToken));
						NetworkManager.Instance.SendPacketToLoginServer(UIManager.Instance.sceneBase, "check_account", form);
					}
					else
					{
						FailedToGoogleSignin();
					}
				}
			});
		}
	}

	/// <summary>
	/// Signs out if signed in, resets the saved mode to none and clears the Google fields on
	/// UserInfo. It then shows both buttons again and clears send_check_account, so the user can
	/// retry or pick guest.
	/// </summary>
	public void FailedToGoogleSignin()
	{
		if(Social.localUser.authenticated == true)
		{
			((PlayGamesPlatform)Social.Active).SignOut();
		}

		PlayerPrefs.SetInt("SignInMode", (int)LoginMode.LOGIN_MODE_NONE);
		PlayerPrefs.Save();

		GenericSingleton<UserInfo>.Instance.is_google_account = false;
		GenericSingleton<UserInfo>.Instance.google_email = string.Empty;

		objGuestButton.SetActive(true);
		objLoginButton.SetActive(true);

		send_check_account = false;
		UIManager.Instance.ShowInstantMessage("구글 계정 연동에 실패했습니다.", 2);
	}

	public void OnClickMergeAccount()
	{
		// The device's stored unique ID and the network UUID are replaced with the server-supplied
		// one, so get_account then loads the linked account.
		GameUtils.SetUniqueID(new_uuid);
		NetworkManager.Instance.UUID = new_uuid;

		NetworkManager.Instance.SendPacketToLoginServer(this, "get_account");
	}

	public void OnClickPreserveGuestAccount()
	{
		if (Social.localUser.authenticated == true)
		{
			((PlayGamesPlatform)Social.Active).SignOut();
		}

		// get_account goes out with the current UUID unchanged, keeping the guest account, while
		// the Google sign-in is dropped locally.
		NetworkManager.Instance.SendPacketToLoginServer(this, "get_account");

		PlayerPrefs.SetInt("SignInMode", (int)LoginMode.LOGIN_MODE_NONE);
		PlayerPrefs.Save();

		GenericSingleton<UserInfo>.Instance.is_google_account = false;
		GenericSingleton<UserInfo>.Instance.google_email = string.Empty;
	}

	public void OnClickStartDownload()
	{
		// Stores 2, the value Update treats as already confirmed.
		PlayerPrefs.SetInt("ConfirmDownload", 2);
		PlayerPrefs.Save();

 		download_confirm_ok = true;
		popup_dialog = false;

		ResourceManager.Instance.StartDownloadBundleFiles();
	}

	public void OnClickExit()
	{
		Application.Quit();
	}

	public void SetRandomeTip()
	{
		// With no tips the label is emptied.
		if( GameManager.Instance.tipInfos.Count > 0 )
		{
			// Changes the tip at most once every two seconds; for example, a change at 10.0 blocks
			// calls until after 12.0. Random.Range with ints excludes the maximum, so the index
			// runs from 0 to Count-1.
			if( lastTipTime == 0 || lastTipTime+2f < Time.time )
			{
				lastTipTime = Time.time;
				lbTipLabel.text = GameManager.Instance.tipInfos[UnityEngine.Random.Range(0, GameManager.Instance.tipInfos.Count)].tip_text;
			}
		}
		else
		{
			lbTipLabel.text = string.Empty;
		}
	}

	public void PrepareAllTip()
	{
		// All tip texts are joined without separators after five line breaks and shown at start;
		// SetRandomeTip later replaces them with a single tip.
		string tips = "\n\n\n\n\n";
		for( int i = 0, imax = GameManager.Instance.tipInfos.Count; i < imax; i++ )
		{
			tips += GameManager.Instance.tipInfos[i].tip_text;
		}
		lbTipLabel.text = tips;
	}

	public override void ProcessNetworkMessage(string order, JSONNode data)
	{
		switch (order)
		{
			case "check_account":
				// ret 1 means the token matched; ret 2 means the Google account is linked to
				// another ID. Other positive values do nothing. Zero or below means a mismatch.
				if ((int)data["ret"].AsInt > 0)
				{
					if( (int)data["ret"].AsInt == 1)
					{
						NetworkManager.Instance.SendPacketToLoginServer(this, "get_account");
						GenericSingleton<UserInfo>.Instance.google_email = data["email"].Value;
						// The email counts only if it is non-empty and not the literal text
						// "null".
						if( GenericSingleton<UserInfo>.Instance.google_email != null && GenericSingleton<UserInfo>.Instance.google_email != string.Empty && GenericSingleton<UserInfo>.Instance.google_email != "null" )
						{
							GenericSingleton<UserInfo>.Instance.is_google_account = true;
						}
						else
						{
							GenericSingleton<UserInfo>.Instance.is_google_account = false;
							UIManager.Instance.ShowInstantMessage("구글 계정 연동에 실패했습니다.", 2);
						}
					}
					else if( (int)data["ret"].AsInt == 2)//ぐぐ再ログイン
					{
						// The server's new_uuid is decrypted with Aes and kept until the user
						// picks merge or preserve in the popup below.
						new_uuid = Aes.DecryptString(data["new_uuid"].Value);
						GenericSingleton<UserInfo>.Instance.google_email = data["email"].Value;
						if( GenericSingleton<UserInfo>.Instance.google_email != null && GenericSingleton<UserInfo>.Instance.google_email != string.Empty && GenericSingleton<UserInfo>.Instance.google_email != "null" )
						{
							GenericSingleton<UserInfo>.Instance.is_google_account = true;
						}
						else
						{
							GenericSingleton<UserInfo>.Instance.is_google_account = false;
							UIManager.Instance.ShowInstantMessage("구글 계정 연동에 실패했습니다.", 2);
						}

						GameObject objLoginPopup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopupExit");
						if (objLoginPopup != null)
						{
							objLoginPopup.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickMergeAccount", "OnClickPreserveGuestAccount", "구글 계정에 연동된 아이디가 있습니다.\n현재의 행성을 버리고 연동된 아이디로 로그인하시겠습니까?");
							objLoginPopup.SetActive(true);
						}
					}
				}
				else
				{
					// The popup has no callback, and FailedToGoogleSignin brings the sign-in
					// buttons back.
					GameObject objConfirmPopup = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopupSystem");
					if (objConfirmPopup != null)
					{
						objConfirmPopup.SetActive(true);
						objConfirmPopup.GetComponent<ConfirmPopup>().Init(gameObject, null, "로그인 계정이 일치하지 않습니다.\n구글 계정으로 다시 로그인이 필요합니다.");
					}

					FailedToGoogleSignin();
				}
				break;

			case "get_account":
				if ((int)data["ret"].AsInt > 0)
				{
					GameManager.Instance.Log("GameServerUri : " + (string)data["gameserver"]);

					// The server time offset is set first, so the ServerTimeToClientTime calls
					// below use it.
					GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);

					NetworkManager.Instance.GameServerUri = (string)data["gameserver"];

					GenericSingleton<UserInfo>.Instance.accountno = data["accountno"].AsLong;
					GenericSingleton<UserInfo>.Instance.nickname = (string)data["nickname"];
					GenericSingleton<UserInfo>.Instance.galaxy_id = (string)data["galaxy_id"];
					GenericSingleton<UserInfo>.Instance.solarsystem_id = (string)data["solarsystem_id"];
					GenericSingleton<UserInfo>.Instance.starcredit = data["starcredit"].AsInt;
					GenericSingleton<UserInfo>.Instance.starcredit_gift = data["starcredit_gift"].AsInt;
					GenericSingleton<UserInfo>.Instance.empireno = data["empireno"].AsLong;
					GenericSingleton<UserInfo>.Instance.is_warsim = data["is_warsim"].AsInt;
					GenericSingleton<UserInfo>.Instance.is_gm = data["is_gm"].AsInt > 0 ? true : false;
					GenericSingleton<UserInfo>.Instance.new_friend_request = data["new_friend_request"].AsInt;
					GenericSingleton<UserInfo>.Instance.new_support_request = data["new_support_request"].AsInt;
					// Zero or negative times are stored as 0 instead of being converted.
					if( data["shieldtime"].AsInt > 0 )
					{
						GenericSingleton<UserInfo>.Instance.shieldtime = GameManager.Instance.ServerTimeToClientTime(data["shieldtime"].AsInt);
					}
					else
					{
						GenericSingleton<UserInfo>.Instance.shieldtime = 0;
					}
					if( data["support_remain_time"].AsInt > 0 )
					{
						GenericSingleton<UserInfo>.Instance.support_remain_time = GameManager.Instance.ServerTimeToClientTime(data["support_remain_time"].AsInt);
					}
					else
					{
						GenericSingleton<UserInfo>.Instance.support_remain_time = 0;
					}

					if( data["nickname"].Value == "null" )
					{
						GenericSingleton<UserInfo>.Instance.nickname = string.Empty;
					}
				
					// && binds tighter than ||, so STOP blocks everyone, while GM maintenance
					// blocks only non-GM accounts. With get_account_ok left false the scene never
					// changes, and the popup's button quits the app.
					if( GenericSingleton<AppInfo>.Instance.maintainance == (int)MaintainanceType.MAINTAINANCE_STOP || GenericSingleton<AppInfo>.Instance.maintainance == (int)MaintainanceType.MAINTAINANCE_GM && GenericSingleton<UserInfo>.Instance.is_gm == false )
					{
						GameObject objConfirmPopup = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopupSystem");
						if (objConfirmPopup != null)
						{
							objConfirmPopup.SetActive(true);
							objConfirmPopup.GetComponent<ConfirmPopup>().Init(gameObject, "OnClickExit", "죄송합니다.\n지금은 서버 점검중입니다.");
						}
						get_account_ok = false;
					}
					else
					{
						get_account_ok = true;
					}
				}
				else
				{
					// A failed account fetch leaves get_account_ok unchanged and offers only the
					// exit callback.
					GameObject objConfirmPopup = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopupSystem");
					if (objConfirmPopup != null)
					{
						objConfirmPopup.SetActive(true);
						objConfirmPopup.GetComponent<ConfirmPopup>().Init(gameObject, "OnClickExit", "장애가 발생하였습니다.\n잠시 후 다시 시도해주세요.");
					}
				}
				break;

			default:
				base.ProcessNetworkMessage(order, data);
				break;
		}
	}

	/// <summary>
	/// Registers these bundle names with ResourceManager from OnStart, before GetAppInfo and before
	/// any download starts.
	/// </summary>
	private void SetPermanentBundles()
	{
		List<string> bundles = new List<string>();
		bundles.Add("maps");
		bundles.Add("soundbgm");
		bundles.Add("soundeffect");
		bundles.Add("soundui");
		bundles.Add("soundvoice");
		bundles.Add("stardusts");
		bundles.Add("xml");
		bundles.Add("adjutant");
		bundles.Add("playeremblem");
		bundles.Add("fullbg");

		ResourceManager.Instance.SetPermanentBundles(bundles);
	}

	/// <summary>
	/// Maps atlas names to bundles and loads sound packs. Each listed prefab is then created under
	/// objTrash, kept for one frame and destroyed, with a garbage collection after each.
	/// caching_now, caching_total and caching_progress feed the gauge in Update, and caching_ok at
	/// the end lets the scene change once the account is also ready.
	/// </summary>
	private IEnumerator CoCachingObjects()
	{
		yield return new WaitForEndOfFrame();


		// 아틀라스 프리로드
		ResourceManager.Instance.SetAtlasBundleName("CommonAdjutantAtlas", "adjutant");
		// Several atlas names share one bundle, such as the three skill card atlases.
		ResourceManager.Instance.SetAtlasBundleName("AdjutantConversationTipAtlas", "adjutantconversationtip");
		ResourceManager.Instance.SetAtlasBundleName("AdjutantSkillCard", "adjutantskillcard");
		ResourceManager.Instance.SetAtlasBundleName("AdjutantSkillCard2", "adjutantskillcard");
		ResourceManager.Instance.SetAtlasBundleName("AdjutantSkillCard3", "adjutantskillcard");
		ResourceManager.Instance.SetAtlasBundleName("AttackEntrySkillUIAtlas", "attackentryskill");
		ResourceManager.Instance.SetAtlasBundleName("DefenseUnitItemAtlas", "defenseunititem");
		ResourceManager.Instance.SetAtlasBundleName("EmpireMarkAtlas", "empiremark");
		ResourceManager.Instance.SetAtlasBundleName("FormationAtlas", "formation");
		ResourceManager.Instance.SetAtlasBundleName("FullBgAtlas", "fullbg");
		ResourceManager.Instance.SetAtlasBundleName("MissionPictureAtlas", "missionpicture");
		ResourceManager.Instance.SetAtlasBundleName("OpeningImageAtlas", "openingimage");
		ResourceManager.Instance.SetAtlasBundleName("PlayerEmblemAtlas", "playeremblem");
		ResourceManager.Instance.SetAtlasBundleName("ResearchIconAtlas", "researchicon");
		ResourceManager.Instance.SetAtlasBundleName("ResearchIconLargeAtlas6", "researchicon");
		ResourceManager.Instance.SetAtlasBundleName("ResearchIconLargeAtlas10", "researchicon");
		ResourceManager.Instance.SetAtlasBundleName("ResearchIconLargeAtlas10011", "researchicon");
		ResourceManager.Instance.SetAtlasBundleName("ShipyardIconAtlas", "shipyardicon");
		ResourceManager.Instance.SetAtlasBundleName("ShipyardIconAtlasGrayRef", "shipyardicon");
		ResourceManager.Instance.SetAtlasBundleName("ShipyardImageAtlas", "shipyardimage");
		ResourceManager.Instance.SetAtlasBundleName("ShipyardSkillAtlas", "shipyardskill");
		ResourceManager.Instance.SetAtlasBundleName("ShipyardSkillAtlasGrayRef", "shipyardskill");
		ResourceManager.Instance.SetAtlasBundleName("ShopItemAtlas", "shopitem");
		ResourceManager.Instance.SetAtlasBundleName("TutorialCharacterAtlas", "tutorial");

		SoundManager.Instance.LoadSoundPack("soundbgm", "SoundPackBgm");
		SoundManager.Instance.LoadSoundPack("soundui", "SoundPackUI");
		SoundManager.Instance.LoadSoundPack("soundeffect", "SoundPackEffect");
		SoundManager.Instance.LoadSoundPack("soundvoice", "SoundPackVoiceAdjutant");
		SoundManager.Instance.LoadSoundPack("soundvoice", "SoundPackVoiceShip");

		// Clearing first keeps the parallel lists aligned and free of duplicates if the coroutine
		// runs again.
		bundlenames.Clear();
		prefabnames.Clear();

		bundlenames.Add("UI"); prefabnames.Add("DailyRewardPopup");
		bundlenames.Add("UI"); prefabnames.Add("MainBriefingPopup");
		bundlenames.Add("UI"); prefabnames.Add("PopupAttackEntry");
		bundlenames.Add("UI"); prefabnames.Add("PopupShipyard");

		yield return new WaitForEndOfFrame();

		caching_progress = 0;
		caching_now = 0;
		caching_total = bundlenames.Count;

		GameObject obj = null;
		if( caching_total > 0 )
		{
			for( int i = 0, imax = bundlenames.Count; i < imax; i++ )
			{
				caching_now++;
				// Integer math: with 4 prefabs the gauge reads 25, 50, 75, then 100.
				caching_progress = 100*caching_now/caching_total;

				obj = ResourceManager.Instance.CreateObject(bundlenames[i], prefabnames[i], objTrash);
				
				yield return new WaitForEndOfFrame();

				// A null result from CreateObject is simply skipped.
				if (obj != null)
				{
					Destroy(obj);
					obj = null;
				}

				System.GC.Collect();
			}
		}
		else
		{
			// With nothing to cache the gauge shows 100% and 1/1.
			caching_progress = 100;
			caching_now = 1;
			caching_total = 1;
		}

		caching_ok = true;
	}
}

/*
 * Keeps the client's game tables and shared state in one persistent singleton and acts on
 * game-server replies. Init reads saved options, configs.xml and the tips table once, and
 * LoadGameXml is called per table name to fill the other dictionaries; the adjutant_conversation
 * table can only attach to adjutants already loaded. ChangeScene saves the scene and category to
 * return to, then runs CoChangeScene. For Defense that coroutine requests data first, and
 * ProcessNetworkMessage loads the scene once the reply arrives. Most successful replies reset
 * _serverTimeDiff, which the time conversions, shield checks and visit data then use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System;
using GooglePlayGames; 

/// <summary>
/// Gets its server replies through the ProcessNetworkMessage override below and hands unknown
/// orders to the base class. Several members are reached through GameManager.Instance even from
/// inside this class, so the same object must be the one the singleton returns.
/// </summary>
public class GameManager : NetworkMessageReceiver
{
	/// <summary>
	/// Guards the one-time part of Init. Once it is set, later Init calls only clear the
	/// breaking-popup list, so saved options, configs.xml and tips are not read again and tips are
	/// not added twice.
	/// </summary>
	private bool _initialized = false;

	/* 언어코드 */
	private string _lang = "ko";

	/* 건물정보 상수 데이터 */
	private Dictionary<int, BuildingInfo> _buildingInfos = new Dictionary<int, BuildingInfo>();
	
	/* 연구정보 상수 데이터 */
	private Dictionary<int, ResearchInfo> _researchInfos = new Dictionary<int, ResearchInfo>();
	
	/* 유닛정보 상수 데이터 */
	private Dictionary<int, UnitInfo> _unitInfos = new Dictionary<int, UnitInfo>();

	/* 스킬정보 상수 데이터 */
	private Dictionary<int, SkillInfo> _skillInfos = new Dictionary<int, SkillInfo>();

	/* 소모성 스킬정보 상수 데이터 */
	private Dictionary<int, ConsumableSkillInfo> _consumableSkillInfos = new Dictionary<int, ConsumableSkillInfo>();
	
	/* 비서정보 상수 데이터 */
	private Dictionary<int, AdjutantInfo> _adjutantInfos = new Dictionary<int, AdjutantInfo>();
	
	/* 비서스킬카드정보 상수 데이터 */
	private Dictionary<int, AdjutantSkillcardInfo> _adjutantSkillcardInfos = new Dictionary<int, AdjutantSkillcardInfo>();
	
	/* 비서스킬카드효과 상수 데이터 */
	private Dictionary<int, AdjutantSkillcardEffectTypeInfo> _adjutantSkillcardEffectTypeInfos = new Dictionary<int, AdjutantSkillcardEffectTypeInfo>();

	/* 업적 상수 데이터 */
	private Dictionary<int, AchieveInfo> _achieveInfos = new Dictionary<int, AchieveInfo>();

	/* 리그 상수 데이터 */
	private Dictionary<int, LeagueInfo> _leagueInfos = new Dictionary<int, LeagueInfo>();
	
	/* 랭킹보상 상수 데이터 */
	private Dictionary<int, RankRewardInfo> _rankRewardInfos = new Dictionary<int, RankRewardInfo>();

	/* 방어시설 상수 데이터 */
	private Dictionary<int, DefenseItemInfo> _defenseItemInfos = new Dictionary<int, DefenseItemInfo>();

	/* 상점 상수 데이터 */
	private Dictionary<int, ShopItemInfo> _shopItemInfos = new Dictionary<int, ShopItemInfo>();

	/* 맵 상수 데이터 */
	private Dictionary<int, MapInfo> _mapInfos = new Dictionary<int, MapInfo>();

	/* 진형 상수 데이터 */
	private Dictionary<int, FormationInfo> _formationInfos = new Dictionary<int, FormationInfo>();

	/* 메시지 상수 데이터 */
	private Dictionary<int, MessageInfo> _messageInfos = new Dictionary<int, MessageInfo>();

	/* 지형정찰 상수 데이터 */
	private Dictionary<int, QuestInfo> _questInfos = new Dictionary<int, QuestInfo>();

	/* 우주탐사대 상수 데이터 */
	private Dictionary<int, ExploreInfo> _exploreInfos = new Dictionary<int, ExploreInfo>();

	/* 우주탐사대 전투 상수 데이터 */
	private Dictionary<int, ExploreBattleInfo> _exploreBattleInfos = new Dictionary<int, ExploreBattleInfo>();

	/* 작전 상수 데이터 */
	private Dictionary<int, MissionInfo> _missionInfos = new Dictionary<int, MissionInfo>();

	/* 팁 상수 데이터 */
	private List<TipInfo> _tipInfos = new List<TipInfo>();

	/* 조언 상수 데이터 */
	private Dictionary<string, AdviceInfo> _adviceInfos = new Dictionary<string, AdviceInfo>();
	
	/* 튜토리얼 상수 데이터 */
	private Dictionary<string, TutorialInfo> _tutorialInfos = new Dictionary<string, TutorialInfo>();

	/* 튜토리얼 리스트 상수 데이터 */
	private List<TutorialInfo> _tutorialListInfos = new List<TutorialInfo>();

	/* 유닛 스펙 최대치 정보 */
	public UnitSpecMaxInfo unitSpecMaxInfo = new UnitSpecMaxInfo();

	/* 게임 공지 정보 */
	public bool showNoticeRequired = true;
	/// <summary>
	/// Notice entries for the game; this class only declares and holds the list, and other code
	/// fills and reads it.
	/// </summary>
	public List<GameNoticeInfo> gameNoticeInfos = new List<GameNoticeInfo>();

	/* Breaking popup */
	public List<GameObject> breakingPopups = new List<GameObject>();

	/* MessageMode */
	public bool showMessageMode = true;

	/* Save options */
	private int _serverTimeDiff = 0;
	/// <summary>
	/// Init overwrites this with the saved PlayerPrefs value. A missing key counts as on, and any
	/// positive stored integer means true.
	/// </summary>
	public bool optionAutoFocus = true;
	public bool optionShowShipTrail = true;
	/// <summary>
	/// Unlike the two options above, a missing PlayerPrefs key leaves this off, because Init uses 0
	/// as its default.
	/// </summary>
	public bool optionSaveAutoBattle = false;

	/* get_defense_visit_data로 받아온 데어터 관련 */
	public bool isVisitMode = false;

	/* Scene-Category Support */
	private string _lastSceneName = null;
	/// <summary>
	/// Category and item passed to ChangeScene, kept so the scene that loads next can read them
	/// through GetSceneCategory and GetSceneCategoryItem. They last until FlushSceneCategory or the
	/// next ChangeScene.
	/// </summary>
	private string _wanted_category = null;
	private int _wanted_item = 0;

	/* Map Editor Data */
	public int mapEditorBattleId = -1;
	/// <summary>
	/// Explore map units keyed by owner_type * 1000 + unitno, filled by LoadExploreMapData. For
	/// example, owner 2 with unit 15 is stored under 2015.
	/// </summary>
	public Dictionary<int, ExploreMapUnitData> exploreMapUnitsData = new Dictionary<int, ExploreMapUnitData>();
	/// <summary>
	/// Highest unitno seen in the last LoadExploreMapData call, reset to 0 at the start of each
	/// load.
	/// </summary>
	public int mapEditorLastUnitNo = 0;
	
	/* Alert Option */
	public bool showShipTrail = false;
	
	/* Alerts */
	public bool forceDestroyDefense = false;

	/// <summary>
	/// Backing store for both accessors below. Awake does not assign it, so it stays null until
	/// Instance is first read.
	/// </summary>
	private static GameManager _instance = null; 
	/// <summary>
	/// Lazy singleton accessor. On first use it looks for a GameManager already in the loaded
	/// scenes, and if none exists it creates a new GameObject named after the type with the
	/// component attached. Every later call returns that cached reference.
	/// </summary>
	public static GameManager Instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = FindObjectOfType(typeof(GameManager)) as GameManager;
				if( _instance == null )
				{
					_instance = new GameObject( typeof(GameManager).ToString(), typeof(GameManager) ).GetComponent<GameManager>();
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Returns the cached instance without searching or creating one, so it yields null until
	/// Instance has been read at least once. Callers must check for null.
	/// </summary>
	public static GameManager SafeInstance
	{
		get
		{
			if (_instance != null)
			{
				return _instance;
			}
			else
			{
				return null;
			}
		}
	}

	/// <summary>
	/// Language code, "ko" until Init reads a code attribute from configs.xml.
	/// </summary>
	public string Lang
	{
		get { return this._lang; }
		// Assigns only when the value differs, which has the same effect as a plain assignment.
		// Each table property below follows the same pattern, comparing dictionary or list
		// references, so setting a new collection replaces the whole table at once.
		set
		{
			if (this._lang != value) this._lang = value;
		}
	}

	/* 건물정보 상수 데이터 */
	public Dictionary<int, BuildingInfo> buildingInfos
	{
		get { return this._buildingInfos; }
		set
		{
			if (this._buildingInfos != value) this._buildingInfos = value;
		}
	}

	/* 연구정보 상수 데이터 */
	public Dictionary<int, ResearchInfo> researchInfos
	{
		get { return this._researchInfos; }
		set
		{
			if (this._researchInfos != value) this._researchInfos = value;
		}
	}

	/* 유닛정보 상수 데이터 */
	public Dictionary<int, UnitInfo> unitInfos
	{
		get { return this._unitInfos; }
		set
		{
			if (this._unitInfos != value) this._unitInfos = value;
		}
	}

	/* 스킬정보 상수 데이터 */
	public Dictionary<int, SkillInfo> skillInfos
	{
		get { return this._skillInfos; }
		set
		{
			if (this._skillInfos != value) this._skillInfos = value;
		}
	}

	/* 소모성 스킬정보 상수 데이터 */
	public Dictionary<int, ConsumableSkillInfo> consumableSkillInfos
	{
		get { return this._consumableSkillInfos; }
		set
		{
			if (this._consumableSkillInfos != value) this._consumableSkillInfos = value;
		}
	}

	/* 비서정보 상수 데이터 */
	public Dictionary<int, AdjutantInfo> adjutantInfos
	{
		get { return this._adjutantInfos; }
		set
		{
			if (this._adjutantInfos != value) this._adjutantInfos = value;
		}
	}

	/* 비서스킬카드정보 상수 데이터 */
	public Dictionary<int, AdjutantSkillcardInfo> adjutantSkillcardInfos
	{
		get { return this._adjutantSkillcardInfos; }
		set
		{
			if (this._adjutantSkillcardInfos != value) this._adjutantSkillcardInfos = value;
		}
	}
	
	/* 비서스킬카드효과 상수 데이터 */
	public Dictionary<int, AdjutantSkillcardEffectTypeInfo> adjutantSkillcardEffectTypeInfos
	{
		get { return this._adjutantSkillcardEffectTypeInfos; }
		set
		{
			if (this._adjutantSkillcardEffectTypeInfos != value) this._adjutantSkillcardEffectTypeInfos = value;
		}
	}

	/* 업적 상수 데이터 */
	public Dictionary<int, AchieveInfo> achieveInfos
	{
		get { return this._achieveInfos; }
		set
		{
			if (this._achieveInfos != value) this._achieveInfos = value;
		}
	}

	/* 리그 상수 데이터 */
	public Dictionary<int, LeagueInfo> leagueInfos
	{
		get { return this._leagueInfos; }
		set
		{
			if (this._leagueInfos != value) this._leagueInfos = value;
		}
	}
	
	/* 랭킹보상 상수 데이터 */
	public Dictionary<int, RankRewardInfo> rankRewardInfos
	{
		get { return this._rankRewardInfos; }
		set
		{
			if (this._rankRewardInfos != value) this._rankRewardInfos = value;
		}
	}

	/* 방어시설 상수 데이터 */
	public Dictionary<int, DefenseItemInfo> defenseItemInfos
	{
		get { return this._defenseItemInfos; }
		set
		{
			if (this._defenseItemInfos != value) this._defenseItemInfos = value;
		}
	}

	/* 상점 상수 데이터 */
	public Dictionary<int, ShopItemInfo> shopItemInfos
	{
		get { return this._shopItemInfos; }
		set
		{
			if (this._shopItemInfos != value) this._shopItemInfos = value;
		}
	}

	/* 맵 상수 데이터 */
	public Dictionary<int, MapInfo> mapInfos
	{
		get { return this._mapInfos; }
		set
		{
			if (this._mapInfos != value) this._mapInfos = value;
		}
	}

	/* 진형 상수 데이터 */
	public Dictionary<int, FormationInfo> formationInfos
	{
		get { return this._formationInfos; }
		set
		{
			if (this._formationInfos != value) this._formationInfos = value;
		}
	}

	/* 메시지 상수 데이터 */
	public Dictionary<int, MessageInfo> messageInfos
	{
		get { return this._messageInfos; }
		set
		{
			if (this._messageInfos != value) this._messageInfos = value;
		}
	}

	/* 지형정찰 상수 데이터 */
	public Dictionary<int, QuestInfo> questInfos
	{
		get { return this._questInfos; }
		set
		{
			if (this._questInfos != value) this._questInfos = value;
		}
	}

	/* 우주탐사대 상수 데이터 */
	public Dictionary<int, ExploreInfo> exploreInfos
	{
		get { return this._exploreInfos; }
		set
		{
			if (this._exploreInfos != value) this._exploreInfos = value;
		}
	}

	/* 우주탐사대 전투 상수 데이터 */
	public Dictionary<int, ExploreBattleInfo> exploreBattleInfos
	{
		get { return this._exploreBattleInfos; }
		set
		{
			if (this._exploreBattleInfos != value) this._exploreBattleInfos = value;
		}
	}

	/* 팁 상수 데이터 */
	public List<TipInfo> tipInfos
	{
		// Filled only by Init from tips.xml, in file order, with no lookup key.
		get { return this._tipInfos; }
		set
		{
			if (this._tipInfos != value) this._tipInfos = value;
		}
	}

	/* 작전 상수 데이터 */
	public Dictionary<int, MissionInfo> missionInfos
	{
		get { return this._missionInfos; }
		set
		{
			if (this._missionInfos != value) this._missionInfos = value;
		}
	}

	/* 조언 상수 데이터 */
	public Dictionary<string, AdviceInfo> adviceInfos
	{
		get { return this._adviceInfos; }
		set
		{
			if (this._adviceInfos != value) this._adviceInfos = value;
		}
	}
	
	/* 튜토리얼 상수 데이터 */
	public Dictionary<string, TutorialInfo> tutorialInfos
	{
		get { return this._tutorialInfos; }
		set
		{
			if (this._tutorialInfos != value) this._tutorialInfos = value;
		}
	}

	/* 튜토리얼 리스트 상수 데이터 */
	public List<TutorialInfo> tutorialListInfos
	{
		// Holds the same TutorialInfo objects as tutorialInfos, but keeps them in the order they
		// appear in the file.
		get { return this._tutorialListInfos; }
		set
		{
			if (this._tutorialListInfos != value) this._tutorialListInfos = value;
		}
	}
	
	/// <summary>
	/// Keeps this object alive across Application.LoadLevel calls, so the tables and state survive
	/// scene changes. It then starts the Facebook SDK, or signals app activation if the SDK is
	/// already up.
	/// </summary>
	public void Awake()
	{
		DontDestroyOnLoad(this.gameObject);

		if (!FB.IsInitialized) {
			// Initialize the Facebook SDK
			FB.Init(InitCallback, OnHideUnity);
		} else {
			// Already initialized, signal an app activation App Event
			FB.ActivateApp();
		}
	}
	
	/// <summary>
	/// Called by FB.Init when it finishes. Activation is signalled only when the SDK reports it is
	/// initialized; otherwise the failure goes to Log, which prints nothing unless forceShow is
	/// set.
	/// </summary>
	private void InitCallback ()
	{
		if (FB.IsInitialized) {
			// Signal an app activation App Event
			FB.ActivateApp();
		} else {
			Log("Failed to Initialize the Facebook SDK");
		}
	}
	
	/// <summary>
	/// Pauses the game while the SDK hides it by setting Time.timeScale to 0, and resumes at 1 when
	/// it is shown again. While it is paused, scaled waits such as the WaitForSeconds calls in the
	/// coroutines below do not advance.
	/// </summary>
	private void OnHideUnity (bool isGameShown)
	{
		if (!isGameShown) {
			// Pause the game - we will need to hide
			Time.timeScale = 0;
		} else {
			// Resume the game - we're getting focus again
			Time.timeScale = 1;
		}
	}

	/// <summary>
	/// Runs every frame. On Android only, releasing the Escape key closes popups or asks to quit.
	/// On every platform the four resource updaters are then ticked, so resource values keep
	/// advancing in every scene while this object exists.
	/// </summary>
	void Update()
	{
		if (Application.platform == RuntimePlatform.Android) {
			if (Input.GetKeyUp(KeyCode.Escape)) {
				// Registered breaking popups take priority. Each one active in the hierarchy gets
				// an OnPressEscape message, and neither the scene's popups nor the exit prompt are
				// touched. With none registered, the scene base gets the first chance.
				if (this.breakingPopups.Count > 0) {
					for (int i = 0, j = this.breakingPopups.Count; i < j; i++) {
						if (this.breakingPopups[i].activeInHierarchy) {
							this.breakingPopups[i].SendMessage("OnPressEscape");
						}
					}
				}
				else if (UIManager.Instance.sceneBase != null) {
					// CloseLastPopup returns false when nothing was closed. Only then does the
					// exit confirmation open, so one Escape press closes one popup at a time
					// before quitting is offered.
					if (!UIManager.Instance.sceneBase.CloseLastPopup()) {
						GameObject obj = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopupExit");
						if (obj != null)
						{
							OkCancelPopup okcancelpopup = obj.GetComponent<OkCancelPopup>();
							okcancelpopup.Init(this.gameObject, "OnClickConfirmExit", null, "게임을 종료하시겠습니까?");
							okcancelpopup.gameObject.SetActive(true);
						}
					}
				}
				else {
					// With no scene base at all, Escape goes straight to the exit confirmation.
					// Its confirm button calls OnClickConfirmExit on this object by name.
					GameObject obj = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopupExit");
					if (obj != null)
					{
						OkCancelPopup okcancelpopup = obj.GetComponent<OkCancelPopup>();
						okcancelpopup.Init(this.gameObject, "OnClickConfirmExit", null, "게임을 종료하시겠습니까?");
						okcancelpopup.gameObject.SetActive(true);
					}
				}
			}
		}

		// These updaters are ticked here rather than by a scene, so they keep running while scenes
		// load and switch.
		GenericSingleton<UserInfo>.Instance.energy_updater.Update();
		GenericSingleton<UserInfo>.Instance.crystal_updater.Update();
		GenericSingleton<UserInfo>.Instance.gas_updater.Update();
		GenericSingleton<UserInfo>.Instance.antimatter_updater.Update();
	}

	/// <summary>
	/// Target of the exit confirmation popup, which looks it up by the method name string, so
	/// renaming it breaks that popup.
	/// </summary>
	public void OnClickConfirmExit()
	{
		Application.Quit();
	}

	/* Breaking Popup 등록 */
	public void AddBreakingPopup(GameObject objPopup)
	{
		// Compares references one by one and returns early if the popup is already registered, so
		// each popup appears in the list at most once.
		for (int i = 0, j = this.breakingPopups.Count; i < j; i++) {
			if (this.breakingPopups[i] == objPopup) return;
		}

		this.breakingPopups.Add(objPopup);
	}

	/* Breaking Popup 등록제거 */
	public void RemoveBreakingPopup(GameObject objPopup)
	{
		// Removing a popup that was never added does nothing.
		this.breakingPopups.Remove(objPopup);
	}
	
	/* 게임 상수 데이터(xml) 초기화 */
	public void Init()
	{
		this.Log("GameManager.Init");

		// Everything inside this block runs only on the first Init call.
		if( !this._initialized )
		{
			// Set before the loading steps, so if a step below throws, a later Init call will not
			// retry it.
			_initialized = true;

			// Google Play
			GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
			// Activates Google Play Games as the platform for Social calls. Debug logging is
			// turned off just before.
			GooglePlayGames.PlayGamesPlatform.Activate();

			string key;
			int value = 0;

			// The three options below share the same steps: read the saved integer, or use a
			// default when the key is absent, then treat any value above zero as true.
			key = "OptionAutoFocus";
			if (PlayerPrefs.HasKey(key)) {
				value = PlayerPrefs.GetInt(key);
			} else {
				value = 1;
			}
			optionAutoFocus = value > 0 ? true : false;
			
			key = "OptionShowShipTrail";
			if (PlayerPrefs.HasKey(key)) {
				value = PlayerPrefs.GetInt(key);
			} else {
				value = 1;
			}
			optionShowShipTrail = value > 0 ? true : false;

			key = "OptionSaveAutoBattle";
			if (PlayerPrefs.HasKey(key)) {
				value = PlayerPrefs.GetInt(key);
			} else {
				// Default 0, so auto battle starts off until the player saves it.
				value = 0;
			}
			optionSaveAutoBattle = value > 0 ? true : false;
			
			/* configs.xml에서 언어코드 읽어옴 */
			TextAsset textAsset = (TextAsset)Resources.Load("Xml/configs", typeof(TextAsset));
			XmlDocument configXml = new XmlDocument();
			// Resources.Load returns null if the asset is missing, which would make this line
			// throw. The file's root element must be "configs".
			configXml.LoadXml(textAsset.text);
			XmlNode configsNode = configXml.SelectSingleNode("configs");
			
			
			XmlNode languageNode = configsNode.SelectSingleNode ("language");
			// The language code changes only when both the language node and its code attribute
			// exist; otherwise the "ko" default stays.
			if (languageNode != null) {
				XmlAttribute codeAttribute = languageNode.Attributes ["code"];
				if (codeAttribute != null) {
					this._lang = codeAttribute.Value;
					Log("Language code : " + this._lang);
				}
			}
			
			/* configs.xml 기타 옵션 읽어옴 */
			XmlNode optionNode = configsNode.SelectSingleNode ("option");
			if (optionNode != null) {
				XmlAttribute shiptrailAttribute = optionNode.Attributes ["shiptrail"];
				// Only the exact value "on" turns ship trails on. Any other value, or a missing
				// attribute, turns them off. If the option node itself is missing, showShipTrail
				// keeps its current value.
				if ((shiptrailAttribute != null) && (shiptrailAttribute.Value == "on")) {
					this.showShipTrail = true;
				}
				else {
					this.showShipTrail = false;
				}
				Log("Option shiptrail : " + this.showShipTrail);
			}

			//--------- xml 데이터 수집 ---------//
			#region EndOfXml
			/* tips.xml */
			textAsset = (TextAsset)Resources.Load ("Xml/tips", typeof(TextAsset));
			XmlDocument tipsXml = new XmlDocument ();
			tipsXml.LoadXml (textAsset.text);
			XmlNode tipsNode = tipsXml.SelectSingleNode ("tips");
			// Each child of the tips root becomes one TipInfo appended in file order. Every child
			// must carry tip_id and tip_text; a missing attribute makes its Value access throw.
			for (int i = 0; i < tipsNode.ChildNodes.Count; i++) {
				XmlNode tipNode = tipsNode.ChildNodes.Item (i);

				XmlAttribute tip_id_attribute = tipNode.Attributes["tip_id"];
				XmlAttribute tip_text_attribute = tipNode.Attributes["tip_text"];

				TipInfo tipInfo = new TipInfo();

				// int.Parse throws on a non-numeric tip_id, which stops Init partway with
				// _initialized already set.
				tipInfo.tip_id = int.Parse(tip_id_attribute.Value);
				tipInfo.tip_text = tip_text_attribute.Value;

				this._tipInfos.Add(tipInfo);
			}
			#endregion
		}
		//---------------------------------//
		
		this.breakingPopups.Clear ();
	}
	
	/* 로그 */
	public void Log( string str, bool forceShow = false )
	{
		// Only messages sent with forceShow reach the Unity console; every other call to Log is
		// dropped. So the many Log calls in this class print nothing by default.
		if (forceShow) {
			Debug.Log(str);
		} else {
			
		}
	}
	
	/* Call stack 출력 */
	public void PrintCallstack( GameObject obj )
	{
		// Builds a call chain from the current stack, with the outermost frame first and this
		// method last, such as "Outer()->Inner()->PrintCallstack()".
		System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
		System.Diagnostics.StackFrame[] stackFrames = stackTrace.GetFrames();
		string str = null;
		
		foreach( System.Diagnostics.StackFrame sf in stackFrames )
		{
			if( str == null )
			{
				str = sf.GetMethod().Name + "()";
			}
			else
			{
				// Each deeper frame is put in front of the string built so far, which reverses the
				// frame order; StackTrace lists the innermost frame first.
				str = sf.GetMethod().Name + "()->" + str;
			}
		}
		
		// obj must not be null, since its name is read. The result goes through Log without
		// forceShow, so it is not printed.
		str = obj.name + " is called by : " + str;
		
		this.Log( str );
	}

	/* 장면 카테고리 가져오기 */
	public string GetSceneCategory()
	{
		// Returns the category saved by the last ChangeScene call, or null after
		// FlushSceneCategory or when none was given.
		return _wanted_category;
	}
	
	/* 장면 카테고리 아이템 가져오기 */
	public int GetSceneCategoryItem()
	{
		return _wanted_item;
	}

	/* 카테고리 정보 지우기 */
	public void FlushSceneCategory()
	{
		// Call this after the target scene has used the category, so a later scene does not act on
		// it again.
		_wanted_category = null;
		_wanted_item = 0;
	}

	/* 마지막 장면으로 되돌아가기 */
	public void BackToLastScene()
	{
		// Does nothing when no scene change has happened yet, or when the saved scene is already
		// loaded. Since ChangeScene saves the current scene again, calling this twice toggles
		// between the same two scenes.
		if (this._lastSceneName != null && this._lastSceneName != Application.loadedLevelName)
		{
			this.ChangeScene(this._lastSceneName);
		}
	}
	
	/* 장면 전환 */
	public void ChangeScene( string scenename, string cate = null, int item = 0 )
	{
		// The current level name is saved as the last scene before the switch starts, because by
		// the time the coroutine loads the new level it is too late to read it.
		this.Log( "ChangeScene : " + scenename );

		/* Save last scene name */
		this._lastSceneName = Application.loadedLevelName;

		// Save category and item
		this._wanted_category = cate;
		// Category and item are always overwritten, so a call without them clears any earlier
		// request to null and 0.
		this._wanted_item = item;

		// The actual switch runs in a coroutine so the fade can begin before the level load.
		this.StartCoroutine(this.CoChangeScene(scenename));
	}

	/// <summary>
	/// Starts the fade, waits 0.1 seconds of scaled time, then leaves the scene. Defense is
	/// special: it loads through a server request rather than directly.
	/// </summary>
	private IEnumerator CoChangeScene( string scenename )
	{
		/* change scene overlay */
		UIManager.Instance.FadeOut();
		yield return new WaitForSeconds(0.1f);
			
		switch (scenename) {
		case "Defense":
			// Outside visit mode, Defense is reached by requesting get_defense_data with
			// changescene = 1. The reply handler then stores the data and loads the level itself.
			// In visit mode no request is sent here.
			if( !isVisitMode ) {
				WWWForm wwwForm = new WWWForm();
				wwwForm.AddField("changescene", 1);
				NetworkManager.Instance.SendPacketToGameServer( this, "get_defense_data", wwwForm, true );
			}
			break;
		default :
			// OnEndScene runs before LoadLevel so the current scene can tidy up while it still
			// exists.
			UIManager.Instance.sceneBase.OnEndScene(scenename);
			Application.LoadLevel (scenename);
			break;
		}
	}

	/* 상점 팝업 */
	public void GotoShop(string cate, int focus_item)
	{
		// Opens the shop popup and passes the category and item to focus. Nothing happens when the
		// popup cannot be obtained.
		GameObject obj = UIManager.Instance.GetInstantPanelPopup("UI", "PopupShop");
		if (obj != null)
		{
			obj.SetActive(true);
			obj.GetComponent<PopupShop>().Init(cate, focus_item);
		}
	}

	/* 네트워크 핸들러 */
	public override void ProcessNetworkMessage( string order, SimpleJSON.JSONNode data )
	{
		// Dispatches on the order name of a server reply. Most cases treat ret > 0 as success and
		// ret <= 0 as a failure code. Orders not listed fall through to the base class at the end.
		switch( order )
		{
			/* 방어시설 데이터 */
			case "get_defense_data":
				// Success stores the server clock offset first, then the user, unit,
				// specialization and defense data, and only then changes the scene or refreshes.
				// This way the screens that read them see current values.
				if( data["ret"].AsInt > 0 )
				{
					// The reply's time field resets _serverTimeDiff; see SetServerTimeDiff.
					SetServerTimeDiff(data["time"].AsInt);
					
					/* 유저 데이터 갱신 */
					GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
					
					/* 유닛 데이터 갱신 */
					GenericSingleton<UserInfo>.Instance.UpdateUnitInfo(data["unitdata"]);
					
					/* 유닛전문화 데이터 갱신 */
					GenericSingleton<UserInfo>.Instance.UpdateUnitSpecializationInfo(data["unitspecializationdata"]);

					/* 방어시설 데이터 갱신 */
					GenericSingleton<UserInfo>.Instance.UpdateDefenseInfo(data["defensedata"]);
					
					/* 즉시 장면 전환 by 카테고리*/
					if (data["changescene"].AsInt > 0)
					{
						// The scene loads here only when the reply carries a positive changescene,
						// as it does for requests sent by CoChangeScene. Other get_defense_data
						// requests only refresh the current screen.
						this.Log("Change scene immediatly : Defense");
						UIManager.Instance.sceneBase.OnEndScene("Defense");
						Application.LoadLevel("Defense");
					}
					else
					{
						/* UI 리프래시 */
						UIManager.Instance.sceneBase.Refresh();
					}
				}
				else
				{
					UIManager.Instance.sceneBase.ShowError(data["ret"].AsInt);
				}
				
				break;
				
			/* 방어유닛 명령(건설,업그레이드,해체) 결과 */
			case "upgrade_defense_unit":
			// These defense-unit commands share one success path: store user, unit and defense
			// data, refresh, then move the defense view focus. They differ only in the focus
			// release and the instant message at the end.
			case "upgrade_defense_unit_now":
			case "upgrade_defense_unit_cancel":
			case "remove_defense_unit":
			case "save_defense_unit":
			case "move_defense_unit":
			case "set_defense_ship":
			case "gather_debris":
			case "gather_debris_all":
			case "emergency_training":
				// On success the screen is refreshed before the focus changes, so FocusDefenseUnit
				// sees the updated unit list.
				if( data["ret"].AsInt > 0 )
				{
					SetServerTimeDiff(data["time"].AsInt);

					/* 유저 데이터 갱신 */
					GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
					
					/* 유닛 데이터 갱신 */
					GenericSingleton<UserInfo>.Instance.UpdateUnitInfo(data["unitdata"]);

					/* 방어유닛 데이터 갱신 */
					GenericSingleton<UserInfo>.Instance.UpdateDefenseInfo(data["defensedata"]);
					
					/* UI 리프래시 */
					UIManager.Instance.sceneBase.Refresh();
					
					/* 방어유닛 포커스 설정 */
					int focus_unitno = data["focus_unitno"].AsInt;
					// A positive focus_unitno moves the defense view to that unit, if the UI root
					// has a DefenseScript. Otherwise removing, saving or gathering debris releases
					// the focus, and the other orders keep it.
					if (focus_unitno > 0)
					{
						DefenseScript script = UIManager.Instance.uiRoot.GetComponent<DefenseScript>();
						if (script != null) script.FocusDefenseUnit(focus_unitno);
					}
					else
					{
						if ((order == "remove_defense_unit") || (order == "save_defense_unit") || (order == "gather_debris") || (order == "gather_debris_all"))
						{
							DefenseScript script = UIManager.Instance.uiRoot.GetComponent<DefenseScript>();
							if (script != null) script.ReleaseFocus();
						}
					}
					
					/* 데브리즈 수집 결과 메세지 */
					if ((order == "gather_debris") || (order == "gather_debris_all"))
					{
						// Both debris orders show the same text, and emergency_training has its
						// own. The other orders in this group show no message on success.
						UIManager.Instance.ShowInstantMessage("데브리의 자원을 수거하였습니다.");
					}
					else if (order == "emergency_training")
					{
						UIManager.Instance.ShowInstantMessage("비상 훈련을 실시합니다.");
					}
				}
				else
				{
					// The scene's failure callback always runs first. Then ret picks the message:
					// 0 is only logged, the codes -1, -6, -7, -8 and -10002 each have a fixed
					// message, and any other code goes to ShowError.
					UIManager.Instance.sceneBase.NetworkFailCallback ();
					
					int ret = data["ret"].AsInt;
					if( ret == 0 )
					{
						this.Log("Order for DefenseUnit...fatal error(0).");
					}
					else if( ret == -1 )
					{
						UIManager.Instance.ShowInstantMessage("잘못된 위치입니다.");
					}
					else if( ret == -6 )
					{
						UIManager.Instance.ShowInstantMessage("에너지가 부족합니다.");
					}
					else if( ret == -7 )
					{
						UIManager.Instance.ShowInstantMessage("건설로봇이 부족합니다.\n[로봇관리소]를 업그레이드하거나 건설 작업을 즉시 완료하세요.");
					}
					else if( ret == -8 )
					{
						UIManager.Instance.ShowInstantMessage("위성 격납고가 가득찼습니다..\n[로봇관리소]를 업그레이드하거나 상점에서 격납고를 확장하세요.");
					}
					else if ( ret == -10002 )
					{
						UIManager.Instance.ShowInstantMessage("스타크레딧이 부족합니다.");
					}
					else
					{
						UIManager.Instance.sceneBase.ShowError(data["ret"].AsInt);
					}
				}
				
				break;

			/* 다른 플레이어 방문 정보 */
			case "get_visit_info":
				if( data["ret"].AsInt > 0 )
				{
					// Acts only when the player looked up is someone else. Looking up yourself
					// succeeds silently.
					bool is_me = data["is_me"].AsInt > 0 ? true : false;
					long accountno = data["accountno"].AsLong;

					if (!is_me)
					{
						// Skips the request when already visiting this same account, so repeated
						// taps do not reload the same visit.
						if (!this.isVisitMode || accountno != GenericSingleton<VisitInfo>.Instance.accountno)
						{
							// Entering visit mode also turns message mode off. CoChangeScene
							// checks isVisitMode and then skips the usual get_defense_data request
							// for Defense.
							this.isVisitMode = true;
							this.showMessageMode = false;

							GenericSingleton<VisitInfo>.Instance.nickname = data["nickname"].Value;
							GenericSingleton<VisitInfo>.Instance.gameserver = data["gameserver"].Value;
							GenericSingleton<VisitInfo>.Instance.accountno = accountno;

							// A positive shieldtime is moved from server time to client time
							// before it is stored. 0 or less is stored as 0.
							if (data["shieldtime"].AsInt > 0)
							{
								GenericSingleton<VisitInfo>.Instance.shieldtime = GameManager.Instance.ServerTimeToClientTime(data["shieldtime"].AsInt);
							}
							else
							{
								GenericSingleton<VisitInfo>.Instance.shieldtime = 0;
							}

							/* 방문 대상의 방어시설 데이터 요청 */
							WWWForm wwwForm = new WWWForm();
							wwwForm.AddField("playerno", accountno.ToString());
							// The visited player's data is requested from the game server named in
							// this reply, not the player's own. The reply comes back as
							// get_defense_visit_data below.
							NetworkManager.Instance.SendPacketToGameServerUri(GenericSingleton<VisitInfo>.Instance.gameserver, this, "get_defense_visit_data", wwwForm, true);
						}
					}
				}
				else
				{
					// Failure shows a confirmation popup with no callback target, whatever the ret
					// code.
					GameObject obj = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup");
					if (obj != null)
					{
						obj.SetActive(true);
						obj.GetComponent<ConfirmPopup>().Init(null, null, "플레이어 정보가 없습니다.");
					}
				}
				break;

			/* 모의전투 대상 정보 */
			case "get_exercise_info":
				if( data["ret"].AsInt > 0 )
				{
					bool is_me = data["is_me"].AsInt > 0 ? true : false;
					bool is_friend = data["is_friend"].AsInt > 0 ? true : false;
					long accountno = data["accountno"].AsLong;
					long empireno = data["empireno"].AsLong;

					// Practice battles are allowed against yourself, a friend, or a member of the
					// same empire. The empireno > 0 check stops two players who both have no
					// empire (0) from counting as empire mates.
					if (is_me || is_friend || (empireno > 0 && empireno == GenericSingleton<UserInfo>.Instance.empireno))
					{
						GameObject obj = UIManager.Instance.GetInstantPanelPopup("UI", "PopupAttackEntry");
						if (obj != null)
						{
							obj.SetActive(true);
							// Opens the attack entry popup in practice form: revenge is false and
							// the record number is 0.
							obj.GetComponent<PopupAttackEntry>().Init(accountno, false, 0, 0, 0);
						}
					}
					else
					{
						UIManager.Instance.ShowInstantMessage("모의전투은 같은 제국원이나 친구간에만 실시할 수 있습니다.");
					}
				}
				else
				{
					GameObject obj = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup");
					if (obj != null)
					{
						obj.SetActive(true);
						obj.GetComponent<ConfirmPopup>().Init(null, null, "플레이어 정보가 없습니다.");
					}
				}
				break;

			/* 복수 대상 정보 */
			case "get_revenge_info":
				if( data["ret"].AsInt > 0 )
				{
					bool is_me = data["is_me"].AsInt > 0 ? true : false;
					long accountno = data["accountno"].AsLong;
					long reportwarsimno = data["reportwarsimno"].AsLong;
					int is_login = data["is_login"].AsInt;
					int is_warsim = data["is_warsim"].AsInt;

					/* 남은 쉴드 시간(초) */
					int shield_remain = 0;
					// shield_remain is the number of seconds from now until the shield ends,
					// measured on the client clock. For example, a shield ending 300 seconds after
					// now gives 300, which blocks the attack. A past or missing shield time gives
					// 0 or less.
					if (data["shieldtime"].AsInt > 0)
					{
						int shieldtime = GameManager.Instance.ServerTimeToClientTime(data["shieldtime"].AsInt);
						shield_remain = (int)(GameUtils.ToDateTime(shieldtime) - DateTime.Now).TotalSeconds;
					}

					if (!is_me)
					{
						// The checks run in a fixed order, shield first, then online, then in
						// battle. Only the first blocking reason is shown. If none applies, the
						// attack popup opens in revenge form with the report's reportwarsimno.
						if (shield_remain > 0)
						{
							UIManager.Instance.ShowInstantMessage("지금은 공격할 수 없습니다.\n쉴드가 작동중입니다.");
						}
						else if (is_login == 1)
						{
							UIManager.Instance.ShowInstantMessage("상대방이 로그인중입니다.");
						}
						else if (is_warsim == 1)
						{
							UIManager.Instance.ShowInstantMessage("상대방이 다른 플레이어와 전투중입니다.");
						}
						else
						{
							GameObject obj = UIManager.Instance.GetInstantPanelPopup("UI", "PopupAttackEntry");
							if (obj != null)
							{
								obj.SetActive(true);
								obj.GetComponent<PopupAttackEntry>().Init(accountno, true, reportwarsimno, 0, 0);
							}
						}
					}
				}
				else
				{
					GameObject obj = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup");
					if (obj != null)
					{
						obj.SetActive(true);
						obj.GetComponent<ConfirmPopup>().Init(null, null, "플레이어 정보가 없습니다.");
					}
				}
				break;

			/* 방문 대상 방어시설 데이터 */
			case "get_defense_visit_data":
				if( data["ret"].AsInt > 0 )
				{
					// Visit data goes into VisitInfo instead of UserInfo, so the player's own data
					// stays intact. The Defense scene is then loaded directly, and it reads
					// VisitInfo while isVisitMode is set.
					SetServerTimeDiff(data["time"].AsInt);

					/* 방문 유저 데이터 갱신 */
					GenericSingleton<VisitInfo>.Instance.UpdateVisitUserInfo(data["visituserdata"]);

					/* 방문 유닛 데이터 갱신 */
					GenericSingleton<VisitInfo>.Instance.UpdateUnitInfo(data["unitdata"]);

					/* 방문 방어시설 데이터 갱신 */
					GenericSingleton<VisitInfo>.Instance.UpdateDefenseInfo(data["defensedata"]);

					/* 즉시 장면 전환 */
					this.Log("Change scene immediatly : Defense");
					UIManager.Instance.sceneBase.OnEndScene("Defense");
					Application.LoadLevel("Defense");
				}
				else
				{
					UIManager.Instance.sceneBase.ShowError(data["ret"].AsInt);
				}
				break;
				
			/* 정찰 */
			case "explore_stage_start":
			{
				// Explore start sets every PlayInfo flag to a known value before the Play scene
				// loads, so nothing left over from an earlier battle carries into this one. Only
				// explore_mission and iam_attacking_now are set true.
				if( data["ret"].AsInt > 0 )
				{
					SetServerTimeDiff(data["time"].AsInt);
					
					/* 지형정찰 모드 */
					GenericSingleton<PlayInfo>.Instance.explore_mission = true;
					
					/* 리플레이 모드 여부 */
					GenericSingleton<PlayInfo>.Instance.replay_mode = false;
					
					/* 전장 바로 표시하기 여부 */
					GenericSingleton<PlayInfo>.Instance.forceshow = false;

					/* 플레이 중인지 여부 */
					GenericSingleton<PlayInfo>.Instance.iam_attacking_now = true;
					
					/* 모의전투 여부 */
					GenericSingleton<PlayInfo>.Instance.is_excersice = false;
					
					/* 복수 모드 여부 */
					GenericSingleton<PlayInfo>.Instance.is_revenge = false;
					
					/* 테군르 첫 공격 여부 */
					GenericSingleton<PlayInfo>.Instance.is_tutorial_first_attack = false;

					/* 튜토리얼 리플레이 여부 */
					GenericSingleton<PlayInfo>.Instance.is_tutorial_replay = false;
					
					/* 게임 재개 여부 */
					GenericSingleton<PlayInfo>.Instance.is_resumed = false;

					// 우주탐사 전투 결과
					GenericSingleton<PlayInfo>.Instance.warsimno = 0;
					
					/* 즉시 장면 전환 */
					this.Log("Change scene immediatly : Play");
					// No fade coroutine here: the end-of-scene hook and the level load run right
					// away in the reply handler.
					UIManager.Instance.sceneBase.OnEndScene("Play");
					Application.LoadLevel("Play");
				}
				else
				{
					// After the failure callback, ret 0 leaves the switch with no message. The
					// codes -1 and -12 to -17 have fixed messages, and anything else shows a
					// generic error that includes the code.
					UIManager.Instance.sceneBase.NetworkFailCallback ();
					
					int ret = data["ret"].AsInt;
					if( ret == 0 )
					{
						break;
					}
					else if( ret == -1 )
					{
						UIManager.Instance.ShowInstantMessage("에너지가 부족합니다.");
					}
					else if( ret == -12 )
					{
						UIManager.Instance.ShowInstantMessage("제국에 가입하지 않았습니다.");
					}
					else if( ret == -13 )
					{
						UIManager.Instance.ShowInstantMessage("토벌 가능 시간이 아닙니다.");
					}
					else if( ret == -14 )
					{
						UIManager.Instance.ShowInstantMessage("제국 토벌은 동일인이 같은 스테이지를 두번 클리어 할 수 없습니다.");
					}
					else if( ret == -15 )
					{
						UIManager.Instance.ShowInstantMessage("다른 제국원이 도전중입니다.");
					}
					else if( ret == -16 )
					{
						UIManager.Instance.ShowInstantMessage("토벌 가능 횟수를 초과합니다.");
					}
					else if( ret == -17 )
					{
						UIManager.Instance.ShowInstantMessage("제국 탈퇴 후 48시간 동안은 새로운 제국 토벌전에 참가할 수 없습니다.");
					}
					else
					{
						UIManager.Instance.ShowInstantMessage("오류가 발생하였습니다.(" + ret + ")\n잠시 후 다시 시도해주세요.");
					}
				}
			}
			break;

			/* 전투 */
			case "search_enemy":
			case "search_first_enemy":
			case "revenge_enemy":
			case "excersice_friend":
			
				// Shared by the four battle-start orders. On success every PlayInfo flag is first
				// reset as for explore, but with explore_mission false. The order-specific branch
				// below then sets its own flags, so that reset must stay before the branch.
				if( data["ret"].AsInt > 0 )
				{
					// The clock offset is stored before any flag or user data changes.
					SetServerTimeDiff(data["time"].AsInt);
						
					/* 지형정찰 모드 */
					GenericSingleton<PlayInfo>.Instance.explore_mission = false;
					
					/* 리플레이 모드 여부 */
					GenericSingleton<PlayInfo>.Instance.replay_mode = false;
						
					/* 전장 바로 표시하기 여부 */
					GenericSingleton<PlayInfo>.Instance.forceshow = false;
						
					/* 플레이 중인지 여부 */
					GenericSingleton<PlayInfo>.Instance.iam_attacking_now = true;
						
					/* 모의전투 여부 */
					GenericSingleton<PlayInfo>.Instance.is_excersice = false;
						
					/* 복수 모드 여부 */
					GenericSingleton<PlayInfo>.Instance.is_revenge = false;
						
					/* 테군르 첫 공격 여부 */
					GenericSingleton<PlayInfo>.Instance.is_tutorial_first_attack = false;
							
					/* 튜토리얼 리플레이 여부 */
					GenericSingleton<PlayInfo>.Instance.is_tutorial_replay = false;
						
					/* 게임 재개 여부 */
					GenericSingleton<PlayInfo>.Instance.is_resumed = false;
					
					// 우주탐사 전투 결과
					GenericSingleton<PlayInfo>.Instance.warsimno = 0;
						
					/* 명령에 따른 추가 처리 */
					if (order == "search_first_enemy")
					{
						/* 테근르 첫 공격 여부 */
						GenericSingleton<PlayInfo>.Instance.is_tutorial_first_attack = true;
							
						/* 유저 데이터 갱신(에너지, 전투력 등) */
						GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
					}
					else if (order == "search_enemy")
					{
						/* 유저 데이터 갱신(에너지, 전투력 등) */
						GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
						
						// 유저의 쉴드가 풀려버림
						GenericSingleton<UserInfo>.Instance.shieldtime = 0;
					}
					else if( order == "revenge_enemy" )
					{
						// 유저의 쉴드가 풀려버림
						GenericSingleton<UserInfo>.Instance.shieldtime = 0;
						
						/* 복수 모드 */
						GenericSingleton<PlayInfo>.Instance.is_revenge = true;
					}
					else if( order == "excersice_friend" )
					{
						/* 모의전투 여부 */
						GenericSingleton<PlayInfo>.Instance.is_excersice = true;
					}
						
					/* 즉시 장면 전환 */
					this.Log("Change scene immediatly : Play");
					// Every successful battle start ends by loading the Play scene, whichever of
					// the four orders it was.
					UIManager.Instance.sceneBase.OnEndScene("Play");
					Application.LoadLevel("Play");
				}
				else
				{
					// Failure handling: 0, -2 and -3 end the case silently after the failure
					// callback, and -1 shows a message. Codes from -4 to -9 show nothing. Codes
					// -10 and below are read further only below.
					UIManager.Instance.sceneBase.NetworkFailCallback ();
						
					int ret = data["ret"].AsInt;
					if( ret == 0 )
					{
						break;
					}
					else if( ret == -1 )
					{
						UIManager.Instance.ShowInstantMessage("에너지가 부족합니다.");
					}
					else if( ret == -2 )
					{
						break;
					}
					else if( ret == -3 )
					{
						break;
					}
					else if( ret <= -10 )
					{
						// For revenge, only -12, -15 and -16 have messages, and other revenge
						// codes of -10 or below show nothing. For the other three orders, any such
						// code shows a not-found message that includes the code.
						if (order == "revenge_enemy")
						{
							if (ret == -12)
							{
								UIManager.Instance.ShowInstantMessage( "상대방이 로그인중입니다.\n지금은 공격할 수 없습니다." );
							}
							else if (ret == -15)
							{
								UIManager.Instance.ShowInstantMessage( "상대방이 전투중입니다.\n지금은 공격할 수 없습니다." );
							}
							else if (ret == -16)
							{
								UIManager.Instance.ShowInstantMessage( "상대방이 쉴드상태입니다.\n지금은 공격할 수 없습니다." );
							}
						}
						else
						{
							UIManager.Instance.ShowInstantMessage("공격할 행성을 찾지 못했습니다.(" + ret + ")\n잠시 후 다시 시도해주세요.");
						}
					}
				}
				
				break;

			/* 첫편대 비서 설정 결과 */
			case "set_first_adjutant":
				// On success the user data is updated and the Defense scene is loaded directly.
				// Failure does nothing at all, not even the failure callback.
				if( data["ret"].AsInt > 0 )
				{
					SetServerTimeDiff(data["time"].AsInt);
						
					/* 유저 데이터 갱신 */
					GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
						
					/* 즉시 장면 전환 */
					this.Log("Change scene immediatly : Main");
					// Ends the current scene with "Defense" as the target, matching the level
					// loaded on the next line.
					UIManager.Instance.sceneBase.OnEndScene("Defense");
					Application.LoadLevel("Defense");
				}
				else
				{
				}
				break;

			/* 메인 비서 설정 결과 */
			case "set_main_adjutant":
				if( data["ret"].AsInt > 0 )
				{
					SetServerTimeDiff(data["time"].AsInt);
						
					/* 유저 데이터 갱신 */
					GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);

					// The message stays for 3 seconds, then the scene refreshes to show the new
					// main adjutant. Failure is ignored.
					UIManager.Instance.ShowInstantMessage("메인 비서로 임명하였습니다.", 3.0f);
					UIManager.Instance.sceneBase.Refresh();
				}
				break;
				
			/* 비서스킬카드 정보 */
			case "get_adjutant_skillcard_data":
				if( data["ret"].AsInt > 0 )
				{
					SetServerTimeDiff(data["time"].AsInt);
					
					/* 데이터 갱신 */
					GenericSingleton<UserInfo>.Instance.UpdateAdjutantSkillcardInfo(data["adjutantskillcarddata"]);
					
					// Works only on the skill card list popup when it exists and is active. The
					// third argument, false, is passed where the other popup lookups pass nothing.
					// With no visible popup, only the stored data changes.
					GameObject obj = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantSkillcardListPopup", false);
					if ((obj != null) && obj.activeSelf)
					{
						AdjutantSkillcardListPopup adjSkillcardListPopup = obj.GetComponent<AdjutantSkillcardListPopup>();
						if (adjSkillcardListPopup != null)
						{					
							adjSkillcardListPopup.ClearSlot();
							
							// A positive enhance_skillcard_no marks that card as selected before
							// the list refreshes. Otherwise the slots are just cleared.
							int selectedSkillcardno = data["enhance_skillcard_no"].AsInt;
							if (selectedSkillcardno > 0)
							{
								adjSkillcardListPopup.SetSelectedCard(selectedSkillcardno);
							}
							
							adjSkillcardListPopup.Refresh(false, true);
						}
					}
				}
				else
				{
					UIManager.Instance.sceneBase.ShowError(data["ret"].AsInt);
				}
				break;

			/* 비서스킬카드 장착/장착해제/판매 결과 */
			case "equip_skillcard":
			case "unequip_skillcard":
			case "sell_skillcard":
				// Equip, unequip and sell share one success path. Store user, adjutant and skill
				// card data first, then refresh each of the four popups only if it is active, then
				// the scene. The order picks the sound at the end.
				if( data["ret"].AsInt > 0 )
				{
					SetServerTimeDiff(data["time"].AsInt);
						
					/* 데이터 갱신 */
					GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
					GenericSingleton<UserInfo>.Instance.UpdateAdjutantInfo(data["adjutantdata"]);
					GenericSingleton<UserInfo>.Instance.UpdateAdjutantSkillcardInfo(data["adjutantskillcarddata"]);

					// Each of these lookups passes false and acts only on a popup that is active,
					// so closed popups are left alone.
					GameObject objAdj = UIManager.Instance.GetInstantPanelPopup("UI", "PopupAdjutant", false);
					if ((objAdj != null) && objAdj.activeSelf)
					{
						objAdj.GetComponent<PopupAdjutant>().Refresh(false);
					}
						
					GameObject obj = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantSkillcardListPopup", false);
					if ((obj != null) && obj.activeSelf)
					{
						obj.GetComponent<AdjutantSkillcardListPopup>().Refresh(false, false);
					}
						
					GameObject objInfo = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantInfoPopup", false);
					if ((objInfo != null) && objInfo.activeSelf)
					{
						objInfo.GetComponent<AdjutantInfoPopup>().Refresh();
					}
					
					// 상점
					GameObject objShop = UIManager.Instance.GetInstantPanelPopup("UI", "PopupShop", false);
					if ((objShop != null) && objShop.activeSelf)
					{
						objShop.GetComponent<PopupShop>().Refresh(false);
					}
					
					UIManager.Instance.sceneBase.Refresh();
					
					// Selling plays the same sound as unequipping.
					if (order == "equip_skillcard")
					{
						SoundManager.Instance.PlayUISound("슬롯 장착음(공용)");
					}
					else if (order == "unequip_skillcard")
					{
						SoundManager.Instance.PlayUISound("슬롯 장착취소음(공용)");
					}
					else if (order == "sell_skillcard")
					{						
						SoundManager.Instance.PlayUISound("슬롯 장착취소음(공용)");
					}
				}
				else
				{
					// Unlike the enhance group below, failures here always run the scene's failure
					// callback before the error is shown.
					UIManager.Instance.sceneBase.NetworkFailCallback ();
					UIManager.Instance.sceneBase.ShowError(data["ret"].AsInt);
				}
				break;

			/* 비서스킬카드 강화/합성 결과 */
			case "enhance_skillcard":
			case "composite_skillcard":
				// Enhance and composite share the data update. For both, a positive ret is itself
				// the number of the resulting skill card, which is then selected in the list
				// popup.
				if( data["ret"].AsInt > 0 )
				{
					SetServerTimeDiff(data["time"].AsInt);
						
					/* 데이터 갱신 */
					GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
					GenericSingleton<UserInfo>.Instance.UpdateAdjutantInfo(data["adjutantdata"]);
					GenericSingleton<UserInfo>.Instance.UpdateAdjutantSkillcardInfo(data["adjutantskillcarddata"]);

					UIManager.Instance.sceneBase.Refresh();

					// This is the same ret field checked above, used here as the card number, not
					// as a success flag.
					int new_skillcardno = data["ret"].AsInt;
					int new_skillid = data["skillid"].AsInt;
					int new_skillclass = data["skillclass"].AsInt;

					GameObject obj = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantSkillcardListPopup", false);
					if ((obj != null) && obj.activeSelf)
					{
						AdjutantSkillcardListPopup adjSkillcardListPopup = obj.GetComponent<AdjutantSkillcardListPopup>();
						if (adjSkillcardListPopup != null)
						{					
							adjSkillcardListPopup.ClearSlot();
							adjSkillcardListPopup.SetSelectedSlot(0);
							adjSkillcardListPopup.SetSelectedCard(new_skillcardno);
							
							if (order == "enhance_skillcard")
							{
								// The outcome of an enhance comes from comparing classes. The
								// card's class, already updated from adjutantskillcarddata above,
								// is checked against the reply's skillclass. Equal classes show
								// the failure message and sound. A higher stored class opens the
								// acquire popup. A lower one shows nothing.
								if (GenericSingleton<UserInfo>.Instance.adjutantSkillcardsData.ContainsKey(new_skillcardno))
								{
									UserAdjutantSkillcardData a_jsd = (UserAdjutantSkillcardData)GenericSingleton<UserInfo>.Instance.adjutantSkillcardsData[new_skillcardno];									
									if (a_jsd.skillcardclass == new_skillclass)
									{
										UIManager.Instance.ShowInstantMessage("강화에 실패하였습니다.", 3.0f);
										
										SoundManager.Instance.PlayUISound("강화 실패 효과음");
									}
									// 상위등급으로 강화 성공한 경우
									else if (a_jsd.skillcardclass > new_skillclass)
									{
										adjSkillcardListPopup.ShowAcquireSkillcardPopup(new_skillcardno, "enhance");
									}
									
								}
							}
							else if (order == "composite_skillcard")
							{
								// Composite always opens the acquire popup for the new card, with
								// no class comparison.
								adjSkillcardListPopup.ShowAcquireSkillcardPopup(new_skillcardno, "composite");
							}
						}
					}
						
					GameObject objAdj = UIManager.Instance.GetInstantPanelPopup("UI", "PopupAdjutant", false);
					if ((objAdj != null) && objAdj.activeSelf)
					{
						objAdj.GetComponent<PopupAdjutant>().Refresh(false);
					}
						
					GameObject objInfo = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantInfoPopup", false);
					if ((objInfo != null) && objInfo.activeSelf)
					{
						objInfo.GetComponent<AdjutantInfoPopup>().Refresh();
					}
				}
				else if( data["ret"].AsInt == -101 )
				{
					// The codes -101, -102 and -103 have their own messages shown for 3 seconds,
					// and any other failure goes to ShowError. No failure callback runs in this
					// group.
					UIManager.Instance.ShowInstantMessage("최고 등급의 카드입니다.\n더이상 강화할 수 없습니다.", 3.0f);
				}
				else if( data["ret"].AsInt == -102 )
				{
					UIManager.Instance.ShowInstantMessage("이 카드는 상위 등급이 존재하지 않습니다.\n강화에 실패하였습니다.", 3.0f);
				}
				else if( data["ret"].AsInt == -103 )
				{
					UIManager.Instance.ShowInstantMessage("가스가 부족합니다.", 3.0f);
				}
				else
				{
					UIManager.Instance.sceneBase.ShowError(data["ret"].AsInt);
				}
				
				break;

			/* 튜토리얼 진행 결과 */
			case "proceed_tutorial":
				if( data["ret"].AsInt > 0 )
				{
					/* 현재 시간 설정 */
					SetServerTimeDiff(data["time"].AsInt);
					
					/* 유저 데이터 갱신 */
					GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
					
					/* UI 리프레시 */
					UIManager.Instance.sceneBase.Refresh();
				}
				else
				{
				}
				break;
			
			/* StarCredit 구하기 */
			case "get_starcredit":
				if( data["ret"].AsInt > 0 )
				{
					// Overwrites both star credit balances from the reply and refreshes only the
					// star credit display. Failure is ignored.
					GenericSingleton<UserInfo>.Instance.starcredit = data["starcredit"].AsInt;
					GenericSingleton<UserInfo>.Instance.starcredit_gift = data["starcredit_gift"].AsInt;
					UIManager.Instance.sceneBase.RefreshStarCredit();
				}
				else
				{
				}
				break;
				
			/* Cash Purchase 선결제 체크 (payload 생성) */
			case "buy_cash_prepare":
				if( data["ret"].AsInt > 0 )
				{
					this.Log("buy_cash_prepare...ok.");
					// The server gives back the item id and a payload for this purchase. Both are
					// handed to AndroidManager.BuyItem, which starts the store purchase. Its
					// result comes back later as a buy_cash_result request.
					AndroidManager.Instance.BuyItem(data["item"].Value, data["payload"].Value);
				}
				else
				{
					UIManager.Instance.sceneBase.ShowError( data["ret"].AsInt );
				}
				break;
				
			/* Cash Purchase 결과 체크 */
			case "buy_cash_result":
				if( data["ret"].AsInt > 0 )
				{
					this.Log("buy_cash_result...ok.");
	
					// Credits and popups change only when the reply marks the purchase as both
					// consumed and verified. A positive ret without both flags only logs.
					if( data["consume"].AsInt == 1 &&
						data["purchase_verified"].AsInt == 1 )
					{
						GenericSingleton<UserInfo>.Instance.starcredit = data["starcredit"].AsInt;
						
						GameObject obj = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup");
						if (obj != null)
						{
							obj.gameObject.SetActive(true);
							// sku 999 gets a fixed text instead of the amount. Every other sku
							// shows the amount with thousands separators, so 12000 is shown as
							// 12,000.
							if (data["sku"].AsInt == 999) {
								obj.GetComponent<ConfirmPopup>().Init(null, null, string.Format("200 x 30일권을 구매하였습니다.\n스타크레딧은 메세지에서 수령할 수 있습니다.", data["amount"].AsInt));
							}
							else {
								obj.GetComponent<ConfirmPopup>().Init(null, null, string.Format("[ff0079]{0:#,##0}스타크레딧[-]을 구매하였습니다.", data["amount"].AsInt));
							}
						}
						
						GameObject objShop = UIManager.Instance.GetInstantPanelPopup("UI", "PopupShop", false);
						if (objShop != null)
						{
							objShop.GetComponent<PopupShop>().Refresh(false);
						}

						// 이벤트 보상 지급 메세지
						if (GenericSingleton<UserInfo>.Instance.event_002 == 1) {
							// An extra event message appears only when the user's event_002 flag
							// is 1 and the sku is one of the three listed values.
							if (data["sku"].AsInt == 1003
							    || data["sku"].AsInt == 1004
							    || data["sku"].AsInt == 1005
							    ) {
								UIManager.Instance.ShowInstantMessage(string.Format("이벤트 상품이 지급되었습니다.", data["event_002_msg"].Value), 2.0f);
							}
						}

						UIManager.Instance.sceneBase.Refresh();
					}
				}
				break;

			/* Cash Purchase 결과 수동 재체크 */
			case "buy_cash_check":
				if( data["ret"].AsInt > 0 )
				{
					this.Log("buy_cash_check...ok.");

					// The manual recheck needs only purchase_verified, not the consume flag, and
					// shows the same purchase popup as buy_cash_result. It has no event message.
					if( data["purchase_verified"].AsInt == 1 )
					{
						GenericSingleton<UserInfo>.Instance.starcredit = data["starcredit"].AsInt;
						
						GameObject obj = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup");
						if (obj != null)
						{
							obj.gameObject.SetActive(true);
							if (data["sku"].AsInt == 999) {
								obj.GetComponent<ConfirmPopup>().Init(null, null, string.Format("200 x 30일권을 구매하였습니다.\n스타크레딧은 메세지에서 수령할 수 있습니다.", data["amount"].AsInt));
							}
							else {
								obj.GetComponent<ConfirmPopup>().Init(null, null, string.Format("[ff0079]{0:#,##0}스타크레딧[-]을 구매하였습니다.", data["amount"].AsInt));
							}
						}
						
						GameObject objShop = UIManager.Instance.GetInstantPanelPopup("UI", "PopupShop", false);
						if (objShop != null)
						{
							objShop.GetComponent<PopupShop>().Refresh(false);
						}
						
						UIManager.Instance.sceneBase.Refresh();
					}
				}
				break;

			default :
				// Any order not handled above goes to NetworkMessageReceiver.
				base.ProcessNetworkMessage(order, data);
				break;
		}
	}
	
	/* 게임서버 서버시간 차이 설정 */
	public void SetServerTimeDiff(int _servernow)
	{
		// Stores server time minus client time in whole seconds. For example, when the server
		// clock reads 10 seconds ahead of the device, the offset is 10.
		DateTime serverNow = GameUtils.ToDateTime(_servernow);
		this._serverTimeDiff = (int)(serverNow - DateTime.Now).TotalSeconds;
	}
	
	/* 서버시간 -> 현재 클라이언트시간 */
	public int ServerTimeToClientTime(int _servertime)
	{
		// Subtracts the offset to express a server timestamp on the client clock. With an offset
		// of 10, the server time 1100 becomes 1090. The result is only as fresh as the last reply
		// that reset the offset.
		return (_servertime - this._serverTimeDiff);
	}

	/* 현재 클라이언트시간 -> 서버시간 */
	public int ClientTimeToServerTime(int _clienttime)
	{
		// The reverse of ServerTimeToClientTime: with an offset of 10, the client time 1090
		// becomes 1100.
		return (_clienttime + this._serverTimeDiff);
	}
	
	/* 건설 완료 메세지 */
	public string GetBuildingUpgradeMessage( int buildingid, int nextlevel )
	{
		// Returns null for an unknown building id, or for a nextlevel outside 1 to the number of
		// levels.
		if (this._buildingInfos.ContainsKey(buildingid)) {
			BuildingInfo buildingInfo = _buildingInfos[buildingid];
			
			// buildingLevels is indexed from 0 while levels start at 1, so level n sits at index n
			// - 1.
			if (nextlevel > 0 && nextlevel <= buildingInfo.buildingLevels.Count) {
				string message;
				
				// From level 2 up, an effect line is added only when that effect value grows
				// compared with the previous level. For example, nextlevel 3 compares index 1 with
				// index 2.
				if (nextlevel >= 2) {
					BuildingLevel oldBuildingLevel = buildingInfo.buildingLevels[nextlevel - 2];
					BuildingLevel newBuildingLevel = buildingInfo.buildingLevels[nextlevel - 1];
					
					message = string.Format ("[00ff79]{0} 레벨{1}[-] 건설 완료", buildingInfo.buildingName, nextlevel);
					
					if (newBuildingLevel.effectvalue1 > oldBuildingLevel.effectvalue1)
						message = message + Environment.NewLine + buildingInfo.effect1_msg;
					if (newBuildingLevel.effectvalue2 > oldBuildingLevel.effectvalue2)
						message = message + Environment.NewLine + buildingInfo.effect2_msg;
					if (newBuildingLevel.effectvalue3 > oldBuildingLevel.effectvalue3)
						message = message + Environment.NewLine + buildingInfo.effect3_msg;
					
					return message;
				}
				else {
					// For level 1 there is no previous level, so any effect value above zero adds
					// its line.
					BuildingLevel newBuildingLevel = buildingInfo.buildingLevels[nextlevel - 1];
					
					message = string.Format ("[00ff79]{0} 레벨{1}[-] 건설 완료", buildingInfo.buildingName, nextlevel);
					
					if (newBuildingLevel.effectvalue1 > 0)
						message = message + Environment.NewLine + buildingInfo.effect1_msg;
					if (newBuildingLevel.effectvalue2 > 0)
						message = message + Environment.NewLine + buildingInfo.effect2_msg;
					if (newBuildingLevel.effectvalue3 > 0)
						message = message + Environment.NewLine + buildingInfo.effect3_msg;
					
					return message;
				}
			}
		}
		
		// Reached only when the id or level check failed.
		return null;
	}

	public float GetLogscaleSpecValue(float spec, float maxlevelspec, float allunitmaxspec)
	{
		// Scales spec to a 0..1 range on a log curve. The value is first taken as a fraction of
		// this unit's max-level spec, then scaled by log(1 + unit max) / log(1 + max over all
		// units). For example, spec 50, unit max 100 and global max 1000 give 0.5 * ln 101 / ln
		// 1001, about 0.33. Either max at 0 or below returns 0.
		if (maxlevelspec > 0 && allunitmaxspec > 0)
			return ((spec / maxlevelspec) * Mathf.Log(1 + maxlevelspec) / Mathf.Log(1 + allunitmaxspec));
		else
			return 0;
	}
	
	/* 랭킹에 관련된 리그 정보 */
	public void GetRankingLeagueInfo(int ranking, int rank, out int league, out int league_tier, out int league_emblem)
	{
		// Every out value is set at the start, so each path returns all three.
		league = 1;
		league_tier = 1;
		league_emblem = 1;
		
		// A ranking score below 500 is league 1 with tier 0.
		if ( ranking < 500 ) {
			league = 1;
			league_tier = 0;
		}
		else if ( ranking < 1000 ) {
			league = 1;
			// From 500 to 999 the tier rises by one per 100 points inside league 1. For example,
			// 750 gives (250 / 100) + 1 = tier 3.
			league_tier = (ranking-500)/100 + 1;
		}
		else if ( ranking < 5000 ) {
			// From 1000 to 4999 the score is split into 200-point steps, five tiers per league,
			// with leagues starting at 2. For example, 2600 gives step 8, league 8 / 5 + 2 = 3 and
			// tier 8 % 5 + 1 = 4. 4999 gives step 19, league 5, tier 5.
			int tmp = (ranking-1000)/200;
			league = tmp/5 + 2;
			league_tier = tmp%5 + 1;
		}
		else {
			// Any score of 5000 or more is league 6, tier 1.
			league = 6;
			league_tier = 1;
		}
		
		// A positive rank earns a special emblem: 12 for rank 1, then 11 and 10, then 9 down to
		// rank 10, 8 down to 50 and 7 down to 100. Ranks beyond 100, and rank 0 or below, use the
		// league number as the emblem.
		if (rank > 0) {
			if (rank == 1) league_emblem = 12;
			else if (rank == 2) league_emblem = 11;
			else if (rank == 3) league_emblem = 10;
			else if (rank <= 10) league_emblem = 9;
			else if (rank <= 50) league_emblem = 8;
			else if (rank <= 100) league_emblem = 7;
			else league_emblem = league;
		}
		else {
			league_emblem = league;
		}
	}

	/* 배치가능한 에너지 방어유닛 수 */
	public int GetAvailableDefenseUnitCount()
	{
		// Adds up how many more defense units could be placed, over every defense item marked as
		// shown. Fleet items count free fleet slots. Unit items count the room left under the
		// build limit or under population, but only when neither the research lock nor the build
		// limit blocks them.
		int count = 0;
		
		foreach (KeyValuePair<int, DefenseItemInfo> pair2 in GameManager.Instance.defenseItemInfos)
		{
			DefenseItemInfo definfo = pair2.Value;

			// Items with show set to false are skipped entirely.
			if (definfo.show == false) continue;

			int unitid = definfo.unitid;
			
			// 배치함대
			if (definfo.item_type == "fleet") {
				// For each fleet-type item, placed defenses with unitid 0 or 101 to 199 count as
				// used fleet slots. The free slots up to defense_fleet_count_max are then added
				// once per such item.
				int cur_fleet_count = 0;
				
				foreach (KeyValuePair<int, UserDefenseData> pair in GenericSingleton<UserInfo>.Instance.defensesData) {
					if (pair.Value.unitid == 0 || (pair.Value.unitid > 100 && pair.Value.unitid < 200)) {
						cur_fleet_count ++;
					}
				}
				
				if (cur_fleet_count < GenericSingleton<UserInfo>.Instance.defense_fleet_count_max) {
					count += (GenericSingleton<UserInfo>.Instance.defense_fleet_count_max - cur_fleet_count);
				}
			}
			else {
				// Reads the unit's table entry and the first level of specialization 0. The
				// indexer throws if the unit id is missing from unitInfos or that specialization
				// is missing.
				UnitInfo unitInfo = GameManager.Instance.unitInfos[unitid];
				UnitLevelInfo unitLevelInfo = unitInfo.unitSpecializationInfos[0].unitLevelInfos[0];
				
				bool research_lock = false;
				bool limit_lock = false;
				
				// 건조제한 - 건조제한 연구정보
				int allunitmaxcount = 0;
				
				// The build limit comes from the player's unit data. When the player has no data
				// for this unit, it stays 0.
				if (GenericSingleton<UserInfo>.Instance.unitsData.ContainsKey (unitid)) {
					UserUnitData userUnitData = GenericSingleton<UserInfo>.Instance.unitsData [unitid];
					allunitmaxcount = userUnitData.all_unit_maxcount;
				}
				
				// 전문화제한 - 전문화에 대한 잠금 확인
				int specializationunitlevel = 0;
				
				if (GenericSingleton<UserInfo>.Instance.unitsData.ContainsKey (unitid)) {
					// The specialization key is unitid * 100 + specialization id, so
					// specialization 0 of unit 105 is 10500.
					int specializationid = unitid * 100 + 0;
					UserUnitSpecializationData userUnitSpecializationData = GenericSingleton<UserInfo>.Instance.unitSpecializationsData [specializationid];
					specializationunitlevel = userUnitSpecializationData.specialization_unitlevel;
				}

				// A unit whose first level needs research stays locked while the player's
				// specialization 0 level is 0.
				if (unitLevelInfo.required_research > 0 && specializationunitlevel == 0) {
					research_lock = true;
				}
				
				// Adds up unitcount over every placed defense of this unit id.
				int unitcount = 0;
				// 건조제한 - 현재 보유수 확인
				foreach (KeyValuePair<int, UserDefenseData> pair in GenericSingleton<UserInfo>.Instance.defensesData) {
					if (pair.Value.unitid == unitid) {
						unitcount += (int)pair.Value.unitcount;
					}
				}
				
				// 건조제한 - 건조제한 연구에 대한 잠금 확인
				if (unitInfo.limit_maxcount && allunitmaxcount <= unitcount) {
					limit_lock = true;
				}
				
				// A unit with a positive build limit adds the number left under that limit; for
				// example, a limit of 5 with 3 placed adds 2. Otherwise the unit is counted by
				// population.
				if (research_lock == false && limit_lock == false) {
					// 건조제한
					if (allunitmaxcount > 0) {	// -1:무제한, 0:잠금
						count += (allunitmaxcount - unitcount);
					}
					else {
						// 인구수
						int pop_max = (int)GenericSingleton<UserInfo>.Instance.defense_population_max;
						int pop_use = (int)GenericSingleton<UserInfo>.Instance.defense_population_use;
						
						// Population room decides the count when the build limit is not positive.
						// For example, max 40, used 25 and unit population 4 add (40 - 25) / 4 =
						// 3, using integer division. The unit must fit at least once, and a
						// population of 0 adds nothing.
						if (unitInfo.population > 0 && (pop_use+unitInfo.population) <= pop_max) {
							count += ((pop_max - pop_use) / unitInfo.population);
						}
					}
				}
			}
		}

		return count;
	}

	/* 신규 에너지함대 생산 안내 여부 */
	public bool IsNewShipAvailable()
	{
		// True as soon as one ship-range unit (id 101 to 199) with a positive free_unit_level has
		// a specialization the player has not yet marked as known.
		foreach (KeyValuePair<int, UserUnitData> pair in GenericSingleton<UserInfo>.Instance.unitsData)
		{
			int unitid = pair.Value.unitid;
			if (unitid > 100 && unitid < 200) {
				if (pair.Value.free_unit_level > 0) {
					if (IsNewShipSpecializationAvailable(unitid) == true) {
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	/* 신규 유닛전문화 생산 안내 여부 */
	public bool IsNewShipSpecializationAvailable (int unitid)
	{
		// Looks at every specialization of the unit in the table. The unit id must exist in
		// unitInfos, or the indexer throws.
		foreach (KeyValuePair<int, UnitSpecializationInfo> unitSpecializationInfo in GameManager.Instance.unitInfos[unitid].unitSpecializationInfos) {
			int specializationid = (unitid * 100) + unitSpecializationInfo.Value.specialization_id;
			// A specialization counts as new when the player has it at a level above 0 and its
			// known flag is not yet saved in PlayerPrefs.
			if ( GenericSingleton<UserInfo>.Instance.unitSpecializationsData.ContainsKey(specializationid) &&
			     GenericSingleton<UserInfo>.Instance.unitSpecializationsData[specializationid].specialization_unitlevel > 0 &&
			     this.IsKnownShip(unitid, unitSpecializationInfo.Value.specialization_id) == false )
			{
				return true;
			}
		}
		
		return false;
	}
	
	/* 신규 전투함 생산 확인 여부 */
	public bool IsKnownShip(int unitid, int specializationid)
	{
		// Each specialization has its own PlayerPrefs key, made from the prefix plus unitid * 100
		// + specialization id. For example, unit 105 with specialization 2 uses
		// ...SpecializationId10502.
		string key = "IsKnownShipSpecializationId" + (unitid * 100 + specializationid);
		int value = 0;
		
		if (PlayerPrefs.HasKey (key)) {
			value = PlayerPrefs.GetInt (key);
		}
		
		// A missing key reads as 0, so a specialization is unknown until SetKnownShip saves a
		// positive value.
		if(value > 0) {
			return true;
		}
		else {
			return false;
		}
	}
	
	/* 신규 전투함 생산 확인 저장 */
	public void SetKnownShip(int unitid)
	{
		// Marks as known every specialization of the unit that the player currently has at a level
		// above 0. Later calls to IsNewShipSpecializationAvailable then return false for them.
		foreach (KeyValuePair<int, UnitSpecializationInfo> unitSpecializationInfo in GameManager.Instance.unitInfos[unitid].unitSpecializationInfos) {
			int specializationid = (unitid * 100) + unitSpecializationInfo.Value.specialization_id;
			if ( GenericSingleton<UserInfo>.Instance.unitSpecializationsData.ContainsKey(specializationid) &&
			     GenericSingleton<UserInfo>.Instance.unitSpecializationsData[specializationid].specialization_unitlevel > 0 )  {
				// Saves right after each write, so the flag survives even if the app quits before
				// PlayerPrefs would save on its own.
				PlayerPrefs.SetInt("IsKnownShipSpecializationId" + (unitid * 100 + unitSpecializationInfo.Value.specialization_id), 1);
				PlayerPrefs.Save();
			}
		}
	}
	
	/* 제국 관리 팝업 */
	public void StartOpenPopupEmpireManage(long empireno, float delayTime)
	{
		// Runs the opening through a coroutine so it can wait for delayTime first.
		this.StartCoroutine(this.OpenPopupEmpireManage(empireno, delayTime));
	}
	
	/* 제국 관리 팝업 */
	public IEnumerator OpenPopupEmpireManage(long empireno, float delayTime)
	{
		// 대기
		yield return new WaitForSeconds(delayTime);
		
		// Waits delayTime seconds of scaled time, then opens and initializes the popup. The result
		// of GetInstantPanelPopup is used without a null check.
		GameObject obj = UIManager.Instance.GetInstantPanelPopup("UI", "PopupEmpireManage");
		obj.SetActive (true);
		obj.GetComponent<PopupEmpireManage> ().Init (empireno);
	}

	/* 우주탐사 팝업 */
	public void StartOpenPopupExplore(int exploreid, float delayTime = 0f)
	{
		// Same delayed opening as the empire popup, but the delay defaults to zero.
		this.StartCoroutine(this.OpenPopupExplore(exploreid, delayTime));
	}
	
	/* 우주탐사 팝업 */
	public IEnumerator OpenPopupExplore(int exploreid, float delayTime)
	{
		// 대기
		yield return new WaitForSeconds(delayTime);
		
		// Opens the explore popup for exploreid after the wait, with no null check on the popup.
		GameObject obj = UIManager.Instance.GetInstantPanelPopup("UI", "PopupExplore");
		obj.SetActive (true);
		obj.GetComponent<PopupExplore> ().Init (exploreid);
	}


	/* 우주탐사대 유닛 데이터 */
	public void LoadExploreMapData( SimpleJSON.JSONNode mapdata )
	{
		// A null mapdata leaves the existing units and last number untouched. Otherwise both are
		// reset and rebuilt from the array.
		if (mapdata != null)
		{
			// Reset before parsing so that the highest unitno is taken only from this load.
			this.mapEditorLastUnitNo = 0;
			this.exploreMapUnitsData.Clear();

			// mapdata is expected to be a JSON array with one object per unit.
			SimpleJSON.JSONArray unitnodes = mapdata.AsArray;
			for (int i = 0; i < unitnodes.Count; i++)
			{
				SimpleJSON.JSONNode unitnode = unitnodes[i];

				ExploreMapUnitData unit = new ExploreMapUnitData ();

				unit.owner_type = unitnode ["owner_type"].AsInt;
				unit.unitno = unitnode ["unitno"].AsInt;
				unit.unitid = unitnode ["unitid"].AsInt;
				unit.unitlevel = unitnode ["unitlevel"].AsInt;
				unit.unitcount = unitnode ["unitcount"].AsInt;
				unit.specialization_id = unitnode ["specialization_id"].AsInt;
				unit.posx = unitnode ["posx"].AsInt;
				unit.posy = unitnode ["posy"].AsInt;
				unit.patrol_posx = unitnode ["patrol_posx"].AsInt;
				unit.patrol_posy = unitnode ["patrol_posy"].AsInt;
				unit.crystal = unitnode ["crystal"].AsInt;
				unit.gas = unitnode ["gas"].AsInt;
				unit.antimatter = unitnode ["antimatter"].AsInt;

				// Keeps the largest unitno seen, for the map editor to number new units from.
				if( this.mapEditorLastUnitNo < unit.unitno )
				{
					this.mapEditorLastUnitNo = unit.unitno;
				}

				// Keys stay unique only while unitno is below 1000 for each owner type. A repeated
				// key makes Dictionary.Add throw.
				this.exploreMapUnitsData.Add(unit.owner_type * 1000 + unit.unitno, unit);
			}
		}
	}

	/* 게임 상수 데이터 로드 */
	public void LoadGameXml(string xmlfile, TextAsset textAsset)
	{
		#region Buildings
		/* 건물 데이터 */
		if( xmlfile == "buildings" )
		{
			// LoadGameXml parses one table per call, chosen by the xmlfile name, and adds its rows
			// to the matching dictionary. Names with no branch are ignored. Rows are added with
			// Dictionary.Add, so loading the same table twice, or a file with a repeated id,
			// throws. Every attribute read must exist and numeric ones must parse, or the load
			// throws partway.
			XmlDocument buildingXml = new XmlDocument ();
			buildingXml.LoadXml (textAsset.text);
			XmlNode buildingsNode = buildingXml.SelectSingleNode ("buildings");
			for (int i = 0; i < buildingsNode.ChildNodes.Count; i++) {
				XmlNode buildingNode = buildingsNode.ChildNodes.Item (i);
				
				XmlAttribute buildingIdAttribute = buildingNode.Attributes ["id"];
				XmlAttribute buildingNameAttribute = buildingNode.Attributes ["name"];
				XmlAttribute effect1Attribute = buildingNode.Attributes ["effect1"];
				XmlAttribute effect2Attribute = buildingNode.Attributes ["effect2"];
				XmlAttribute effect3Attribute = buildingNode.Attributes ["effect3"];
				XmlAttribute effect1MsgAttribute = buildingNode.Attributes ["effect1_msg"];
				XmlAttribute effect2MsgAttribute = buildingNode.Attributes ["effect2_msg"];
				XmlAttribute effect3MsgAttribute = buildingNode.Attributes ["effect3_msg"];
				XmlAttribute buildingDescAttribute = buildingNode.Attributes ["desc"];
				
				BuildingInfo buildingInfo = new BuildingInfo ();
				buildingInfo.buildingId = int.Parse (buildingIdAttribute.Value);
				buildingInfo.buildingName = buildingNameAttribute.Value;
				buildingInfo.buildingDesc = buildingDescAttribute.Value;
				buildingInfo.effect1 = effect1Attribute.Value;
				buildingInfo.effect2 = effect2Attribute.Value;
				buildingInfo.effect3 = effect3Attribute.Value;
				buildingInfo.effect1_msg = effect1MsgAttribute.Value;
				buildingInfo.effect2_msg = effect2MsgAttribute.Value;
				buildingInfo.effect3_msg = effect3MsgAttribute.Value;
				buildingInfo.buildingLevels = new List<BuildingLevel> ();
				
				// Every child of a building node is taken as a level, in file order, with no check
				// on element name. GetBuildingUpgradeMessage relies on that order, reading level n
				// at index n - 1.
				for (int j = 0; j < buildingNode.ChildNodes.Count; j++) {
					XmlNode levelNode = buildingNode.ChildNodes.Item (j);
					
					XmlAttribute noAttribute = levelNode.Attributes ["no"];
					XmlAttribute energyAttribute = levelNode.Attributes ["energy"];
					XmlAttribute crystalAttribute = levelNode.Attributes ["crystal"];
					XmlAttribute gasAttribute = levelNode.Attributes ["gas"];
					XmlAttribute antimatterAttribute = levelNode.Attributes ["antimatter"];
					XmlAttribute buildTimeAttribute = levelNode.Attributes ["buildtime"];
					XmlAttribute effectValue1Attribute = levelNode.Attributes ["effectvalue1"];
					XmlAttribute effectValue2Attribute = levelNode.Attributes ["effectvalue2"];
					XmlAttribute effectValue3Attribute = levelNode.Attributes ["effectvalue3"];
					XmlAttribute requiredBuildingNo1Attribute = levelNode.Attributes ["requiredbuildingno1"];
					XmlAttribute requiredBuildingLevel1Attribute = levelNode.Attributes ["requiredbuildinglevel1"];
					XmlAttribute requiredBuildingNo2Attribute = levelNode.Attributes ["requiredbuildingno2"];
					XmlAttribute requiredBuildingLevel2Attribute = levelNode.Attributes ["requiredbuildinglevel2"];
					XmlAttribute requiredBuildingNo3Attribute = levelNode.Attributes ["requiredbuildingno3"];
					XmlAttribute requiredBuildingLevel3Attribute = levelNode.Attributes ["requiredbuildinglevel3"];
					
					BuildingLevel buildingLevel = new BuildingLevel ();
					buildingLevel.levelno = int.Parse (noAttribute.Value);
					buildingLevel.energy = int.Parse (energyAttribute.Value);
					buildingLevel.crystal = int.Parse (crystalAttribute.Value);
					buildingLevel.gas = int.Parse (gasAttribute.Value);
					buildingLevel.antimatter = int.Parse (antimatterAttribute.Value);
					buildingLevel.buildtime = int.Parse (buildTimeAttribute.Value);
					buildingLevel.effectvalue1 = int.Parse (effectValue1Attribute.Value);
					buildingLevel.effectvalue2 = int.Parse (effectValue2Attribute.Value);
					buildingLevel.effectvalue3 = int.Parse (effectValue3Attribute.Value);
					buildingLevel.requiredbuildingno1 = int.Parse (requiredBuildingNo1Attribute.Value);
					buildingLevel.requiredbuildinglevel1 = int.Parse (requiredBuildingLevel1Attribute.Value);
					buildingLevel.requiredbuildingno2 = int.Parse (requiredBuildingNo2Attribute.Value);
					buildingLevel.requiredbuildinglevel2 = int.Parse (requiredBuildingLevel2Attribute.Value);
					buildingLevel.requiredbuildingno3 = int.Parse (requiredBuildingNo3Attribute.Value);
					buildingLevel.requiredbuildinglevel3 = int.Parse (requiredBuildingLevel3Attribute.Value);
					
					buildingInfo.buildingLevels.Add (buildingLevel);
				}
				
				// One entry per building id, holding its full level list.
				this._buildingInfos.Add (buildingInfo.buildingId, buildingInfo);
			}
		}
		#endregion
		#region Researchs
		/* 연구 데이터 */
		else if( xmlfile == "research" )
		{
			XmlDocument researchXml = new XmlDocument();
			researchXml.LoadXml(textAsset.text);
			XmlNode researchsNode = researchXml.SelectSingleNode("researchs");
			for (int i = 0; i < researchsNode.ChildNodes.Count; i++)
			{
				XmlNode researchNode = researchsNode.ChildNodes.Item(i);
				
				XmlAttribute idAttribute = researchNode.Attributes["id"];
				XmlAttribute levelAttribute = researchNode.Attributes["level"];
				XmlAttribute nameAttribute = researchNode.Attributes["name"];
				XmlAttribute descAttribute = researchNode.Attributes["desc"];
				XmlAttribute lablevelAttribute = researchNode.Attributes["lablevel"];
				XmlAttribute timeAttribute = researchNode.Attributes["time"];
				XmlAttribute energyAttribute = researchNode.Attributes["energy"];
				XmlAttribute crystalAttribute = researchNode.Attributes["crystal"];
				XmlAttribute gasAttribute = researchNode.Attributes["gas"];
				XmlAttribute antimatterAttribute = researchNode.Attributes["antimatter"];
				XmlAttribute code1Attribute = researchNode.Attributes["required_code1"];
				XmlAttribute code2Attribute = researchNode.Attributes["required_code2"];
				XmlAttribute code3Attribute = researchNode.Attributes["required_code3"];
				XmlAttribute code4Attribute = researchNode.Attributes["required_code4"];
				XmlAttribute code5Attribute = researchNode.Attributes["required_code5"];
				XmlAttribute code6Attribute = researchNode.Attributes["required_code6"];
				
				ResearchInfo researchInfo = new ResearchInfo();
				// Each row is one level of one research, keyed by id * 100 + level. For example,
				// id 12 at level 3 is stored under 1203. Levels above 99 would collide with the
				// next id.
				researchInfo.code = int.Parse (idAttribute.Value) * 100 + int.Parse(levelAttribute.Value);
				researchInfo.id = int.Parse(idAttribute.Value);
				researchInfo.level = int.Parse(levelAttribute.Value);
				// maxlevel starts as this row's own level and is raised by the two loops below.
				researchInfo.maxlevel = int.Parse(levelAttribute.Value);
				researchInfo.name = nameAttribute.Value;
				researchInfo.desc = descAttribute.Value.Replace("\\n", Environment.NewLine);
				researchInfo.lablevel = int.Parse(lablevelAttribute.Value);
				researchInfo.time = int.Parse(timeAttribute.Value);
				researchInfo.energy = int.Parse(energyAttribute.Value);
				researchInfo.crystal = int.Parse(crystalAttribute.Value);
				researchInfo.gas = int.Parse(gasAttribute.Value);
				researchInfo.antimatter = int.Parse(antimatterAttribute.Value);
				researchInfo.required_code1 = int.Parse(code1Attribute.Value);
				researchInfo.required_code2 = int.Parse(code2Attribute.Value);
				researchInfo.required_code3 = int.Parse(code3Attribute.Value);
				researchInfo.required_code4 = int.Parse(code4Attribute.Value);
				researchInfo.required_code5 = int.Parse(code5Attribute.Value);
				researchInfo.required_code6 = int.Parse(code6Attribute.Value);
				
				_researchInfos.Add (researchInfo.code, researchInfo);
				
				// 최대등급
				int maxlevel = researchInfo.maxlevel;
				int id = researchInfo.id;
				
				// After each row is added, the largest maxlevel among all rows with the same id is
				// found. This is done per row, so the result is correct whatever order the levels
				// appear in.
				foreach(KeyValuePair<int, ResearchInfo> pair in _researchInfos)
				{
					if(pair.Value.id == id && pair.Value.maxlevel > maxlevel)
					{
						maxlevel = pair.Value.maxlevel;
					}
				}
				
				// That largest value is then written to every row of the id. For example, once
				// levels 1 to 3 of id 12 are in, all three rows hold maxlevel 3.
				foreach(KeyValuePair<int, ResearchInfo> pair in _researchInfos)
				{
					if(pair.Value.id == id)
					{
						// 덮어씌우기
						_researchInfos[pair.Key].maxlevel = maxlevel;
					}
				}
			}
		}
		#endregion
		#region Units
		/* 유닛 데이터 */
		else if( xmlfile == "unit" )
		{
			// xml parse
			XmlDocument unitXml = new XmlDocument();
			unitXml.LoadXml(textAsset.text);
			XmlNode unitsNode = unitXml.SelectSingleNode("units");
			for (int i = 0; i < unitsNode.ChildNodes.Count; i++)
			{
				// unit info
				XmlNode unitNode = unitsNode.ChildNodes.Item(i);

				XmlAttribute idAttribute = unitNode.Attributes["id"];
				XmlAttribute nameAttribute = unitNode.Attributes["name"];
				XmlAttribute populationAttribute = unitNode.Attributes["population"];
				XmlAttribute rangeAttribute = unitNode.Attributes["attack_range"];
				XmlAttribute sight_rangeAttribute = unitNode.Attributes["sight_range"];
				XmlAttribute detect_typeAttribute = unitNode.Attributes["detect_type"];
				XmlAttribute attack_typeAttribute = unitNode.Attributes["attack_type"];
				XmlAttribute mother_unitAttribute = unitNode.Attributes["mother_unitid"];
				XmlAttribute limitAttribute = unitNode.Attributes["limit_maxcount"];
				XmlAttribute classAttribute = unitNode.Attributes["class"];
				XmlAttribute descAttribute = unitNode.Attributes["desc"];

				UnitInfo unitInfo = new UnitInfo();
				unitInfo.unitid = int.Parse(idAttribute.Value);
				unitInfo.unitname = nameAttribute.Value;
				unitInfo.population = int.Parse(populationAttribute.Value);
				unitInfo.attack_range = int.Parse(rangeAttribute.Value);
				unitInfo.sight_range = int.Parse(sight_rangeAttribute.Value);
				unitInfo.detect_type = int.Parse(detect_typeAttribute.Value);
				unitInfo.attack_type = int.Parse(attack_typeAttribute.Value);
				unitInfo.mother_unitid = int.Parse(mother_unitAttribute.Value);
				// Any positive limit_maxcount value means the unit has a build limit.
				// GetAvailableDefenseUnitCount checks this flag.
				unitInfo.limit_maxcount = (int.Parse(limitAttribute.Value) > 0) ? true : false;
				unitInfo.unitclass = classAttribute.Value;
				unitInfo.desc = descAttribute.Value.Replace("\\n", Environment.NewLine);
				unitInfo.unitSpecializationInfos = new Dictionary<int, UnitSpecializationInfo>();

				// unitSpecMaxInfo holds the largest value seen for each spec across every unit
				// loaded so far. The spec bars use these maxima, as GetLogscaleSpecValue takes
				// them as its upper bound.
				if (unitSpecMaxInfo.max_attack_range < unitInfo.attack_range) {
					unitSpecMaxInfo.max_attack_range = unitInfo.attack_range;
				}

				for (int j = 0; j < unitNode.ChildNodes.Count; j++)
				{
					// specialization info
					XmlNode specializationNode = unitNode.ChildNodes.Item(j);
					// Only specialization elements are read here; any other child of a unit node
					// is skipped.
					if (specializationNode.Name != "specialization")
						continue;

					XmlAttribute specializationIdAttribute = specializationNode.Attributes["specialization_id"];
					XmlAttribute specializationUnitnameAttribute = specializationNode.Attributes["specialization_unitname"];
					XmlAttribute spec1Attribute = specializationNode.Attributes["spec1"];
					XmlAttribute spec2Attribute = specializationNode.Attributes["spec2"];
					XmlAttribute spec3Attribute = specializationNode.Attributes["spec3"];
					XmlAttribute spec4Attribute = specializationNode.Attributes["spec4"];
					XmlAttribute spec5Attribute = specializationNode.Attributes["spec5"];

					XmlAttribute descSpecAttribute = specializationNode.Attributes["desc"];

					UnitSpecializationInfo unitSpecializationInfo = new UnitSpecializationInfo();
					unitSpecializationInfo.specialization_id = int.Parse(specializationIdAttribute.Value);
					unitSpecializationInfo.specialization_unitname = specializationUnitnameAttribute.Value;
					unitSpecializationInfo.spec1 = spec1Attribute.Value;
					unitSpecializationInfo.spec2 = spec2Attribute.Value;
					unitSpecializationInfo.spec3 = spec3Attribute.Value;
					unitSpecializationInfo.spec4 = spec4Attribute.Value;
					unitSpecializationInfo.spec5 = spec5Attribute.Value;
					unitSpecializationInfo.desc = descSpecAttribute.Value.Replace("\\n", Environment.NewLine);
					unitSpecializationInfo.unitSkills = new List<int>();
					unitSpecializationInfo.unitLevelInfos = new List<UnitLevelInfo>();
					
					for (int k = 0; k < specializationNode.ChildNodes.Count; k++)
					{
						XmlNode ndOfSpec = specializationNode.ChildNodes.Item(k);
						
						// Level children fill the level list in file order, and skill children add
						// a skill id. Other element names are ignored.
						if (ndOfSpec.Name == "level") // 레벨별 유닛제원
						{
							XmlAttribute levelAttribute = ndOfSpec.Attributes["level"];
							XmlAttribute cost_crystalAttribute = ndOfSpec.Attributes["cost_crystal"];
							XmlAttribute cost_gasAttribute = ndOfSpec.Attributes["cost_gas"];
							XmlAttribute cost_antimatterAttribute = ndOfSpec.Attributes["cost_antimatter"];
							XmlAttribute cost_energyAttribute = ndOfSpec.Attributes["cost_energy"];
							XmlAttribute build_timeAttribute = ndOfSpec.Attributes["build_time"];
							XmlAttribute build_expAttribute = ndOfSpec.Attributes["build_exp"];
							XmlAttribute hpAttribute = ndOfSpec.Attributes["hp"];
							XmlAttribute speedAttribute = ndOfSpec.Attributes["speed"];
							XmlAttribute attackAttribute = ndOfSpec.Attributes["attack"];
							XmlAttribute stealAttribute = ndOfSpec.Attributes["steal"];
							
							XmlAttribute required_researchAttribute = ndOfSpec.Attributes["required_research"];
							XmlAttribute add_satellite_popAttribute = ndOfSpec.Attributes["add_satellite_pop"];
							XmlAttribute add_starport_popAttribute = ndOfSpec.Attributes["add_starport_pop"];
							XmlAttribute add_starport_reserveAttribute = ndOfSpec.Attributes["add_starport_reserve"];
							XmlAttribute add_starport_queueAttribute = ndOfSpec.Attributes["add_starport_queue"];
							XmlAttribute add_attack_fleet_popAttribute = ndOfSpec.Attributes["add_attack_fleet_pop"];
							XmlAttribute add_defense_fleet_popAttribute = ndOfSpec.Attributes["add_defense_fleet_pop"];
							XmlAttribute add_defense_fleet_countAttribute = ndOfSpec.Attributes["add_defense_fleet_count"];
							XmlAttribute add_crystal_inc_hourAttribute = ndOfSpec.Attributes["add_crystal_inc_hour"];
							XmlAttribute add_gas_inc_hourAttribute = ndOfSpec.Attributes["add_gas_inc_hour"];
							XmlAttribute add_antimatter_inc_hourAttribute = ndOfSpec.Attributes["add_antimatter_inc_hour"];
							XmlAttribute add_301_countAttribute = ndOfSpec.Attributes["add_301_count"];
							XmlAttribute add_302_countAttribute = ndOfSpec.Attributes["add_302_count"];
							XmlAttribute add_303_countAttribute = ndOfSpec.Attributes["add_303_count"];
							XmlAttribute add_1002_countAttribute = ndOfSpec.Attributes["add_1002_count"];
							XmlAttribute add_1003_countAttribute = ndOfSpec.Attributes["add_1003_count"];
							XmlAttribute add_research_queueAttribute = ndOfSpec.Attributes["add_research_queue"];
							XmlAttribute add_robot_queueAttribute = ndOfSpec.Attributes["add_robot_queue"];
							XmlAttribute add_support_popAttribute = ndOfSpec.Attributes["add_support_pop"];
							XmlAttribute add_mission_queueAttribute = ndOfSpec.Attributes["add_mission_queue"];
							XmlAttribute add_storage_popAttribute = ndOfSpec.Attributes["add_storage_pop"];
							
							UnitLevelInfo unitLevelInfo = new UnitLevelInfo();
							unitLevelInfo.level = int.Parse(levelAttribute.Value);
							unitLevelInfo.cost_crystal = int.Parse(cost_crystalAttribute.Value);
							unitLevelInfo.cost_gas = int.Parse(cost_gasAttribute.Value);
							unitLevelInfo.cost_antimatter = int.Parse(cost_antimatterAttribute.Value);
							unitLevelInfo.cost_energy = int.Parse(cost_energyAttribute.Value);
							unitLevelInfo.build_time = int.Parse(build_timeAttribute.Value);
							unitLevelInfo.build_exp = int.Parse(build_expAttribute.Value);
							unitLevelInfo.hp = int.Parse(hpAttribute.Value);
							unitLevelInfo.speed = int.Parse(speedAttribute.Value);
							unitLevelInfo.attack = int.Parse(attackAttribute.Value);
							unitLevelInfo.steal = int.Parse(stealAttribute.Value);
							
							unitLevelInfo.required_research = int.Parse(required_researchAttribute.Value);
							unitLevelInfo.add_satellite_pop = int.Parse(add_satellite_popAttribute.Value);
							unitLevelInfo.add_starport_pop = int.Parse(add_starport_popAttribute.Value);
							unitLevelInfo.add_starport_reserve = int.Parse(add_starport_reserveAttribute.Value);
							unitLevelInfo.add_starport_queue = int.Parse(add_starport_queueAttribute.Value);
							unitLevelInfo.add_attack_fleet_pop = int.Parse(add_attack_fleet_popAttribute.Value);
							unitLevelInfo.add_defense_fleet_pop = int.Parse(add_defense_fleet_popAttribute.Value);
							unitLevelInfo.add_defense_fleet_count = int.Parse(add_defense_fleet_countAttribute.Value);
							unitLevelInfo.add_crystal_inc_hour = int.Parse(add_crystal_inc_hourAttribute.Value);
							unitLevelInfo.add_gas_inc_hour = int.Parse(add_gas_inc_hourAttribute.Value);
							unitLevelInfo.add_antimatter_inc_hour = int.Parse(add_antimatter_inc_hourAttribute.Value);
							unitLevelInfo.add_301_count = int.Parse(add_301_countAttribute.Value);
							unitLevelInfo.add_302_count = int.Parse(add_302_countAttribute.Value);
							unitLevelInfo.add_303_count = int.Parse(add_303_countAttribute.Value);
							unitLevelInfo.add_1002_count = int.Parse(add_1002_countAttribute.Value);
							unitLevelInfo.add_1003_count = int.Parse(add_1003_countAttribute.Value);
							unitLevelInfo.add_research_queue = int.Parse(add_research_queueAttribute.Value);
							unitLevelInfo.add_robot_queue = int.Parse(add_robot_queueAttribute.Value);
							unitLevelInfo.add_support_pop = int.Parse(add_support_popAttribute.Value);
							unitLevelInfo.add_mission_queue = int.Parse(add_mission_queueAttribute.Value);
							unitLevelInfo.add_storage_pop = int.Parse(add_storage_popAttribute.Value);

							if (unitSpecMaxInfo.max_hp < unitLevelInfo.hp) {
								unitSpecMaxInfo.max_hp = unitLevelInfo.hp;
							}
							// The ship HP maximum counts only unit ids 101 to 199, the same range
							// treated as ships elsewhere in this class.
							if (unitSpecMaxInfo.max_hp_ship < unitLevelInfo.hp && unitInfo.unitid > 100 && unitInfo.unitid < 200) {
								unitSpecMaxInfo.max_hp_ship = unitLevelInfo.hp;
							}
							if (unitSpecMaxInfo.max_speed < unitLevelInfo.speed) {
								unitSpecMaxInfo.max_speed = unitLevelInfo.speed;
							}
							if (unitSpecMaxInfo.max_attack < unitLevelInfo.attack) {
								unitSpecMaxInfo.max_attack = unitLevelInfo.attack;
							}
							if (unitSpecMaxInfo.max_steal < unitLevelInfo.steal) {
								unitSpecMaxInfo.max_steal = unitLevelInfo.steal;
							}

							if (unitSpecMaxInfo.max_add_satellite_pop < unitLevelInfo.add_satellite_pop) {
								unitSpecMaxInfo.max_add_satellite_pop = unitLevelInfo.add_satellite_pop;
							}
							if (unitSpecMaxInfo.max_add_starport_pop < unitLevelInfo.add_starport_pop) {
								unitSpecMaxInfo.max_add_starport_pop = unitLevelInfo.add_starport_pop;
							}
							if (unitSpecMaxInfo.max_add_starport_reserve < unitLevelInfo.add_starport_reserve) {
								unitSpecMaxInfo.max_add_starport_reserve = unitLevelInfo.add_starport_reserve;
							}
							if (unitSpecMaxInfo.max_add_starport_queue < unitLevelInfo.add_starport_queue) {
								unitSpecMaxInfo.max_add_starport_queue = unitLevelInfo.add_starport_queue;
							}
							if (unitSpecMaxInfo.max_add_attack_fleet_pop < unitLevelInfo.add_attack_fleet_pop) {
								unitSpecMaxInfo.max_add_attack_fleet_pop = unitLevelInfo.add_attack_fleet_pop;
							}
							if (unitSpecMaxInfo.max_add_defense_fleet_pop < unitLevelInfo.add_defense_fleet_pop) {
								unitSpecMaxInfo.max_add_defense_fleet_pop = unitLevelInfo.add_defense_fleet_pop;
							}
							if (unitSpecMaxInfo.max_add_defense_fleet_count < unitLevelInfo.add_defense_fleet_count) {
								unitSpecMaxInfo.max_add_defense_fleet_count = unitLevelInfo.add_defense_fleet_count;
							}
							if (unitSpecMaxInfo.max_add_crystal_inc_hour < unitLevelInfo.add_crystal_inc_hour) {
								unitSpecMaxInfo.max_add_crystal_inc_hour = unitLevelInfo.add_crystal_inc_hour;
							}
							if (unitSpecMaxInfo.max_add_gas_inc_hour < unitLevelInfo.add_gas_inc_hour) {
								unitSpecMaxInfo.max_add_gas_inc_hour = unitLevelInfo.add_gas_inc_hour;
							}
							if (unitSpecMaxInfo.max_add_antimatter_inc_hour < unitLevelInfo.add_antimatter_inc_hour) {
								unitSpecMaxInfo.max_add_antimatter_inc_hour = unitLevelInfo.add_antimatter_inc_hour;
							}
							if (unitSpecMaxInfo.max_add_301_count < unitLevelInfo.add_301_count) {
								unitSpecMaxInfo.max_add_301_count = unitLevelInfo.add_301_count;
							}
							if (unitSpecMaxInfo.max_add_302_count < unitLevelInfo.add_302_count) {
								unitSpecMaxInfo.max_add_302_count = unitLevelInfo.add_302_count;
							}
							if (unitSpecMaxInfo.max_add_303_count < unitLevelInfo.add_303_count) {
								unitSpecMaxInfo.max_add_303_count = unitLevelInfo.add_303_count;
							}
							if (unitSpecMaxInfo.max_add_1002_count < unitLevelInfo.add_1002_count) {
								unitSpecMaxInfo.max_add_1002_count = unitLevelInfo.add_1002_count;
							}
							if (unitSpecMaxInfo.max_add_1003_count < unitLevelInfo.add_1003_count) {
								unitSpecMaxInfo.max_add_1003_count = unitLevelInfo.add_1003_count;
							}
							if (unitSpecMaxInfo.max_add_research_queue < unitLevelInfo.add_research_queue) {
								unitSpecMaxInfo.max_add_research_queue = unitLevelInfo.add_research_queue;
							}
							if (unitSpecMaxInfo.max_add_robot_queue < unitLevelInfo.add_robot_queue) {
								unitSpecMaxInfo.max_add_robot_queue = unitLevelInfo.add_robot_queue;
							}
							if (unitSpecMaxInfo.max_add_support_pop < unitLevelInfo.add_support_pop) {
								unitSpecMaxInfo.max_add_support_pop = unitLevelInfo.add_support_pop;
							}
							if (unitSpecMaxInfo.max_add_mission_queue < unitLevelInfo.add_mission_queue) {
								unitSpecMaxInfo.max_add_mission_queue = unitLevelInfo.add_mission_queue;
							}
							if (unitSpecMaxInfo.max_add_storage_pop < unitLevelInfo.add_storage_pop) {
								unitSpecMaxInfo.max_add_storage_pop = unitLevelInfo.add_storage_pop;
							}
							
							unitSpecializationInfo.unitLevelInfos.Add(unitLevelInfo);
						}
						else if (ndOfSpec.Name == "skill") // 스킬 하나
						{
							// Skill ids are added in file order, and the same id can appear more
							// than once.
							XmlAttribute skillidAttribute = ndOfSpec.Attributes["skillid"];
							unitSpecializationInfo.unitSkills.Add(int.Parse (skillidAttribute.Value));
						}
					}
					
					// Keyed by specialization id within the unit. GetAvailableDefenseUnitCount
					// expects id 0 to be present.
					unitInfo.unitSpecializationInfos.Add(unitSpecializationInfo.specialization_id, unitSpecializationInfo);
				}
				
				// Added only after all its specializations have been parsed, so a failure partway
				// leaves the unit out.
				this._unitInfos.Add(unitInfo.unitid, unitInfo);
			}
		}
		#endregion
		#region Skill
		/* 스킬정보 */
		else if( xmlfile == "skill" )
		{
			XmlDocument skillXml = new XmlDocument();
			skillXml.LoadXml(textAsset.text);
			XmlNode skillsNode = skillXml.SelectSingleNode("skills");
			for (int i = 0; i < skillsNode.ChildNodes.Count; i++)
			{
				XmlNode skillNode = skillsNode.ChildNodes.Item(i);

				XmlAttribute idAttribute = skillNode.Attributes["skillid"];
				XmlAttribute nameAttribute = skillNode.Attributes["skillname"];
				XmlAttribute active_skill_shortnameAttribute = skillNode.Attributes["active_skill_shortname"];
				XmlAttribute descAttribute = skillNode.Attributes["skilldesc"];
				XmlAttribute useAttribute = skillNode.Attributes["skilluse"];
				XmlAttribute cancelAttribute = skillNode.Attributes["skillcancel"];
				XmlAttribute skill_rangeAttribute = skillNode.Attributes["skill_range"];
				XmlAttribute skill_powerAttribute = skillNode.Attributes["skill_power"];
				XmlAttribute skill_durationAttribute = skillNode.Attributes["skill_duration"];
				XmlAttribute skill_cooltimeAttribute = skillNode.Attributes["skill_cooltime"];
				XmlAttribute skill_targetAttribute = skillNode.Attributes["skill_target"];
				XmlAttribute is_active_skillAttribute = skillNode.Attributes["is_active_skill"];
				XmlAttribute is_auto_skillAttribute = skillNode.Attributes["is_auto_skill"];
				XmlAttribute is_adjutant_skillAttribute = skillNode.Attributes["is_adjutant_skill"];

				SkillInfo skillInfo = new SkillInfo();
				skillInfo.skillid = int.Parse(idAttribute.Value);
				skillInfo.skillname = nameAttribute.Value;
				skillInfo.active_skill_shortname = active_skill_shortnameAttribute.Value;
				skillInfo.skilldesc = descAttribute.Value;
				skillInfo.skilluse = useAttribute.Value;
				skillInfo.skillcancel = cancelAttribute.Value;
				skillInfo.skill_range = int.Parse(skill_rangeAttribute.Value);
				skillInfo.skill_power = int.Parse(skill_powerAttribute.Value);
				skillInfo.skill_duration = int.Parse(skill_durationAttribute.Value);
				skillInfo.skill_cooltime = int.Parse(skill_cooltimeAttribute.Value);
				skillInfo.skill_target = skill_targetAttribute.Value;
				skillInfo.is_active_skill = int.Parse(is_active_skillAttribute.Value);
				skillInfo.is_auto_skill = int.Parse(is_auto_skillAttribute.Value);
				skillInfo.is_adjutant_skill = int.Parse(is_adjutant_skillAttribute.Value);

				// Keyed by skillid; the integer flags are stored as parsed, without turning them
				// into booleans.
				this._skillInfos.Add(skillInfo.skillid, skillInfo);
			}
		}
		#endregion
		#region ConsumableSkill
		/* 소모성 스킬정보(부스터) */
		else if( xmlfile == "consumable_skill" )
		{
			XmlDocument consumableSkillXml = new XmlDocument();
			consumableSkillXml.LoadXml(textAsset.text);
			XmlNode consumableSkillsNode = consumableSkillXml.SelectSingleNode("consumable_skills");
			for (int i = 0; i < consumableSkillsNode.ChildNodes.Count; i++)
			{
				// consumable skill node
				XmlNode consumableSkillNode = consumableSkillsNode.ChildNodes.Item(i);
				
				XmlAttribute consumable_skill_idAttribute = consumableSkillNode.Attributes["consumable_skill_id"];
				XmlAttribute consumable_skill_nameAttribute = consumableSkillNode.Attributes["consumable_skill_name"];
				XmlAttribute shortnameAttribute = consumableSkillNode.Attributes["shortname"];
				XmlAttribute descAttribute = consumableSkillNode.Attributes["desc"];
				XmlAttribute skill_targetAttribute = consumableSkillNode.Attributes["skill_target"];
				XmlAttribute skilluseAttribute = consumableSkillNode.Attributes["skilluse"];
				XmlAttribute skillcancelAttribute = consumableSkillNode.Attributes["skillcancel"];
				XmlAttribute max_purchase_countAttribute = consumableSkillNode.Attributes["max_purchase_count"];
				
				ConsumableSkillInfo consumableSkillInfo = new ConsumableSkillInfo();
				consumableSkillInfo.consumable_skill_id = int.Parse(consumable_skill_idAttribute.Value);
				consumableSkillInfo.consumable_skill_name = consumable_skill_nameAttribute.Value;
				consumableSkillInfo.shortname = shortnameAttribute.Value;
				consumableSkillInfo.desc = descAttribute.Value.Replace("\\n", Environment.NewLine);
				consumableSkillInfo.skill_target = skill_targetAttribute.Value;
				consumableSkillInfo.skilluse = skilluseAttribute.Value;
				consumableSkillInfo.skillcancel = skillcancelAttribute.Value;
				consumableSkillInfo.max_purchase_count = int.Parse(max_purchase_countAttribute.Value);
				consumableSkillInfo.consumableSkillLevelInfos = new List<ConsumableSkillLevelInfo>();
				
				// consumable skill level node
				for (int k = 0; k < consumableSkillNode.ChildNodes.Count; k++)
				{
					// Every child of a consumable skill is taken as a level, in file order.
					XmlNode nd = consumableSkillNode.ChildNodes.Item(k);
					
					XmlAttribute levelAttribute = nd.Attributes["level"];
					XmlAttribute cost_crystalAttribute = nd.Attributes["cost_crystal"];
					XmlAttribute cost_gasAttribute = nd.Attributes["cost_gas"];
					XmlAttribute cost_antimatterAttribute = nd.Attributes["cost_antimatter"];
					XmlAttribute skill_powerAttribute = nd.Attributes["skill_power"];
					XmlAttribute skill_rangeAttribute = nd.Attributes["skill_range"];
					XmlAttribute skill_duration_secAttribute = nd.Attributes["skill_duration_sec"];
					XmlAttribute skill_max_countAttribute = nd.Attributes["skill_max_count"];
					XmlAttribute required_researchAttribute = nd.Attributes["required_research"];
					
					ConsumableSkillLevelInfo consumableSkillLevelInfo = new ConsumableSkillLevelInfo();
					consumableSkillLevelInfo.level = int.Parse(levelAttribute.Value);
					consumableSkillLevelInfo.cost_crystal = int.Parse(cost_crystalAttribute.Value);
					consumableSkillLevelInfo.cost_gas = int.Parse(cost_gasAttribute.Value);
					consumableSkillLevelInfo.cost_antimatter = int.Parse(cost_antimatterAttribute.Value);
					consumableSkillLevelInfo.skill_power = int.Parse(skill_powerAttribute.Value);
					consumableSkillLevelInfo.skill_range = int.Parse(skill_rangeAttribute.Value);
					// The duration is parsed as a float, unlike the other numbers. float.Parse
					// follows the current culture, so the decimal separator in the file must match
					// it.
					consumableSkillLevelInfo.skill_duration_sec = float.Parse(skill_duration_secAttribute.Value);
					consumableSkillLevelInfo.skill_max_count = int.Parse(skill_max_countAttribute.Value);
					consumableSkillLevelInfo.required_research = int.Parse(required_researchAttribute.Value);
					
					consumableSkillInfo.consumableSkillLevelInfos.Add(consumableSkillLevelInfo);
				}
				
				this._consumableSkillInfos.Add(consumableSkillInfo.consumable_skill_id, consumableSkillInfo);
			}
		}
		#endregion
		#region Adjutant
		/* 비서정보 */
		else if( xmlfile == "adjutant" )
		{
			XmlDocument adjutantXml = new XmlDocument();
			adjutantXml.LoadXml(textAsset.text);
			XmlNode adjutantsNode = adjutantXml.SelectSingleNode("adjutants");
			for (int i = 0; i < adjutantsNode.ChildNodes.Count; i++)
			{
				XmlNode adjutantNode = adjutantsNode.ChildNodes.Item(i);
				
				XmlAttribute idAttribute = adjutantNode.Attributes["id"];
				XmlAttribute nameAttribute = adjutantNode.Attributes["name"];
				XmlAttribute ageAttribute = adjutantNode.Attributes["age"];
				XmlAttribute tallAttribute = adjutantNode.Attributes["tall"];
				XmlAttribute weightAttribute = adjutantNode.Attributes["weight"];
				XmlAttribute raceAttribute = adjutantNode.Attributes["race"];
				XmlAttribute descAttribute = adjutantNode.Attributes["desc"];
				XmlAttribute default_skillcardAttribute = adjutantNode.Attributes["default_skillcard"];
				XmlAttribute additional_skillcard_role1Attribute = adjutantNode.Attributes["additional_skillcard_role1"];
				XmlAttribute additional_skillcard_role2Attribute = adjutantNode.Attributes["additional_skillcard_role2"];
				XmlAttribute additional_skillcard_role3Attribute = adjutantNode.Attributes["additional_skillcard_role3"];
				XmlAttribute professional_typeAttribute = adjutantNode.Attributes["professional_type"];
				XmlAttribute professionAttribute = adjutantNode.Attributes["profession"];
				
				AdjutantInfo adjutantInfo = new AdjutantInfo();
				adjutantInfo.id = int.Parse(idAttribute.Value);
				adjutantInfo.name = nameAttribute.Value;
				adjutantInfo.age = int.Parse(ageAttribute.Value);
				adjutantInfo.tall = int.Parse(tallAttribute.Value);
				adjutantInfo.weight = int.Parse(weightAttribute.Value);
				adjutantInfo.race = raceAttribute.Value;
				adjutantInfo.desc = descAttribute.Value.Replace("\\n", Environment.NewLine);
				adjutantInfo.default_skillcard = int.Parse(default_skillcardAttribute.Value);
				// Convert.ToChar needs a string of exactly one character, or it throws.
				adjutantInfo.additional_skillcard_role1 = Convert.ToChar(additional_skillcard_role1Attribute.Value);
				adjutantInfo.additional_skillcard_role2 = Convert.ToChar(additional_skillcard_role2Attribute.Value);
				adjutantInfo.additional_skillcard_role3 = Convert.ToChar(additional_skillcard_role3Attribute.Value);
				adjutantInfo.professional_type = int.Parse(professional_typeAttribute.Value);
				adjutantInfo.profession = professionAttribute.Value;
				
				this._adjutantInfos.Add(adjutantInfo.id, adjutantInfo);
			}
		}
		#endregion
		#region AdjutantConversation
		/* 비서대화내용 */
		else if( xmlfile == "adjutant_conversation" )
		{
			XmlDocument adjutantConversationXml = new XmlDocument();
			adjutantConversationXml.LoadXml(textAsset.text);
			XmlNode adjutantConversationsNode = adjutantConversationXml.SelectSingleNode("adjutant_conversations");
			for (int i = 0; i < adjutantConversationsNode.ChildNodes.Count; i++)
			{
				XmlNode adjutantConversationNode = adjutantConversationsNode.ChildNodes.Item(i);
				
				XmlAttribute adjutant_idAttribute = adjutantConversationNode.Attributes["adjutant_id"];
				XmlAttribute conversation_idAttribute = adjutantConversationNode.Attributes["conversation_id"];
				XmlAttribute typeAttribute = adjutantConversationNode.Attributes["type"];
				XmlAttribute nextAttribute = adjutantConversationNode.Attributes["next"];
				XmlAttribute pictureAttribute = adjutantConversationNode.Attributes["picture"];
				XmlAttribute descAttribute = adjutantConversationNode.Attributes["desc"];
				
				int adjutant_id = int.Parse(adjutant_idAttribute.Value);
				int conversation_id = int.Parse(conversation_idAttribute.Value);
				string type = typeAttribute.Value;
				
				// Conversation rows for an adjutant id not yet in the table are skipped. This
				// table must therefore be loaded after the adjutant table, or every row is
				// dropped.
				if (this._adjutantInfos.ContainsKey(adjutant_id))
				{
					AdjutantConversationInfo adjutantConversationInfo = new AdjutantConversationInfo();
					adjutantConversationInfo.conversation_id = conversation_id;
					adjutantConversationInfo.next = int.Parse(nextAttribute.Value);
					adjutantConversationInfo.picture = pictureAttribute.Value;
					adjutantConversationInfo.conversation = descAttribute.Value.Replace("\\n", Environment.NewLine);
					
					// Each row goes to one of three collections by its type. Any other type value
					// drops the row. A conversation id repeated within the same type throws.
					if (type == "main") {
						this._adjutantInfos[adjutant_id].mainConversations.Add(conversation_id, adjutantConversationInfo);
					}
					else if (type == "header") {
						this._adjutantInfos[adjutant_id].headerConversations.Add(conversation_id, adjutantConversationInfo);
					}
					else if (type == "text") {
						this._adjutantInfos[adjutant_id].textConversations.Add(conversation_id, adjutantConversationInfo);
					}
				}
			}
		}
		#endregion
		#region AdjutanctSkillcard
		/* 비서스킬카드정보 */
		else if( xmlfile == "adjutant_skillcard" )
		{
			XmlDocument adjutantSkillcardXml = new XmlDocument();
			adjutantSkillcardXml.LoadXml(textAsset.text);
			XmlNode adjutantSkillcardsNode = adjutantSkillcardXml.SelectSingleNode("adjutant_skillcards");
			for (int i = 0; i < adjutantSkillcardsNode.ChildNodes.Count; i++)
			{
				XmlNode adjutantSkillcardNode = adjutantSkillcardsNode.ChildNodes.Item(i);
				
				XmlAttribute skillcard_idAttribute = adjutantSkillcardNode.Attributes["skillcard_id"];
				XmlAttribute skillcard_nameAttribute = adjutantSkillcardNode.Attributes["skillcard_name"];
				XmlAttribute descAttribute = adjutantSkillcardNode.Attributes["desc"];
				XmlAttribute effect_typeAttribute = adjutantSkillcardNode.Attributes["effect_type"];
				XmlAttribute fixed_adjutantAttribute = adjutantSkillcardNode.Attributes["fixed_adjutant"];
				XmlAttribute role_typeAttribute = adjutantSkillcardNode.Attributes["role_type"];
				XmlAttribute adjutant_required_levelAttribute = adjutantSkillcardNode.Attributes["adjutant_required_level"];
				XmlAttribute adjutant_professional_typeAttribute = adjutantSkillcardNode.Attributes["adjutant_professional_type"];
				
				AdjutantSkillcardInfo adjutantSkillcardInfo = new AdjutantSkillcardInfo();
				adjutantSkillcardInfo.skillcard_id = int.Parse(skillcard_idAttribute.Value);
				adjutantSkillcardInfo.skillcard_name = skillcard_nameAttribute.Value;
				adjutantSkillcardInfo.desc = descAttribute.Value.Replace("\\n", Environment.NewLine);
				adjutantSkillcardInfo.effect_type = int.Parse(effect_typeAttribute.Value);
				adjutantSkillcardInfo.fixed_adjutant = int.Parse(fixed_adjutantAttribute.Value);
				adjutantSkillcardInfo.role_type = Convert.ToChar(role_typeAttribute.Value);
				adjutantSkillcardInfo.adjutant_required_level = int.Parse(adjutant_required_levelAttribute.Value);
				adjutantSkillcardInfo.adjutant_professional_type = int.Parse(adjutant_professional_typeAttribute.Value);
				adjutantSkillcardInfo.adjutantSkillcardClassInfos = new Dictionary<int, AdjutantSkillcardClassInfo>();
				
				// Every child of a skill card is a class entry, keyed by its class number. The
				// four effect factors are floats.
				for (int j = 0; j < adjutantSkillcardNode.ChildNodes.Count; j++)
				{
					XmlNode adjutanctSkillcardClassNode = adjutantSkillcardNode.ChildNodes.Item(j);
					
					XmlAttribute classAttribute = adjutanctSkillcardClassNode.Attributes["class"];
					XmlAttribute base_effectAttribute = adjutanctSkillcardClassNode.Attributes["base_effect"];
					XmlAttribute level_factorAttribute = adjutanctSkillcardClassNode.Attributes["level_factor"];
					XmlAttribute professional_base_effectAttribute = adjutanctSkillcardClassNode.Attributes["professional_base_effect"];
					XmlAttribute professional_level_factorAttribute = adjutanctSkillcardClassNode.Attributes["professional_level_factor"];
					
					AdjutantSkillcardClassInfo adjutantSkillcardClassInfo = new AdjutantSkillcardClassInfo();
					adjutantSkillcardClassInfo.classno = int.Parse(classAttribute.Value);
					adjutantSkillcardClassInfo.base_effect = float.Parse(base_effectAttribute.Value);
					adjutantSkillcardClassInfo.level_factor = float.Parse(level_factorAttribute.Value);
					adjutantSkillcardClassInfo.professional_base_effect = float.Parse(professional_base_effectAttribute.Value);
					adjutantSkillcardClassInfo.professional_level_factor = float.Parse(professional_level_factorAttribute.Value);
					
					// A class number repeated within one card throws.
					adjutantSkillcardInfo.adjutantSkillcardClassInfos.Add(adjutantSkillcardClassInfo.classno, adjutantSkillcardClassInfo);
				}
				
				this._adjutantSkillcardInfos.Add(adjutantSkillcardInfo.skillcard_id, adjutantSkillcardInfo);
			}
		}
		#endregion
		#region AdjutantSkillcardEffect
		/* 비서스킬카드효과정보 */
		else if( xmlfile == "adjutant_skillcard_effect_type" )
		{
			XmlDocument skillcardEffectXml = new XmlDocument();
			skillcardEffectXml.LoadXml(textAsset.text);
			XmlNode skillcardEffectsNode = skillcardEffectXml.SelectSingleNode("adjutant_skillcard_effect_types");
			for (int i = 0; i < skillcardEffectsNode.ChildNodes.Count; i++)
			{
				XmlNode adjutantSkillcardEffectTypeNode = skillcardEffectsNode.ChildNodes.Item(i);
				
				XmlAttribute effect_typeAttribute = adjutantSkillcardEffectTypeNode.Attributes["effect_type"];
				XmlAttribute effect_text1Attribute = adjutantSkillcardEffectTypeNode.Attributes["effect_text1"];
				XmlAttribute effect_text2Attribute = adjutantSkillcardEffectTypeNode.Attributes["effect_text2"];
				XmlAttribute effect_maxAttribute = adjutantSkillcardEffectTypeNode.Attributes["effect_max"];
				
				AdjutantSkillcardEffectTypeInfo adjutantSkillcardEffectTypeInfo = new AdjutantSkillcardEffectTypeInfo();
				adjutantSkillcardEffectTypeInfo.effect_type = int.Parse(effect_typeAttribute.Value);
				adjutantSkillcardEffectTypeInfo.effect_text1 = effect_text1Attribute.Value.Replace("\\n", Environment.NewLine);
				adjutantSkillcardEffectTypeInfo.effect_text2 = effect_text2Attribute.Value.Replace("\\n", Environment.NewLine);
				adjutantSkillcardEffectTypeInfo.effect_max = int.Parse(effect_maxAttribute.Value);
				
				// One entry per effect type, with both texts having their escaped \n turned into
				// real line breaks.
				this._adjutantSkillcardEffectTypeInfos.Add(adjutantSkillcardEffectTypeInfo.effect_type, adjutantSkillcardEffectTypeInfo);
			}
		}
		#endregion
		#region Achieve
		/* 업적정보 */
		else if( xmlfile == "achieve" )
		{
			XmlDocument achieveXml = new XmlDocument();
			achieveXml.LoadXml(textAsset.text);
			XmlNode achievesNode = achieveXml.SelectSingleNode("achieves");
			for (int i = 0; i < achievesNode.ChildNodes.Count; i++)
			{
				XmlNode achieveNode = achievesNode.ChildNodes.Item(i);
				
				XmlAttribute achieve_typeAttribute = achieveNode.Attributes["achieve_type"];
				XmlAttribute titleAttribute = achieveNode.Attributes["title"];
				XmlAttribute valueAttribute = achieveNode.Attributes["value"];
				XmlAttribute gauge_minAttribute = achieveNode.Attributes["gauge_min"];
				XmlAttribute gauge_maxAttribute = achieveNode.Attributes["gauge_max"];
				
				AchieveInfo achieveInfo = new AchieveInfo();
				achieveInfo.achieve_type = int.Parse(achieve_typeAttribute.Value);
				achieveInfo.title = titleAttribute.Value;
				achieveInfo.value = valueAttribute.Value;
				achieveInfo.gauge_min = int.Parse(gauge_minAttribute.Value);
				achieveInfo.gauge_max = int.Parse(gauge_maxAttribute.Value);
				
				for (int j = 0; j < achieveNode.ChildNodes.Count; j++)
				{
					XmlNode achieveStateNode = achieveNode.ChildNodes.Item(j);
					
					XmlAttribute max_gaugeAttribute = achieveStateNode.Attributes["max_gauge"];
					XmlAttribute descAttribute = achieveStateNode.Attributes["desc"];
					XmlAttribute stageAttribute = achieveStateNode.Attributes["stage"];
					
					AchieveStateInfo achieveStateInfo = new AchieveStateInfo();
					achieveStateInfo.max_gauge = int.Parse(max_gaugeAttribute.Value);
					achieveStateInfo.desc = descAttribute.Value.Replace("\\n", Environment.NewLine);
					achieveStateInfo.stage = int.Parse(stageAttribute.Value);
					
					// The stages are appended in file order to a list that the AchieveInfo already
					// holds, since no list is created here.
					achieveInfo.achieveStateInfos.Add(achieveStateInfo);
				}
				
				this._achieveInfos.Add(achieveInfo.achieve_type, achieveInfo);
			}
		}
		#endregion
		#region League
		/* 리그정보 */
		else if( xmlfile == "league" )
		{
			XmlDocument leagueXml = new XmlDocument();
			leagueXml.LoadXml(textAsset.text);
			XmlNode leaguesNode = leagueXml.SelectSingleNode("leagues");
			for (int i = 0; i < leaguesNode.ChildNodes.Count; i++)
			{
				XmlNode leagueNode = leaguesNode.ChildNodes.Item(i);
				
				XmlAttribute league_idAttribute = leagueNode.Attributes["league_id"];
				XmlAttribute nameAttribute = leagueNode.Attributes["name"];
				XmlAttribute min_scoreAttribute = leagueNode.Attributes["min_score"];
				
				LeagueInfo leagueInfo = new LeagueInfo();
				leagueInfo.league_id = int.Parse(league_idAttribute.Value);
				leagueInfo.name = nameAttribute.Value;
				leagueInfo.min_score = int.Parse(min_scoreAttribute.Value);
				
				for (int j = 0; j < leagueNode.ChildNodes.Count; j++)
				{
					XmlNode tierNode = leagueNode.ChildNodes.Item(j);
					
					XmlAttribute tier_idAttribute = tierNode.Attributes["tier_id"];
					XmlAttribute tier_nameAttribute = tierNode.Attributes["tier_name"];
					XmlAttribute min_score2Attribute = tierNode.Attributes["min_score"];
					XmlAttribute max_scoreAttribute = tierNode.Attributes["max_score"];
					XmlAttribute attack_crystalAttribute = tierNode.Attributes["attack_crystal"];
					XmlAttribute attack_gasAttribute = tierNode.Attributes["attack_gas"];
					XmlAttribute attack_antimatterAttribute = tierNode.Attributes["attack_antimatter"];
					
					LeagueTierInfo leagueTierInfo = new LeagueTierInfo();
					leagueTierInfo.tier_id = int.Parse(tier_idAttribute.Value);
					leagueTierInfo.tier_name = tier_nameAttribute.Value;
					leagueTierInfo.min_score = int.Parse(min_score2Attribute.Value);
					leagueTierInfo.max_score = int.Parse(max_scoreAttribute.Value);
					leagueTierInfo.attack_crystal = int.Parse(attack_crystalAttribute.Value);
					leagueTierInfo.attack_gas = int.Parse(attack_gasAttribute.Value);
					leagueTierInfo.attack_antimatter = int.Parse(attack_antimatterAttribute.Value);
					
					// Tiers are added to a dictionary that LeagueInfo already holds, keyed by
					// tier_id.
					leagueInfo.leagueTierInfos.Add(leagueTierInfo.tier_id, leagueTierInfo);
				}
				
				this._leagueInfos.Add(leagueInfo.league_id, leagueInfo);
			}
		}
		#endregion
		#region RankReward
		/* 리더보드보상정보 */
		else if( xmlfile == "rank_reward" )
		{
			XmlDocument rankRewardXml = new XmlDocument();
			rankRewardXml.LoadXml(textAsset.text);
			XmlNode rankRewardsNode = rankRewardXml.SelectSingleNode("rank_rewards");
			for (int i = 0; i < rankRewardsNode.ChildNodes.Count; i++)
			{
				XmlNode rankRewardNode = rankRewardsNode.ChildNodes.Item(i);
				
				XmlAttribute rank_reward_idAttribute = rankRewardNode.Attributes["rank_reward_id"];
				XmlAttribute titleAttribute = rankRewardNode.Attributes["title"];
				XmlAttribute min_rank_percentAttribute = rankRewardNode.Attributes["min_rank_percent"];
				XmlAttribute max_rank_percentAttribute = rankRewardNode.Attributes["max_rank_percent"];
				XmlAttribute min_rankAttribute = rankRewardNode.Attributes["min_rank"];
				XmlAttribute max_rankAttribute = rankRewardNode.Attributes["max_rank"];
				XmlAttribute starcreditAttribute = rankRewardNode.Attributes["starcredit"];
				XmlAttribute skillcard_classAttribute = rankRewardNode.Attributes["skillcard_class"];
				XmlAttribute skillcard_countAttribute = rankRewardNode.Attributes["skillcard_count"];
				
				RankRewardInfo rankRewardInfo = new RankRewardInfo();
				rankRewardInfo.rank_reward_id = int.Parse(rank_reward_idAttribute.Value);
				rankRewardInfo.title = titleAttribute.Value;
				rankRewardInfo.min_rank_percent = int.Parse(min_rank_percentAttribute.Value);
				rankRewardInfo.max_rank_percent = int.Parse(max_rank_percentAttribute.Value);
				rankRewardInfo.min_rank = int.Parse(min_rankAttribute.Value);
				rankRewardInfo.max_rank = int.Parse(max_rankAttribute.Value);
				rankRewardInfo.starcredit = int.Parse(starcreditAttribute.Value);
				rankRewardInfo.skillcard_class = int.Parse(skillcard_classAttribute.Value);
				rankRewardInfo.skillcard_count = int.Parse(skillcard_countAttribute.Value);
				
				// Each reward row defines both a percent range and a rank range. This loader
				// stores both without checking them.
				_rankRewardInfos.Add(rankRewardInfo.rank_reward_id, rankRewardInfo);
			}
		}
		#endregion
		#region DefenseItem
		/* 방어시설 정보 */
		else if( xmlfile == "defense_item" )
		{
			XmlDocument defenseItemXml = new XmlDocument();
			defenseItemXml.LoadXml(textAsset.text);
			XmlNode defenseItemsNode = defenseItemXml.SelectSingleNode("defense_items");
			for (int i = 0; i < defenseItemsNode.ChildNodes.Count; i++)
			{
				XmlNode defenseItemNode = defenseItemsNode.ChildNodes.Item(i);
				
				XmlAttribute item_idAttribute = defenseItemNode.Attributes["item_id"];
				XmlAttribute item_typeAttribute = defenseItemNode.Attributes["item_type"];
				XmlAttribute unitidAttribute = defenseItemNode.Attributes["unitid"];
				XmlAttribute nameAttribute = defenseItemNode.Attributes["name"];
				XmlAttribute descAttribute = defenseItemNode.Attributes["desc"];
				XmlAttribute placement_sizeAttribute = defenseItemNode.Attributes["placement_size"];
				XmlAttribute showAttribute = defenseItemNode.Attributes["show"];
				
				DefenseItemInfo defenseItemInfo = new DefenseItemInfo();
				defenseItemInfo.item_id = int.Parse(item_idAttribute.Value);
				defenseItemInfo.item_type = item_typeAttribute.Value;
				defenseItemInfo.unitid = int.Parse(unitidAttribute.Value);
				defenseItemInfo.name = nameAttribute.Value;
				defenseItemInfo.desc = descAttribute.Value.Replace("\\n", Environment.NewLine);
				defenseItemInfo.placement_size = int.Parse(placement_sizeAttribute.Value);
				// bool.Parse accepts only true or false, in any letter case, so values such as 1
				// or yes make it throw.
				defenseItemInfo.show = bool.Parse(showAttribute.Value);
				
				this._defenseItemInfos.Add(defenseItemInfo.item_id, defenseItemInfo);
			}
		}
		#endregion
		#region ShopItem
		/* 상점 정보 */
		else if( xmlfile == "shop_item" )
		{
			XmlDocument shopItemXml = new XmlDocument();
			shopItemXml.LoadXml(textAsset.text);
			XmlNode shopItemsNode = shopItemXml.SelectSingleNode("shop_items");
			for (int i = 0; i < shopItemsNode.ChildNodes.Count; i++)
			{
				XmlNode shopItemNode = shopItemsNode.ChildNodes.Item(i);
				
				XmlAttribute item_idAttribute = shopItemNode.Attributes["item_id"];
				XmlAttribute item_cateAttribute = shopItemNode.Attributes["item_cate"];
				XmlAttribute item_sub_cateAttribute = shopItemNode.Attributes["item_sub_cate"];
				XmlAttribute amount_numAttribute = shopItemNode.Attributes["amount_num"];
				XmlAttribute amountAttribute = shopItemNode.Attributes["amount"];
				XmlAttribute showtextAttribute = shopItemNode.Attributes["show_text"];
				XmlAttribute showiconAttribute = shopItemNode.Attributes["show_icon"];
				XmlAttribute bonus_ratioAttribute = shopItemNode.Attributes["bonus_ratio"];
				XmlAttribute showAttribute = shopItemNode.Attributes["show"];
				XmlAttribute priceAttribute = shopItemNode.Attributes["price"];
				XmlAttribute price_typeAttribute = shopItemNode.Attributes["price_type"];
				XmlAttribute event_typeAttribute = shopItemNode.Attributes["event_type"];
				XmlAttribute nameAttribute = shopItemNode.Attributes["name"];
				XmlAttribute imageAttribute = shopItemNode.Attributes["image"];
				XmlAttribute descAttribute = shopItemNode.Attributes["desc"];
				
				ShopItemInfo shopItemInfo = new ShopItemInfo();
				shopItemInfo.item_id = int.Parse(item_idAttribute.Value);
				shopItemInfo.item_cate = item_cateAttribute.Value;
				shopItemInfo.item_sub_cate = item_sub_cateAttribute.Value;
				shopItemInfo.amount_num = int.Parse(amount_numAttribute.Value);
				shopItemInfo.amount = amountAttribute.Value;
				// The three flags here also go through bool.Parse and need true or false text.
				shopItemInfo.show_text = bool.Parse(showtextAttribute.Value);
				shopItemInfo.show_icon = bool.Parse(showiconAttribute.Value);
				shopItemInfo.bonus_ratio = int.Parse(bonus_ratioAttribute.Value);
				shopItemInfo.show = bool.Parse(showAttribute.Value);
				shopItemInfo.price = int.Parse(priceAttribute.Value);
				shopItemInfo.price_type = price_typeAttribute.Value;
				shopItemInfo.event_type = event_typeAttribute.Value;
				shopItemInfo.name = nameAttribute.Value;
				shopItemInfo.image = imageAttribute.Value;
				shopItemInfo.desc = descAttribute.Value.Replace("\\n", Environment.NewLine);
				
				this._shopItemInfos.Add(shopItemInfo.item_id, shopItemInfo);
			}
		}
		#endregion
		#region Map
		/* 맵 정보 */
		else if( xmlfile == "map" )
		{
			XmlDocument mapXml = new XmlDocument();
			mapXml.LoadXml(textAsset.text);
			XmlNode mapsNode = mapXml.SelectSingleNode("maps");
			for (int i = 0; i < mapsNode.ChildNodes.Count; i++)
			{
				XmlNode mapNode = mapsNode.ChildNodes.Item(i);
				
				XmlAttribute mapidAttribute = mapNode.Attributes["mapid"];
				XmlAttribute mapnameAttribute = mapNode.Attributes["mapname"];
				XmlAttribute minxAttribute = mapNode.Attributes["minx"];
				XmlAttribute minyAttribute = mapNode.Attributes["miny"];
				XmlAttribute maxxAttribute = mapNode.Attributes["maxx"];
				XmlAttribute maxyAttribute = mapNode.Attributes["maxy"];
				XmlAttribute defender_maxyAttribute = mapNode.Attributes["defender_maxy"];
				XmlAttribute warp_minyAttribute = mapNode.Attributes["warp_miny"];
				
				MapInfo mapInfo = new MapInfo();
				mapInfo.mapid = int.Parse(mapidAttribute.Value);
				mapInfo.mapname = mapnameAttribute.Value;
				mapInfo.minx = int.Parse(minxAttribute.Value);
				mapInfo.miny = int.Parse(minyAttribute.Value);
				mapInfo.maxx = int.Parse(maxxAttribute.Value);
				mapInfo.maxy = int.Parse(maxyAttribute.Value);
				mapInfo.defender_maxy = int.Parse(defender_maxyAttribute.Value);
				mapInfo.warp_miny = int.Parse(warp_minyAttribute.Value);
				
				// Bounds are stored as given; nothing checks that min is below max.
				this._mapInfos.Add(mapInfo.mapid, mapInfo);
			}
		}
		#endregion
		#region FormationInfo
		/* 진형 정보 */
		else if( xmlfile == "formation" )
		{
			XmlDocument formationXml = new XmlDocument();
			formationXml.LoadXml(textAsset.text);
			XmlNode infosNode = formationXml.SelectSingleNode("formations");
			for (int i = 0; i < infosNode.ChildNodes.Count; i++)
			{
				XmlNode infoNode = infosNode.ChildNodes.Item(i);
				
				XmlAttribute idAttribute = infoNode.Attributes["id"];
				XmlAttribute nameAttribute = infoNode.Attributes["name"];
				XmlAttribute typeAttribute = infoNode.Attributes["type"];
				XmlAttribute required_researchAttribute = infoNode.Attributes["required_research"];
				
				FormationInfo formationInfo = new FormationInfo();
				formationInfo.formationid = int.Parse(idAttribute.Value);
				formationInfo.formationname = nameAttribute.Value;
				formationInfo.type = typeAttribute.Value;
				formationInfo.required_research = int.Parse(required_researchAttribute.Value);
				formationInfo.subFormation1Slots = new List<FormationInfo.Slot>();
				formationInfo.subFormation2Slots = new List<FormationInfo.Slot>();
				formationInfo.subFormation1SlotLinks = new List<FormationInfo.SlotLink>();
				formationInfo.subFormation2SlotLinks = new List<FormationInfo.SlotLink>();
				
				for (int j = 0; j < infoNode.ChildNodes.Count; j++)
				{
					XmlNode subFormationNode = infoNode.ChildNodes.Item(j);
					
					XmlAttribute subformationidAttribute = subFormationNode.Attributes["subformationid"];
					
					for (int k = 0; k < subFormationNode.ChildNodes.Count; k++)
					{
						XmlNode ndOfSub = subFormationNode.ChildNodes.Item(k);
						
						if (ndOfSub.Name == "slot")
						{
							XmlAttribute slotidAttribute = ndOfSub.Attributes["slotid"];
							XmlAttribute xAttribute = ndOfSub.Attributes["x"];
							XmlAttribute yAttribute = ndOfSub.Attributes["y"];
							
							FormationInfo.Slot slot = new FormationInfo.Slot();
							slot.slotid = int.Parse(slotidAttribute.Value);
							slot.x = int.Parse(xAttribute.Value);
							slot.y = int.Parse(yAttribute.Value);
							
							// A subformation whose id is exactly "1" fills the first slot and link
							// lists. Any other id, including a missing attribute, fills the
							// second; a missing one makes the Value access throw first.
							if (subformationidAttribute.Value == "1") {
								formationInfo.subFormation1Slots.Add(slot);
							}
							else {
								formationInfo.subFormation2Slots.Add(slot);
							}
						}
						else if (ndOfSub.Name == "link")
						{
							// Links hold slot numbers as given, without checking that the slots
							// exist.
							XmlAttribute slot1Attribute = ndOfSub.Attributes["slot1"];
							XmlAttribute slot2Attribute = ndOfSub.Attributes["slot2"];
							
							FormationInfo.SlotLink slotLink = new FormationInfo.SlotLink();
							slotLink.slot1 = int.Parse(slot1Attribute.Value);
							slotLink.slot2 = int.Parse(slot2Attribute.Value);
							
							if (subformationidAttribute.Value == "1") {
								formationInfo.subFormation1SlotLinks.Add(slotLink);
							}
							else {
								formationInfo.subFormation2SlotLinks.Add(slotLink);
							}
						}
					}
				}
				
				this._formationInfos.Add(formationInfo.formationid, formationInfo);
			}
		}
		#endregion
		#region MessageInfo
		/* 메시지 정보 */
		else if( xmlfile == "message" )
		{
			XmlDocument xml = new XmlDocument();
            xml.LoadXml(textAsset.text);
            XmlNode node = xml.SelectSingleNode("messages");
            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                XmlNode childNode = node.ChildNodes.Item(i);

                XmlAttribute n1 = childNode.Attributes["message_type"];
                XmlAttribute n2 = childNode.Attributes["title"];
                XmlAttribute n3 = childNode.Attributes["message_text"];
				XmlAttribute n4 = childNode.Attributes["reward_starcredit"];
				XmlAttribute n5 = childNode.Attributes["reward_shop_item"];
				
                MessageInfo info = new MessageInfo();
                info.message_type = int.Parse (n1.Value);
                info.title = n2.Value;
                info.message_text = n3.Value.Replace ("\\n", Environment.NewLine);
				info.reward_starcredit = int.Parse (n4.Value);
				info.reward_shop_item = int.Parse (n5.Value);
				
				// Keyed by message_type, so each type appears once.
				this._messageInfos.Add (info.message_type, info);
			}
		}
        #endregion
		#region QuestInfo
		/* 지형정찰 정보 */
		else if( xmlfile == "quest" )
		{
			XmlDocument xml = new XmlDocument();
			xml.LoadXml(textAsset.text);
			XmlNode node = xml.SelectSingleNode("quests");
			for (int i = 0; i < node.ChildNodes.Count; i++)
			{
				XmlNode childNode = node.ChildNodes.Item(i);
				
				XmlAttribute n1 = childNode.Attributes["questno"];
				XmlAttribute n2 = childNode.Attributes["questname"];
				XmlAttribute n3 = childNode.Attributes["questdesc"];
				XmlAttribute n4 = childNode.Attributes["required_condition"];
				XmlAttribute n5 = childNode.Attributes["reward_crystal"];
				XmlAttribute n6 = childNode.Attributes["reward_gas"];
				XmlAttribute n7 = childNode.Attributes["reward_antimatter"];
				XmlAttribute n8 = childNode.Attributes["reward_starcredit"];

				QuestInfo info = new QuestInfo();
				info.questno = int.Parse(n1.Value);
				info.questname = n2.Value;
				info.questdesc = n3.Value.Replace("\\n", Environment.NewLine);
				info.required_condition = int.Parse(n4.Value);
				info.reward_crystal = int.Parse(n5.Value);
				info.reward_gas = int.Parse(n6.Value);
				info.reward_antimatter = int.Parse(n7.Value);
				info.reward_starcredit = int.Parse(n8.Value);
				
				// Keyed by questno; required_condition is stored as a plain integer.
				_questInfos.Add(info.questno, info);
			}
		}
		#endregion
		#region Explore2
		/* 오버홀된 우주탐사 정보 */
		else if( xmlfile == "explore2" )
		{
			XmlDocument xml = new XmlDocument();
			xml.LoadXml(textAsset.text);
			XmlNode node = xml.SelectSingleNode("explores");
			for (int i = 0; i < node.ChildNodes.Count; i++)
			{
				XmlNode childNode = node.ChildNodes.Item(i);

				XmlAttribute n1 = childNode.Attributes["exploreid"];
				XmlAttribute n2 = childNode.Attributes["exploretype"];
				XmlAttribute n3 = childNode.Attributes["explorename"];
				XmlAttribute n4 = childNode.Attributes["locked"];

				ExploreInfo info = new ExploreInfo();
				info.exploreid = int.Parse(n1.Value);
				info.exploretype = n2.Value;
				info.explorename = n3.Value;
				// The locked flag uses bool.Parse and needs true or false text. Stages are kept in
				// file order.
				info.locked = bool.Parse(n4.Value);
				info.exploreStageInfos = new List<ExploreStageInfo>();

				for (int n = 0; n < childNode.ChildNodes.Count; n++)
				{
					XmlNode stageNode = childNode.ChildNodes.Item(n);

					XmlAttribute s1 = stageNode.Attributes["stageid"];
					XmlAttribute s2 = stageNode.Attributes["stagename"];
					XmlAttribute s3 = stageNode.Attributes["stagedesc"];
					XmlAttribute s4 = stageNode.Attributes["reward_crystal"];
					XmlAttribute s5 = stageNode.Attributes["reward_gas"];
					XmlAttribute s6 = stageNode.Attributes["reward_antimatter"];

					ExploreStageInfo stage = new ExploreStageInfo();
					stage.stageid = int.Parse(s1.Value);
					stage.stagename = s2.Value;
					stage.stagedesc = s3.Value;
					stage.reward_crystal = int.Parse(s4.Value);
					stage.reward_gas = int.Parse(s5.Value);
					stage.reward_antimatter = int.Parse(s6.Value);

					info.exploreStageInfos.Add(stage);
				}

				this._exploreInfos.Add(info.exploreid, info);
			}
		}
		#endregion
		#region Explore Battle
		/* 우주탐험 전투 보상 정보 */
		else if( xmlfile == "explore_battle" )
		{
			XmlDocument xml = new XmlDocument();
			xml.LoadXml(textAsset.text);
			XmlNode node = xml.SelectSingleNode("explore_battles");
			for (int i = 0; i < node.ChildNodes.Count; i++)
			{
				XmlNode childNode = node.ChildNodes.Item(i);

				XmlAttribute n1 = childNode.Attributes["battleid"];
				XmlAttribute n2 = childNode.Attributes["battlename"];
				XmlAttribute n3 = childNode.Attributes["battledesc"];

				ExploreBattleInfo info = new ExploreBattleInfo();
				info.battleid = int.Parse(n1.Value);
				info.battlename = n2.Value;
				info.battledesc = n3.Value;
				
				// Holds only names and descriptions per battle id.
				_exploreBattleInfos.Add(info.battleid, info);
			}
		}
		#endregion
		#region MissionInfo
		/* 작전 정보 */
		else if( xmlfile == "mission" )
		{
			XmlDocument xml = new XmlDocument();
			xml.LoadXml(textAsset.text);
			XmlNode node = xml.SelectSingleNode("missions");
			for (int i = 0; i < node.ChildNodes.Count; i++)
			{
				XmlNode childNode = node.ChildNodes.Item(i);
				
				XmlAttribute n1 = childNode.Attributes["mission_type"];
				XmlAttribute n2 = childNode.Attributes["mission_name"];
				XmlAttribute n3 = childNode.Attributes["rotation"];
				XmlAttribute n4 = childNode.Attributes["required_ships"];
				XmlAttribute n5 = childNode.Attributes["required_time"];
				XmlAttribute n6 = childNode.Attributes["reward_crystal"];
				XmlAttribute n7 = childNode.Attributes["reward_gas"];
				XmlAttribute n8 = childNode.Attributes["reward_antimatter"];
				XmlAttribute n9 = childNode.Attributes["mission_desc"];
				XmlAttribute n10 = childNode.Attributes["result_msg"];
				XmlAttribute n11 = childNode.Attributes["param1"];
				XmlAttribute n12 = childNode.Attributes["param2"];
				XmlAttribute n13 = childNode.Attributes["param3"];
				XmlAttribute n14 = childNode.Attributes["param4"];
				XmlAttribute n15 = childNode.Attributes["param5"];
				XmlAttribute n16 = childNode.Attributes["param_name1"];
				XmlAttribute n17 = childNode.Attributes["param_name2"];
				XmlAttribute n18 = childNode.Attributes["param_name3"];
				XmlAttribute n19 = childNode.Attributes["param_name4"];
				XmlAttribute n20 = childNode.Attributes["param_name5"];
				XmlAttribute n21 = childNode.Attributes["fail_by_param1_msg"];
				XmlAttribute n22 = childNode.Attributes["fail_by_param2_msg"];
				XmlAttribute n23 = childNode.Attributes["fail_by_param3_msg"];
				XmlAttribute n24 = childNode.Attributes["fail_by_param4_msg"];
				XmlAttribute n25 = childNode.Attributes["fail_by_param5_msg"];
				XmlAttribute n26 = childNode.Attributes["continue_msg"];
				XmlAttribute n27 = childNode.Attributes["final_msg"];
				XmlAttribute n28 = childNode.Attributes["small_image"];
				XmlAttribute n29 = childNode.Attributes["banner_image"];
				
				MissionInfo info = new MissionInfo();
				info.mission_type = int.Parse(n1.Value);
				info.mission_name = n2.Value;
				info.rotation = int.Parse(n3.Value);
				info.required_ships = new List<int>();
				// required_ships is a comma-separated list of integers, for example "101,102"
				// gives [101, 102]. An empty string or a trailing comma makes int.Parse throw.
				string[] values = n4.Value.Split(new char[]{','});
				for(int m = 0; m < values.Length; m++)
				{
					info.required_ships.Add(int.Parse(values[m]));
				}
				info.required_time = int.Parse(n5.Value);
				info.reward_crystal = int.Parse(n6.Value);
				info.reward_gas = int.Parse(n7.Value);
				info.reward_antimatter = int.Parse(n8.Value);
				info.mission_desc = n9.Value.Replace("\\n", Environment.NewLine);
				info.result_msg = n10.Value;
				info.param1 = int.Parse(n11.Value);
				info.param2 = int.Parse(n12.Value);
				info.param3 = int.Parse(n13.Value);
				info.param4 = int.Parse(n14.Value);
				info.param5 = int.Parse(n15.Value);
				info.param_name1 = n16.Value;
				info.param_name2 = n17.Value;
				info.param_name3 = n18.Value;
				info.param_name4 = n19.Value;
				info.param_name5 = n20.Value;
				info.fail_by_param1_msg = n21.Value;
				info.fail_by_param2_msg = n22.Value;
				info.fail_by_param3_msg = n23.Value;
				info.fail_by_param4_msg = n24.Value;
				info.fail_by_param5_msg = n25.Value;
				info.continue_msg = n26.Value;
				info.final_msg = n27.Value;
				info.small_image = n28.Value;
				info.banner_image = n29.Value;
				info.missionAccidentInfos = new Dictionary<int, MissionAccidentInfo>();
				info.missionChoiceInfos = new Dictionary<int, MissionChoiceInfo>();
				info.missionResultInfos = new Dictionary<int, MissionResultInfo>();
				
				// Children are sorted by element name into the accident, choice and result
				// dictionaries, each keyed by its own number. Other names are ignored.
				for (int x = 0; x < childNode.ChildNodes.Count; x++)
				{
					XmlNode missionNode = childNode.ChildNodes.Item(x);

					if (missionNode.Name == "accident")
					{
						XmlAttribute mi1 = missionNode.Attributes["accidentno"];
						XmlAttribute mi2 = missionNode.Attributes["accident_name"];
						XmlAttribute mi3 = missionNode.Attributes["accident_desc"];
						XmlAttribute mi4 = missionNode.Attributes["success_msg"];
						XmlAttribute mi5 = missionNode.Attributes["fail_msg"];
						
						MissionAccidentInfo mInfo = new MissionAccidentInfo();
						mInfo.accidentno = int.Parse(mi1.Value);
						mInfo.accident_name = mi2.Value;
						mInfo.accident_desc = mi3.Value.Replace("\\n", Environment.NewLine);
						mInfo.success_msg = mi4.Value;
						mInfo.fail_msg = mi5.Value;
						
						info.missionAccidentInfos.Add(mInfo.accidentno, mInfo);
					}
					else if (missionNode.Name == "choice")
					{
						XmlAttribute ci1 = missionNode.Attributes["choiceno"];
						XmlAttribute ci2 = missionNode.Attributes["choice_name"];
						XmlAttribute ci3 = missionNode.Attributes["param_add1"];
						XmlAttribute ci4 = missionNode.Attributes["param_add2"];
						XmlAttribute ci5 = missionNode.Attributes["param_add3"];
						XmlAttribute ci6 = missionNode.Attributes["param_add4"];
						XmlAttribute ci7 = missionNode.Attributes["param_add5"];
						XmlAttribute ci8 = missionNode.Attributes["success_msg"];
						XmlAttribute ci9 = missionNode.Attributes["fail_msg"];
						
						MissionChoiceInfo mInfo = new MissionChoiceInfo();
						mInfo.choiceno = int.Parse(ci1.Value);
						mInfo.choice_name = ci2.Value;
						mInfo.param_add1 = int.Parse(ci3.Value);
						mInfo.param_add2 = int.Parse(ci4.Value);
						mInfo.param_add3 = int.Parse(ci5.Value);
						mInfo.param_add4 = int.Parse(ci6.Value);
						mInfo.param_add5 = int.Parse(ci7.Value);
						mInfo.success_msg = ci8.Value;
						mInfo.fail_msg = ci9.Value;

						info.missionChoiceInfos.Add(mInfo.choiceno, mInfo);
					}
					else if (missionNode.Name == "result")
					{
						XmlAttribute ri1 = missionNode.Attributes["resultno"];
						XmlAttribute ri2 = missionNode.Attributes["result_name"];
						XmlAttribute ri3 = missionNode.Attributes["result_msg"];
						XmlAttribute ri4 = missionNode.Attributes["continue_msg"];
						XmlAttribute ri5 = missionNode.Attributes["final_msg"];
						
						MissionResultInfo mInfo = new MissionResultInfo();
						mInfo.resultno = int.Parse(ri1.Value);
						mInfo.result_name = ri2.Value;
						mInfo.result_msg = ri3.Value;
						mInfo.continue_msg = ri4.Value;
						mInfo.final_msg = ri5.Value;

						info.missionResultInfos.Add(mInfo.resultno, mInfo);
					}
				}
				
				// Keyed by mission_type; the whole mission, with its three sub-dictionaries, is
				// added at once.
				this._missionInfos.Add (info.mission_type, info);
			}
		}
        #endregion
		#region AdviceInfo
		/* 조언 정보 */
		else if( xmlfile == "advice" )
		{
			XmlDocument xml = new XmlDocument();
            xml.LoadXml(textAsset.text);
            XmlNode node = xml.SelectSingleNode("advices");
            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                XmlNode childNode = node.ChildNodes.Item(i);

                XmlAttribute a1 = childNode.Attributes["advice_name"];
                
                AdviceInfo info = new AdviceInfo ();
                info.advice_name = a1.Value;
				// The steps are keyed by substep_id, so two steps with the same id in one advice
				// throw.
				info.adviceStepInfos = new Dictionary<int, AdviceStepInfo>();
				
				for (int x = 0; x < childNode.ChildNodes.Count; x++)
				{
					XmlNode adviceStepNode = childNode.ChildNodes.Item(x);
					
					XmlAttribute n1 = adviceStepNode.Attributes["substep_id"];
					XmlAttribute n2 = adviceStepNode.Attributes["showtype"];
					XmlAttribute n3 = adviceStepNode.Attributes["showparam"];
					XmlAttribute n4 = adviceStepNode.Attributes["pos1x"];
					XmlAttribute n5 = adviceStepNode.Attributes["pos1y"];
					XmlAttribute n6 = adviceStepNode.Attributes["pos2x"];
					XmlAttribute n7 = adviceStepNode.Attributes["pos2y"];
					XmlAttribute n8 = adviceStepNode.Attributes["title"];
					XmlAttribute n9 = adviceStepNode.Attributes["text"];

					AdviceStepInfo adviceStepInfo = new AdviceStepInfo();
					adviceStepInfo.substep_id = int.Parse(n1.Value);
					adviceStepInfo.showtype = n2.Value;
					adviceStepInfo.showparam = int.Parse(n3.Value);
					adviceStepInfo.pos1x = int.Parse(n4.Value);
					adviceStepInfo.pos1y = int.Parse(n5.Value);
					adviceStepInfo.pos2x = int.Parse(n6.Value);
					adviceStepInfo.pos2y = int.Parse(n7.Value);
					adviceStepInfo.title = n8.Value;
					adviceStepInfo.text = n9.Value.Replace("\\n", Environment.NewLine);
					
					info.adviceStepInfos.Add(adviceStepInfo.substep_id, adviceStepInfo);
				}
				
				// Advice entries are keyed by name, not by number.
				this._adviceInfos.Add (info.advice_name, info);
			}
		}
		#endregion
		#region TutorialInfo
		
		/* 튜토리얼 정보 */
		else if( xmlfile == "tutorial" )
		{
			XmlDocument xml = new XmlDocument();
            xml.LoadXml(textAsset.text);
            XmlNode node = xml.SelectSingleNode("tutorials");
            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                XmlNode childNode = node.ChildNodes.Item(i);

                XmlAttribute n1 = childNode.Attributes["tutorial_name"];
                XmlAttribute n2 = childNode.Attributes["scene"];
                
                TutorialInfo info = new TutorialInfo ();
                info.tutorial_name = n1.Value;
				info.scene = n2.Value;
				// Tutorial steps reuse the AdviceStepInfo type and read the same attributes as
				// advice steps.
				info.tutorialStepInfos = new Dictionary<int, AdviceStepInfo>();
				
				for (int x = 0; x < childNode.ChildNodes.Count; x++)
				{
					XmlNode tutorialStepNode = childNode.ChildNodes.Item(x);
					
					XmlAttribute n3 = tutorialStepNode.Attributes["substep_id"];
					XmlAttribute n4 = tutorialStepNode.Attributes["showtype"];
					XmlAttribute n5 = tutorialStepNode.Attributes["showparam"];
					XmlAttribute n6 = tutorialStepNode.Attributes["pos1x"];
					XmlAttribute n7 = tutorialStepNode.Attributes["pos1y"];
					XmlAttribute n8 = tutorialStepNode.Attributes["pos2x"];
					XmlAttribute n9 = tutorialStepNode.Attributes["pos2y"];
					XmlAttribute n10 = tutorialStepNode.Attributes["title"];
					XmlAttribute n11 = tutorialStepNode.Attributes["text"];
					
					AdviceStepInfo tutorialStepInfo = new AdviceStepInfo();
					tutorialStepInfo.substep_id = int.Parse(n3.Value);
					tutorialStepInfo.showtype = n4.Value;
					tutorialStepInfo.showparam = int.Parse(n5.Value);
					tutorialStepInfo.pos1x = int.Parse(n6.Value);
					tutorialStepInfo.pos1y = int.Parse(n7.Value);
					tutorialStepInfo.pos2x = int.Parse(n8.Value);
					tutorialStepInfo.pos2y = int.Parse(n9.Value);
					tutorialStepInfo.title = n10.Value;
					tutorialStepInfo.text = n11.Value.Replace("\\n", Environment.NewLine);
					
					info.tutorialStepInfos.Add(tutorialStepInfo.substep_id, tutorialStepInfo);
				}
				
				// The dictionary is filled first, so a repeated tutorial name throws before the
				// list gets a second copy. The list keeps file order for code that goes through
				// the tutorials in sequence.
				this._tutorialInfos.Add (info.tutorial_name, info);
				this._tutorialListInfos.Add(info);
			}
		}
        #endregion
	}
}

/*
 * The base class for scenes. Start sends the player to the Loading scene if it hasn't run yet;
 * otherwise it initialises the shared managers and then calls OnStart. It keeps a list of open
 * popups, with the most recent at the end, and passes star-credit and network-failure notices on
 * to each popup. Tutorial progress for the scene is stored in PlayerPrefs under the key
 * "Tutorial_" plus the tutorial name, where 0 means pending and 1 means cleared. It also keeps
 * condition and tag dictionaries for tutorials. Tutorial and advice steps are shown by picking a
 * UIManager popup prefab from the step's showtype, and many virtual hooks here are empty for
 * scenes to override.
 */
using UnityEngine;
using System.Collections.Generic;

//SceneBase는 씬의 기본으로서, 네트워크 메세지를 취합니다.
public class SceneBase : NetworkMessageReceiver
{
	/// <summary>
	/// Open popups in the order they were opened. The last entry counts as the top for
	/// CloseLastPopup and RemovePopup, and AddPopup keeps each popup in the list at most once.
	/// </summary>
	protected List<Popup> popups = new List<Popup>();


	protected TutorialPlay	currentTutorialPlay;
	protected List<TutorialPlay>	tutorialPlayList = new List<TutorialPlay>();
	/// <summary>
	/// Keys are condition names such as "popup". Each set overwrites the earlier state, so only the
	/// latest value for each name is kept.
	/// </summary>
	protected Dictionary<string, string> tutorialConditions = new Dictionary<string, string>();	//누적 조건 정보

	/// <summary>
	/// Each tag name maps to one object, and AddTutorialTag replaces any earlier object stored
	/// under the same name.
	/// </summary>
	protected Dictionary<string, GameObject> tutorialTags = new Dictionary<string, GameObject>();	//강조한 타겟들, 이미지로 표시

	protected GameObject currentTutorialObject;
	protected GameObject currentTutorialObjectParent;

	/// <summary>
	/// Progress for one tutorial of this scene whose PlayerPrefs flag is still 0. InitTutorial
	/// creates it with current_step 1, step_changed true and max_step equal to the number of step
	/// definitions.
	/// </summary>
	public class TutorialPlay {
		public string tutorial_name;
		public int current_step;
		public int new_step;
		public int max_step;
		public bool step_changed;

		public bool playing;
		public bool play_condition_ok;
		public bool complete;
	}

	/// <summary>
	/// Name and step of the advice now shown. A null name means no advice is active, which makes
	/// ShowNextAdvice do nothing.
	/// </summary>
	protected string	current_advice_name;
	protected int		current_advice_step;
	protected GameObject currentAdviceObject;
	protected Transform	adviceParentTransform;


	/// <summary>
	/// This is static, so it survives scene loads. Once the Loading scene has started, later scenes
	/// skip the redirect check.
	/// </summary>
	private static bool loadingSceneLoaded = false;
	private void Start ()
	{
		// Until Loading has run, any scene other than Loading, Test, Test2 or Temp is replaced by
		// Loading. The return skips manager setup and OnStart in the scene being left.
		if ( !loadingSceneLoaded ) {
			if ( Application.loadedLevelName == "Loading") {
				GameManager.Instance.Log ("Loading scene is loaded!");
				loadingSceneLoaded = true;
			} else {
				if ( Application.loadedLevelName == "Test" ||
				    Application.loadedLevelName == "Test2" || 
				    Application.loadedLevelName == "Temp" ) {
				//테스트씬은 넘어가자.
				} else {

					GameManager.Instance.Log ("First scene is not Loading scene! (" + Application.loadedLevelName + ")");
					Application.LoadLevel("Loading");
					return;	//두 번 실행되면 안되므로 빠져나감
				}
			}

		}

		// The managers are initialised in this order on every scene start and before OnStart, so
		// subclass OnStart code can rely on them.
		GameManager.Instance.Init();
		NetworkManager.Instance.Init();
		ResourceManager.Instance.Init();
		UIManager.Instance.Init();
		SoundManager.Instance.Init();

		OnStart ();
	}

	protected virtual void OnStart() 
	{
		//다른 스크립트에서 OnStart를 "오버라이드"합니다.
	}

	public virtual void Refresh(bool firstRefresh=false)
	{
		//각 씬에서 오버라이드해서 사용하는 함수입니다.
		//주로 재접속 등에서 사용됩니다.

	}

	public virtual void RefreshStarCredit() {
		// Forwards the refresh to each open popup, oldest first.
		for (int i=0, max=popups.Count; i<max;i++) {
			popups[i].RefreshStarCredit();
		} 
	}

	public virtual void NetworkFailCallback() {
		//네트워크 실패시 작동
		//팝업들이 열려있으면 닫도록 한다.
		for (int i=0, max=popups.Count; i<max;i++) {
			popups[i].NetworkFailCallback();
		} 
	}

	public bool CloseLastPopup() {
		//가장 최근에 열린 팝업을 닫는다.
		if (popups.Count > 0) {
			// Only calls OnClose on the most recent popup and doesn't change the list itself.
			// Returns false when no popup is open.
			popups [popups.Count - 1].OnClose ();
			return true;
		}
		return false;
	}

	//에러제어코드용
	public virtual void ShowError(int errorCode) {
		//각 씬에서 오버라이드해서 사용하는 에러제어 함수입니다.
		switch(errorCode) {
		// Codes -10002 and 0 get their own handling. Code 0 is only logged, while every other code
		// is shown to the user with the scene name and the code.
		case -10002:
			//스타크레딧 부족
			UIManager.Instance.ShowInstantMessage("[ff0079]스타크레딧[-]이 부족합니다.", 3);
			break;
		case 0:
			GameManager.Instance.Log(Application.loadedLevelName + "Scene Error : fatal error! (" + "0" + ")");
			break;
		default:
			UIManager.Instance.ShowInstantMessage(Application.loadedLevelName + "Scene Error : error message (" + errorCode + ")", 2);
			break;
		}
	}


	public override void ProcessNetworkMessage(string order, SimpleJSON.JSONNode data) 
	{

		// With only a default case, the base class ignores every order, and scenes override this
		// to react to messages.
		switch(order) {
		default:
			break;
		}
	}

	public virtual void OnEndScene(string nextSceneName) 
	{
		//각 씬에서 오버라이드해서 사용하는 함수입니다.
		//씬 종료시 작동합니다.
		ResourceManager.Instance.ClearVertexPools();
		ResourceManager.Instance.UnloadBundleFiles();
		ResourceManager.Instance.ClearPooling();
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}



	void OnDestroy() {
		//씬 파괴시 작동합니다.

	}



	public void AddPopup(Popup _popup) {
		//씬마다 반드시 1개 이상 인스턴스 되어 있는 스크립트에서 _popup을 추가해줍니다.

		for (int i=0, max=popups.Count; i<max;i++) {

			if(popups[i]==_popup) {
				popups.RemoveAt(i);
				break;
			}
		}

		popups.Add(_popup);

		// Always true here, since the list now holds at least this popup.
		ShowPopupCallback (true);

		// Conditions are recorded only while this scene has pending tutorials, and the popup's
		// GameObject name becomes the "popup" condition.
		if (tutorialPlayList.Count > 0) {
			SetTutorialCondition("popup", _popup.name );		
		}

		// Opening any popup dismisses the advice currently shown.
		HideAdvice ();
	}

	public void RemovePopup(Popup _popup) {
		//씬마다 반드시 1개 이상 인스턴스 되어 있는 스크립트에서 _popup을 제거해줍니다.

		for (int i=0, max=popups.Count; i<max;i++) {
			
			if(popups[i]==_popup) {
				popups.RemoveAt(i);
				break;
			}
		}

		// Passes whether any popup is still open after the removal.
		ShowPopupCallback (popups.Count>0 )  ;

		if (tutorialPlayList.Count > 0) {
			// The "popup" condition falls back to the name of the new top popup, or to "none" when
			// the list is empty.
			if(popups.Count>0)
			SetTutorialCondition("popup", popups[popups.Count-1].name );		
			else 
			SetTutorialCondition("popup", "none" );		
		}
	}

	public virtual void ShowPopupCallback(bool _show) {
		//overrided

	}


	//튜토리얼을 초기화합니다.
	public void ResetTutorialAll() {
		// Writes 0 for every known tutorial. The running tutorialPlayList is unchanged until
		// InitTutorial rebuilds it.
		foreach( KeyValuePair<string, TutorialInfo> tutorial in GameManager.Instance.tutorialInfos) 
		{
			PlayerPrefs.SetInt("Tutorial_" + tutorial.Value.tutorial_name, 0 );
		}
		PlayerPrefs.Save();
	}

	public void ResetTutorial(string tutorial_name)
	{
		PlayerPrefs.SetInt("Tutorial_" + tutorial_name, 0);
		PlayerPrefs.Save();
	}



	public void InitTutorial(string scene) {
		// Starts from an empty list and hides any tutorial object still shown from before.
		tutorialPlayList.Clear();
		currentTutorialPlay = null;

		if (currentTutorialObject != null) {
			currentTutorialObject.SetActive(false);
			currentTutorialObject = null;
		}



		for(int i=0, max=GameManager.Instance.tutorialListInfos.Count; i<max; i++) {
			if(GameManager.Instance.tutorialListInfos[i].scene == scene) {

				int cleared = 0;
				string pref = "Tutorial_" + GameManager.Instance.tutorialListInfos[i].tutorial_name;
				// A missing key counts as 0, so a tutorial that was never recorded is treated as
				// not cleared.
				if(PlayerPrefs.HasKey(pref)) {
					cleared = PlayerPrefs.GetInt(pref);
				}
				

				// Example: if three tutorials belong to this scene and one has its flag set to 1,
				// the list ends up with two entries.
				if(cleared == 0) {
					TutorialPlay tp = new TutorialPlay();
					tp.tutorial_name = GameManager.Instance.tutorialListInfos[i].tutorial_name;
					tp.current_step = 1;
					tp.step_changed = true;
					tp.max_step = GameManager.Instance.tutorialListInfos[i].tutorialStepInfos.Count;
					tutorialPlayList.Add(tp);
				}
			}
		}
	}

	public bool GetTutorialAllCleared() {
		// True only when InitTutorial found nothing pending. Entries marked complete stay in the
		// list and still make this false.
		if (tutorialPlayList.Count > 0)
			return false;
	
		return true;
	}

	public bool GetTutorialCleared(string tutorialname) {
		// A name that is absent from the list, including a name that matches no tutorial, counts
		// as cleared.
		for(int i=0, max=tutorialPlayList.Count; i<max; i++) {
			if(tutorialPlayList[i].tutorial_name == tutorialname) {
				return false;
			}
		}

		return true;
	}

	public void SetTutorialCleared(string tutorialname, bool completenow = true) {
		// The flag is saved at once, but the list entry is only marked complete and is not
		// removed.
		PlayerPrefs.SetInt("Tutorial_" + tutorialname, 1 );
		PlayerPrefs.Save();

		if (completenow) {
			// Only the first entry with this name is marked.
			for (int i = 0, max = tutorialPlayList.Count; i < max; i++) {
				if (tutorialPlayList [i].tutorial_name == tutorialname) {

					tutorialPlayList [i].complete = true;
					break;
				}
			}
		}
	}


	public void SetTutorialAllCleared() {
		// Marks and saves every pending entry, with a single Save at the end.
		for (int i = 0, max = tutorialPlayList.Count; i < max; i++) {
			tutorialPlayList [i].complete = true;
			PlayerPrefs.SetInt("Tutorial_" + tutorialPlayList[i].tutorial_name, 1 );
		}

		PlayerPrefs.Save();
	}

	public string GetCurrentTutorial() {
		// Returns null unless a current tutorial exists and is flagged as playing.
		if (currentTutorialPlay == null || currentTutorialPlay.playing == false) {
			return null;
		}
		
		return currentTutorialPlay.tutorial_name;
	}



	#region 튜토리얼 관련 함수들
	public virtual void RefreshTutorial() {

	}

	
	public virtual void SetTutorialEvent(string eventname, GameObject objParent = null, int param = 0) {

	}

	public void AddTutorialTag(string tagName, GameObject objTag) {
		if (tutorialTags.ContainsKey (tagName)) {
			tutorialTags[tagName] = objTag;
			
		} else {
			
			tutorialTags.Add(tagName, objTag);
		}
	}

	public void SetTutorialCondition(string conditionName, string state) {
		if (tutorialConditions.ContainsKey (conditionName)) {
			tutorialConditions [conditionName] = state;
		} else {
			tutorialConditions.Add(conditionName, state);
		}
	}
	
	
	public GameObject ShowTutorialStep(string tutorialname, int substep_id, float bgAlpha, bool bgFadeIn, float preventClickTime, Transform parentTransform, 
	                                   bool useVisiblePosition, int minPosX, int minPosY, int maxPosX, int maxPosY	) {
		
		GameObject target_obj =null;


		// An unknown tutorial name or step id returns null and shows nothing.
		if (GameManager.Instance.tutorialInfos.ContainsKey (tutorialname)) {
			TutorialInfo tutorialInfo = GameManager.Instance.tutorialInfos [tutorialname];
		
			if (tutorialInfo.tutorialStepInfos.ContainsKey (substep_id)) {

				AdviceStepInfo tutorialStepInfo = tutorialInfo.tutorialStepInfos [substep_id];

				// The showtype string picks the popup prefab. An unrecognised value leaves
				// target_obj null, so nothing is initialised and ShowTutorialStepCallback is not
				// called.
				if(tutorialStepInfo.showtype  == "fullscreen") {	//튜토리얼 표시형태 "FULLSCREEN"
					target_obj = UIManager.Instance.GetInstantPanelPopup("UI", "TutorialFullscreenPopup", true);
				} else if(tutorialStepInfo.showtype  == "window_bottom") {	//튜토리얼 표시형태 "WINDOW_BOTTOM"
					target_obj = UIManager.Instance.GetInstantPanelPopup("UI", "TutorialWindowBottom", true);
				} else if(tutorialStepInfo.showtype  == "window_up") {	//튜토리얼 표시형태 "WINDOW_UP"
					target_obj = UIManager.Instance.GetInstantPanelPopup("UI", "TutorialWindowUp", true);
				} else if(tutorialStepInfo.showtype  == "window_right") {	//튜토리얼 표시형태 "WINDOW_RIGHT"
					target_obj = UIManager.Instance.GetInstantPanelPopup("UI", "TutorialWindowRight", true);
				} else if(tutorialStepInfo.showtype  == "window_left") {	//튜토리얼 표시형태 "WINDOW_LEFT"
					target_obj = UIManager.Instance.GetInstantPanelPopup("UI", "TutorialWindowLeft", true);
				} else if(tutorialStepInfo.showtype == "arrow_right") {	//튜토리얼 표시형태 "ARROW_RIGHT"
					target_obj = UIManager.Instance.GetInstantPanelPopup("UI", "TutorialArrowRight", true);
				} else if(tutorialStepInfo.showtype == "arrow_left") {	//튜토리얼 표시형태 "ARROW_LEFT"
					target_obj = UIManager.Instance.GetInstantPanelPopup("UI", "TutorialArrowLeft", true);
				} else if(tutorialStepInfo.showtype == "arrow_bottom") {	//튜토리얼 표시형태 "ARROW_BOTTOM"
					target_obj = UIManager.Instance.GetInstantPanelPopup("UI", "TutorialArrowBottom", true);
				} else if(tutorialStepInfo.showtype == "arrow_up") {	//튜토리얼 표시형태 "ARROW_UP"
					target_obj = UIManager.Instance.GetInstantPanelPopup("UI", "TutorialArrowUp", true);
				} else if(tutorialStepInfo.showtype  == "timer") {	//튜토리얼 표시형태 "TIMER"
					target_obj = UIManager.Instance.GetInstantPanelPopup("UI", "TutorialTimer", true);
				}

				// Only the fullscreen type uses bgAlpha, bgFadeIn and preventClickTime. Window and
				// arrow types use parentTransform, plus the min and max bounds when
				// useVisiblePosition is set, and the timer uses the step's showparam.
				if(target_obj != null) {
					if(tutorialStepInfo.showtype  == "fullscreen") {	//튜토리얼 표시형태 "FULLSCREEN"
						target_obj.SetActive(true);							//팝업 오브젝트 활성화
						target_obj.GetComponent<TutorialFullscreenPopup>().Init(tutorialname, substep_id, bgAlpha, bgFadeIn, preventClickTime);
					} else if(tutorialStepInfo.showtype == "window_bottom" ||
					          tutorialStepInfo.showtype == "window_up" ||
					          tutorialStepInfo.showtype == "window_right" ||
					          tutorialStepInfo.showtype == "window_left" ||
					          tutorialStepInfo.showtype == "arrow_bottom" ||
					          tutorialStepInfo.showtype == "arrow_up" ||
					          tutorialStepInfo.showtype == "arrow_right" ||
					          tutorialStepInfo.showtype == "arrow_left"
					          ) {	//튜토리얼 표시형태 WINDOW
						target_obj.SetActive(true);							//팝업 오브젝트 활성화
						target_obj.GetComponent<TutorialWindow>().Init(tutorialname, substep_id, parentTransform);
						if(useVisiblePosition)
							target_obj.GetComponent<TutorialWindow>().SetVisiblePosition(minPosX, minPosY, maxPosX, maxPosY);
					} else if(tutorialStepInfo.showtype  == "timer") {	//튜토리얼 표시형태 "TIMER"
						target_obj.SetActive(true);							//팝업 오브젝트 활성화
						target_obj.GetComponent<TutorialTimer>().Init(tutorialStepInfo.showparam);
					} 

					//각 씬에서 튜토리얼스텝이 Show된 시점에서 작동할 함수.
					ShowTutorialStepCallback(tutorialname, substep_id, tutorialStepInfo);
				}

			}
		}

		return target_obj;
	}

	public virtual void ShowTutorialStepCallback(string tutorialname, int substep_id, AdviceStepInfo tutorialStepInfo) {

	}
	#endregion 튜토리얼 관련 함수들

	//조언 보여주기

	public virtual void ShowNextAdvice() {
		// Moves on from the recorded step and reuses the saved parent transform; does nothing when
		// no advice is active.
		if (current_advice_name != null) {


			// Example: after step 2 this shows step 3. If step 3 is not defined, ShowAdviceStep
			// clears the state and the sequence ends.
			current_advice_step++;

			ShowAdviceStep (current_advice_name, current_advice_step, adviceParentTransform);
		}
	}

	//adviceInfo 기술된 조언들을 보여줍니다.
	public virtual void ShowAdviceStep(string advicename, int substep_id, Transform parentTransform = null) {

		// The previous advice is hidden and the state cleared before the lookup, so a failed
		// lookup leaves no advice active.
		current_advice_name = null;
		current_advice_step = 0;
		if (currentAdviceObject!=null) {
			currentAdviceObject.SetActive(false);
		}
		
		currentAdviceObject = null;
		adviceParentTransform = null;
		
		GameObject target_obj =null;

		
		if (GameManager.Instance.adviceInfos.ContainsKey (advicename)) {

			AdviceInfo adviceInfo = GameManager.Instance.adviceInfos [advicename];

			if (adviceInfo.adviceStepInfos.ContainsKey (substep_id)) {
				
				AdviceStepInfo adviceStepInfo = adviceInfo.adviceStepInfos [substep_id];
				
				// Advice supports only the "fullscreen" and "window_bottom" show types.
				if(adviceStepInfo.showtype  == "fullscreen") {	//조언 표시형태 "FULLSCREEN"
					target_obj = UIManager.Instance.GetInstantPanelPopup("UI", "AdviceFullscreenPopup", true);
				} else if(adviceStepInfo.showtype  == "window_bottom") {	//조언 표시형태 "WINDOW_BOTTOM"
					target_obj = UIManager.Instance.GetInstantPanelPopup("UI", "AdviceWindowBottom", true);
				} 
				
				if(target_obj != null) {
					if(adviceStepInfo.showtype  == "fullscreen") {	//조언 표시형태 "FULLSCREEN"
						target_obj.SetActive(true);							//팝업 오브젝트 활성화
						target_obj.GetComponent<AdviceFullscreenPopup>().Init(advicename, substep_id);
					} else if(adviceStepInfo.showtype  == "window_bottom") {	//조언 표시형태 WINDOW
						target_obj.SetActive(true);							//팝업 오브젝트 활성화
						target_obj.GetComponent<AdviceWindow>().Init(advicename, substep_id, parentTransform);
					} 
					
				}
				
				
				// The state is recorded whenever the step exists, even if no prefab matched and
				// target_obj is null, so ShowNextAdvice can still move past such a step.
				current_advice_name = advicename;
				current_advice_step = substep_id;
				currentAdviceObject = target_obj;
				adviceParentTransform = parentTransform;
				
				
			}
		}
		


		
		
		
	}

	/// <summary>
	/// Does the same reset as the start of ShowAdviceStep, and AddPopup calls it whenever a popup
	/// opens.
	/// </summary>
	public void HideAdvice() {
		current_advice_name = null;
		current_advice_step = 0;
		if (currentAdviceObject!=null) {
			currentAdviceObject.SetActive(false);
		}
		
		currentAdviceObject = null;
		adviceParentTransform = null;
	}


}

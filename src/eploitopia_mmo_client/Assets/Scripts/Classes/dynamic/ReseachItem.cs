/*
 * Draws one research node in the research tree and opens the research detail modal when tapped.
 * Init reads the player's level and completion time for researchId from UserInfo, builds a
 * research code from them, and uses the matching ResearchInfo to choose one of four looks: maxed,
 * in progress, researched, or not yet researched. OnClick reuses the level and complete_time
 * stored by Init to decide which tutorial events to raise, so Init must run first.
 */
using UnityEngine;

public class Item : MonoBehaviour {
    
    /// <summary>
    /// Key into GameManager.researchInfos, made of researchId times 100 plus a level.
    /// </summary>
    private int researchcode;

    /// <summary>
    /// Set in the inspector; selects which research this node shows.
    /// </summary>
    public int researchId;
    int level;
    int complete_time;

    PopupFullscreen parentFullPopup;
	
	public void Init (PopupFullscreen _parentFullPopup) {
		parentFullPopup = _parentFullPopup;
		
		UISprite sp = GetComponent<UISprite>();
		UIButton btn = GetComponent<UIButton>();
		UISprite spIcon = transform.Find ("Icon").GetComponent<UISprite>();
		UILabel lbName = transform.Find ("Name").GetComponent<UILabel>();
		UILabel lbNameDisabled = transform.Find ("NameDisabled").GetComponent<UILabel>();
		UILabel lbLevel = transform.Find ("Level").GetComponent<UILabel>();
		UISprite spResearching = transform.Find ("Researching").GetComponent<UISprite>();

        // A research absent from the player's data counts as level 0 with nothing in progress.
        if (GenericSingleton<UserInfo>.Instance.researchsData.ContainsKey(researchId)) {
			level = GenericSingleton<UserInfo>.Instance.researchsData[researchId].research_level;
			complete_time = GenericSingleton<UserInfo>.Instance.researchsData[researchId].complete_time;
		} else {
			level = 0;
			complete_time = 0;
		}
		
		// Unresearched nodes look up level 1 so a name and max level are still available;
		// researchId 12 at level 3 gives code 1203, and at level 0 gives 1201.
		if (level > 0) {
			researchcode = researchId * 100 + level;
		} else {
			researchcode = researchId * 100 + 1;
		}
		
		// With no ResearchInfo for the code, the node's sprites and labels stay as they were.
		if (GameManager.Instance.researchInfos.ContainsKey (researchcode)) {
			ResearchInfo researchInfo = GameManager.Instance.researchInfos[researchcode];
			
			ResourceManager.Instance.SetSpriteAtlas ("ResearchIconAtlas", spIcon, false);

			// Branch order matters: a maxed research shows as maxed even if complete_time is set,
			// and in progress is checked before plain researched.
			if (researchInfo.maxlevel == level) { //MaxLevel. Enabled
				sp.spriteName = "lab_popup_study3";
				btn.normalSprite = "lab_popup_study3";
				spIcon.spriteName = researchId + "_S";
				spIcon.color = Color.white;

				lbName.gameObject.SetActive(true);
                lbName.text = researchInfo.name + " Lv." + level;
				lbNameDisabled.gameObject.SetActive(false);
				lbNameDisabled.text = researchInfo.name;
				spResearching.gameObject.SetActive(false);
				lbLevel.text = level.ToString();
			} else if (complete_time > 0) { //Researching. Enabled 
				sp.spriteName = "lab_popup_study1";
				btn.normalSprite = "lab_popup_study1";
				spIcon.spriteName = researchId + "_S";
				spIcon.color = Color.white;

				lbName.gameObject.SetActive(true);
                lbName.text = researchInfo.name + " Lv." + level;
				lbNameDisabled.gameObject.SetActive(false);
				lbNameDisabled.text = researchInfo.name;
				spResearching.gameObject.SetActive(true);
				lbLevel.text = level.ToString();
			} else if (level > 0) { //ReseachDone. Enabled 
				sp.spriteName = "lab_popup_study1";
				btn.normalSprite = "lab_popup_study1";
				spIcon.spriteName = researchId + "_S";
				spIcon.color = Color.white;

				lbName.gameObject.SetActive(true);
                lbName.text = researchInfo.name + " Lv." + level;
				lbNameDisabled.gameObject.SetActive(false);
				lbNameDisabled.text = researchInfo.name;
				spResearching.gameObject.SetActive(false);
				lbLevel.text = level.ToString();
			} else { //Not researched. Disabled
				sp.spriteName = "lab_popup_study2";
				btn.normalSprite = "lab_popup_study2";
				spIcon.spriteName = researchId + "_S";
				spIcon.color = Color.gray;

				lbName.gameObject.SetActive(false);
				lbName.text = researchInfo.name;
				lbNameDisabled.gameObject.SetActive(true);
				lbNameDisabled.text = researchInfo.name;
				spResearching.gameObject.SetActive(false);
				lbLevel.text = string.Empty;
			}
		}
	}

    void OnClick() {
		GameObject go = UIManager.Instance.GetInstantPanelPopup("UI", "PopupResearchItemResearchModal", true);
		if (go != null) {
			go.GetComponent<PopupResearchItemResearchModal>().Init(parentFullPopup, researchId);
			go.SetActive(true);
		}
        
        // Every tap reports the selected researchId to the tutorial; clickresearch is raised only
        // for nodes that are researched or in progress.
        UIManager.Instance.sceneBase.SetTutorialEvent("selecresearchitem", null, researchId);
        if (level > 0 || complete_time > 0) {
            UIManager.Instance.sceneBase.SetTutorialEvent("clickresearch", null, 0);
        }
    }
}

/*
 * Shows one prerequisite slot for a research. Init decodes a research code into a research id and
 * required level, compares that with the player's level from UserInfo, styles the slot as met or
 * unmet, and returns whether it is met so the caller can combine slots. A code of zero or less
 * shows an empty slot that counts as met. Tapping a filled slot opens the detail modal for that
 * prerequisite.
 */
using UnityEngine;

public class RequiredItemSlot : MonoBehaviour {
	public int slotIndex;
	public UISprite spBg;
    public UIButton btnBg;
	public UISprite iconSprite;
	public UISprite coverSprite;
	public UILabel nameLabel;
	public UILabel levelLabel;
	public UILabel lbSlot;

	bool satisfied;
	int research_id;
	int research_level;
	int user_research_level;
	PopupFullscreen parentFullPopup;
	
	public bool Init(PopupFullscreen _parentFullPopup, int research_code) {
		parentFullPopup = _parentFullPopup;
		
		// Everything is reset on each call so a reused slot keeps nothing from its previous code.
		satisfied = true;
		research_id = 0;
		research_level = 0;
		user_research_level = 0;
		
		if (research_code > 0) {
			iconSprite.gameObject.SetActive(true);
			coverSprite.gameObject.SetActive(true);
			nameLabel.gameObject.SetActive(true);
			levelLabel.gameObject.SetActive(true);
			lbSlot.gameObject.SetActive(false);
			
			// The last two decimal digits are the level: code 1203 decodes to research 12 at
			// required level 3.
			research_id = research_code / 100;
			research_level = research_code % 100;
			
        	// A research the player has not started counts as level 0, so any required level of 1
        	// or more is unmet.
        	if (GenericSingleton<UserInfo>.Instance.researchsData.ContainsKey(research_id)) {
				user_research_level = GenericSingleton<UserInfo>.Instance.researchsData[research_id].research_level;
			}
			
			// The name stays null when the exact code has no ResearchInfo, and the label is then
			// given null.
			string name = null;
			if (GameManager.Instance.researchInfos.ContainsKey(research_code)) {
				name = GameManager.Instance.researchInfos[research_code].name;
			}

			// Met when the player's level is at least the required level; the two branches differ
			// only in sprites, outline color and the returned flag.
			if (user_research_level >= research_level) {
				spBg.spriteName = "pop_basic_lab_studyn1";
                btnBg.normalSprite = "pop_basic_lab_studyn1";
                btnBg.hoverSprite = "pop_basic_lab_studyn2";
                btnBg.pressedSprite = "pop_basic_lab_studyn2";
                iconSprite.spriteName = research_id + "_S";
				coverSprite.spriteName = "pop_basic_lab_studyn3";
				nameLabel.text = name;
				nameLabel.effectColor = new Color32 (19, 81, 100, 255);
				levelLabel.text = research_level.ToString();
				satisfied = true;
			} else {
				spBg.spriteName = "pop_basic_lab_studyx1";
                btnBg.normalSprite = "pop_basic_lab_studyx1";
                btnBg.hoverSprite = "pop_basic_lab_studyx2";
                btnBg.pressedSprite = "pop_basic_lab_studyx2";
                iconSprite.spriteName = research_id + "_S";
				coverSprite.spriteName = "pop_basic_lab_studyx3";
				nameLabel.text = name;
				nameLabel.effectColor = new Color32 (111, 20, 41, 255);
				levelLabel.text = research_level.ToString();
				satisfied = false;
			}
			
			ResourceManager.Instance.SetSpriteAtlas ("ResearchIconAtlas", iconSprite, false);
		} else {
			iconSprite.gameObject.SetActive(false);
			coverSprite.gameObject.SetActive(false);
			nameLabel.gameObject.SetActive(false);
			levelLabel.gameObject.SetActive(false);
			lbSlot.gameObject.SetActive(true);
			
			spBg.spriteName = "pop_basic_lab_studyn1";
            btnBg.normalSprite = "pop_basic_lab_studyn1";
            btnBg.hoverSprite = "pop_basic_lab_studyn2";
            btnBg.pressedSprite = "pop_basic_lab_studyn2";
        }
		
		return satisfied;
    }
    
    public void OnSlotClick() {
		GameObject go = UIManager.Instance.GetInstantPanelPopup("UI", "PopupResearchItemResearchModal", true);
		// Empty slots keep research_id 0, so tapping them opens nothing, although the popup is
		// requested before the id check.
		if (go != null && research_id > 0) {
			go.GetComponent<PopupResearchItemResearchModal>().Init(parentFullPopup, research_id);
			go.SetActive(true);
		}
	}
}

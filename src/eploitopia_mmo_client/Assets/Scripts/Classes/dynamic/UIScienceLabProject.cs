/*
 * Drives one research queue slot in the science lab view. Init takes the research id, current
 * level and completion timestamp, picks the research code to look up, and shows the slot as busy,
 * idle or locked against the player's queue size. Update, at most once per second, recomputes the
 * time left from completedate, refreshes the timer and progress bar, and on reaching zero requests
 * fresh research data once and shows a completion message. Tapping an unlocked slot that holds a
 * research opens its detail modal.
 */
using UnityEngine;

public class ResearchProject : MonoBehaviour {
    /// <summary>
    /// Slot number starting at 1; the slot is locked when it exceeds UserInfo.research_queue_max.
    /// </summary>
    public int queueid = 1;
    private PopupFullscreen parentFullPopup;

    int research_id;
    int research_level;
    public int complete_time;
    public System.DateTime completedate;
    int total_time;
    private int researchcode;
    bool isDisabled;

	public UISprite projectBg;
	public UILabel nameLabel;
	public UISprite gaugeBg;
	public UISprite gaugeBar;
	public UILabel timerLabel;
	public UILabel numberLabel;
	public UISprite icon;
	public UILabel levelLabel;

	/// <summary>
	/// Guards the one-time data request after completion; Init resets it.
	/// </summary>
	bool refresh_called = false;
	float lastupdatetime = 0;
	
	public void Init(PopupFullscreen _parentFullPopup, int _research_id, int _research_level, int _complete_time) {
		parentFullPopup = _parentFullPopup;
		
		research_id = _research_id;
		research_level = _research_level;
		complete_time = _complete_time;

		completedate = GameUtils.ToDateTime (_complete_time);

		// While researching, the target is the next level: research 12 at level 3 in progress
		// looks up 1204, and idle looks up 1203.
		if (complete_time > 0) {
			researchcode = _research_id * 100 + _research_level + 1;
		} else {
			researchcode = _research_id * 100 + _research_level;
		}
		
		refresh_called = false;
		lastupdatetime = 0;

		if (GameManager.Instance.researchInfos.ContainsKey (researchcode)) {
			ResearchInfo researchInfo = GameManager.Instance.researchInfos[researchcode];
            // Duration after the player's reduction percentage: 3600 s with a reduction of 25
            // gives 3600 * 75 * 0.01 = 2700 s. If the code is missing, total_time keeps its
            // previous value, which is 0 on a new slot and stops gauge updates.
            total_time = Mathf.RoundToInt(researchInfo.time * (100f - GenericSingleton<UserInfo>.Instance.reduce_research_time) * 0.01f);
			nameLabel.text = researchInfo.name;
		}
		
		if (GenericSingleton<UserInfo>.Instance.research_queue_max >= queueid) {
			if (complete_time > 0) {
				projectBg.spriteName = "lab_project2";
				numberLabel.gameObject.SetActive(false);
				icon.gameObject.SetActive(true);
				icon.spriteName = research_id + "_S";
				levelLabel.gameObject.SetActive(true);
				levelLabel.text = (research_level + 1).ToString();
				gaugeBg.gameObject.SetActive(true);
				timerLabel.gameObject.SetActive(true);
				nameLabel.gameObject.SetActive(true);
				ResourceManager.Instance.SetSpriteAtlas ("ResearchIconAtlas", icon, false);
			} else {
				projectBg.spriteName = "lab_project1";
				numberLabel.gameObject.SetActive(true);
				icon.gameObject.SetActive(false);
				levelLabel.gameObject.SetActive(false);
				gaugeBg.gameObject.SetActive(false);
				timerLabel.gameObject.SetActive(false);
				nameLabel.gameObject.SetActive(false);
			}
			isDisabled = false;
		} else {
			projectBg.spriteName = "lab_project4";
			numberLabel.gameObject.SetActive(false);
			icon.gameObject.SetActive(false);
			levelLabel.gameObject.SetActive(false);
			gaugeBg.gameObject.SetActive(false);
			timerLabel.gameObject.SetActive(false);
			nameLabel.gameObject.SetActive(false);
			isDisabled = true;
		}
    }
	
	public int GetResearchId() {
		return research_id;
	}

    void Update() {
		if (complete_time > 0) {
			// A lastupdatetime of 0 forces an immediate first update after Init; after that it
			// runs once per second.
			if (lastupdatetime == 0f || lastupdatetime + 1f <= Time.time) {
				lastupdatetime = Time.time;
				
				// Uses the local clock and truncates to whole seconds; it goes negative once
				// completedate has passed and is then clamped to 0.
				int remain_time = (int)(completedate - System.DateTime.Now).TotalSeconds;
                if (remain_time < 0) {
                    remain_time = 0;
					
					if (!refresh_called) {
						refresh_called = true;
						
						// The request and message are skipped in visit mode or when
						// showMessageMode is off, yet refresh_called is still set, so nothing is
						// retried until the next Init.
						if (!GameManager.Instance.isVisitMode && GameManager.Instance.showMessageMode) {
							NetworkManager.Instance.SendPacketToGameServer(parentFullPopup, "get_research_data", null, true);
							if (GameManager.Instance.researchInfos.ContainsKey(researchcode)) {
								UIManager.Instance.ShowInstantMessage(string.Format("[00ff79]{0} 레벨{1}[-] 연구 완료", GameManager.Instance.researchInfos[researchcode].name, research_level + 1), 2);
							}
						}
					}
				}
				
                if (timerLabel != null) {
                    timerLabel.text = GameUtils.SecondsToTimeString(remain_time, false);
                }
				if (gaugeBar != null && total_time > 0) {
					// The gauge fills as time runs out: 2700 s total with 675 s left gives a scale
					// of 1 - 0.25 = 0.75.
					gaugeBar.transform.localScale = new Vector3(1.0f - ((float)remain_time / (float)total_time), 1f, 1f);
				}
			}
		}
	}
	
	public void OnClick() {
		// Locked slots and slots with research_id 0 ignore taps.
		if (!isDisabled && research_id > 0) {
			GameObject go = UIManager.Instance.GetInstantPanelPopup("UI", "PopupResearchItemResearchModal", true);
			if (go != null) {
				go.GetComponent<PopupResearchItemResearchModal>().Init(parentFullPopup, research_id);
				go.SetActive(true);
			}
		}
    }
}

/*
 * Shows a connector between research nodes as enabled when the player has level 1 or more of
 * parentResearchId and as disabled otherwise; Init expects child objects named Enabled and
 * Disabled.
 */
using UnityEngine;

public class ItemRelation : MonoBehaviour {
    public int parentResearchId;

	void Start () {
	}
	
	void Update () {
	}

	public void Init() {
		Transform trEnabled = transform.Find ("Enabled");
		Transform trDisabled = transform.Find ("Disabled");
		
        int parentlevel = 0;
        if (GenericSingleton<UserInfo>.Instance.researchsData.ContainsKey(parentResearchId)) {
			parentlevel = GenericSingleton<UserInfo>.Instance.researchsData[parentResearchId].research_level;
		}
		
		if (parentlevel > 0) {
			trEnabled.gameObject.SetActive(true);
			trDisabled.gameObject.SetActive(false);
		} else {
			trEnabled.gameObject.SetActive(false);
			trDisabled.gameObject.SetActive(true);
		}
	}

}

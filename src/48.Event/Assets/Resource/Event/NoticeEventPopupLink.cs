/*
 * Opens its URL on click, but ignores clicks that come within 0.8 seconds after Init arms it.
 */
using UnityEngine;

public class NoticeEventPopupLink : MonoBehaviour {
	public string url;

	float startTime;
	
	public void Init() {
		this.startTime = Time.time;
	}

	void OnClick() {
		if (this.startTime == 0 || this.startTime + 0.8f < Time.time)
			Application.OpenURL(this.url);
	}
}

/*
 * Shows a notice popup whose banner pack is created only after the "event" bundle has loaded; each
 * link inside the pack is then armed, inactive ones included. Closing sends the stored callback
 * name as a message to the parent, then destroys the popup.
 */
using UnityEngine;
using System.Collections;

public class NoticeEventPopup : MonoBehaviour {
	private GameObject objParent;
	private string callBackFunc;
	public UILabel lbNotice;
	public UIScrollView svContext;

	GameObject objNoticeEventPopupBannerPack;

	public void Init(GameObject _objParent, string _callBackFunc, string _notice) {
		this.objParent = _objParent;
		this.callBackFunc = _callBackFunc;
		this.lbNotice.text = _notice;

		StartCoroutine(LoadbundleData());
	}

	IEnumerator LoadbundleData(){
		yield return StartCoroutine(ResourceManager.Instance.CoLoadBundleFile("event"));

		// The pack is created only if none exists yet, and only after the bundle load above has
		// finished.
		if(objNoticeEventPopupBannerPack== null) {
			objNoticeEventPopupBannerPack = ResourceManager.Instance.CreateObject("Event","NoticeEventPopupBannerPack", svContext.gameObject);
		}

		if(objNoticeEventPopupBannerPack != null) {
			NoticeEventPopupLink[] noticeEventPopupLinks = objNoticeEventPopupBannerPack.GetComponentsInChildren<NoticeEventPopupLink>(true);
			
			for(int i = 0, imax = noticeEventPopupLinks.Length; i < imax; i++) {
				noticeEventPopupLinks[i].Init();
			}
		}
	}

	public void OnClickClose() {
		// The message is sent only when both a parent and a callback name were given; the popup is
		// destroyed either way.
		if (this.objParent != null && this.callBackFunc != null)
			this.objParent.SendMessage(this.callBackFunc);

		Destroy(this.gameObject);
	}
}

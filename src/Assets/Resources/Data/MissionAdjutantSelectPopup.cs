/*
 * Fills the scroll view with one item per adjutant the user owns. Existing item slots are reused
 * in order, extra ones are created once they run out, and the scroll position is then reset. A
 * selection is forwarded to the mission modal at most once, since only Init clears the
 * network-wait flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionAdjutantSelectPopup : MonoBehaviour {
	private PopupMissionPlayModal popupMissionPlayModal;
	private bool wait_for_network;

	//------------------------------------------------------------------------------------
	// public 함수
	//------------------------------------------------------------------------------------
	public void Init(PopupMissionPlayModal _popupMissionPlayModal) {
		this.popupMissionPlayModal = _popupMissionPlayModal;
		this.wait_for_network = false;

		Transform tr = transform.Find("ScrollView");
		if (tr != null) {
			// 리스트 채우기
			MissionAdjutantSelectItem[] MissionAdjutantSelectItems = tr.GetComponentsInChildren<MissionAdjutantSelectItem>(true);

			int i = 0;
			// Items take their index from dictionary enumeration order. Existing slots beyond the
			// adjutant count are not touched and keep their old contents.
			foreach (KeyValuePair<int,UserAdjutantData> item in GenericSingleton<UserInfo>.Instance.adjutantsData ) {
				if (i < MissionAdjutantSelectItems.Length) {
					// 부대인벤 칸수 만큼 돌린다
					MissionAdjutantSelectItems[i].Init(i, item.Value.adjutantid);
				} else {
					// 부대인벤 칸수가 넘어서면 칸을 추가한다
					GameObject objMissionAdjutantSelectItem = ResourceManager.Instance.CreateObject("UI","MissionAdjutantSelectItem",tr.gameObject);
					objMissionAdjutantSelectItem.GetComponent<MissionAdjutantSelectItem>().Init(i, item.Value.adjutantid);
				}
				i++;
			}
			tr.GetComponent<UIScrollView>().ResetPosition();
		}
	}

	public void SelectAdjutant(int _adjutant_id) {
		if (wait_for_network == false) {
			wait_for_network = true;

			if (popupMissionPlayModal != null)
				popupMissionPlayModal.SelectAdjutant(_adjutant_id);
		}
	}
}

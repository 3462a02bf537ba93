// The start: what the prefab files of the friends, player info, ranking and fleet support popups hold beyond wired
// fields: item ids set in the prefab, the input behind a label, the panels of scroll views, children found by name.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GamePlayer
{
	public static partial class Boot
	{
		static readonly bool social = Values(new Dictionary<string, Action<GameObject>>
		{
			{ "FriendPopup", go =>
				{
					var p = go.GetComponent<FriendPopup>();
					p.sortOrderBox.item01.itemid = 1;
					p.sortOrderBox.item02.itemid = 2;
					p.lbSearchNickname.gameObject.AddComponent<UIInput>().label = p.lbSearchNickname;
				} },
			{ "PlayerInfoPopup", go => Child(go.GetComponent<PlayerInfoPopup>().svShipScrollView.gameObject, "dummyPaddingBg") },
			{ "RankPopup", go =>
				{
					var p = go.GetComponent<RankPopup>();
					var leagues = new[] { p.leaqueItem01, p.leaqueItem02, p.leaqueItem03, p.leaqueItem04, p.leaqueItem05, p.leaqueItem06 };
					for (int i = 0; i < leagues.Length; i++) leagues[i].league_id = i + 1;
					foreach (var sv in new[] { p.svRankAccumScrollView, p.svRankScrollView, p.svRewardScrollView, p.svEmpireRankScrollView })
						sv.gameObject.AddComponent<UIPanel>();
				} },
			{ "RankPopupPlayerAccumItem", go => { var item = go.GetComponent<RankPopupPlayerItem>(); item.inputIntro.mInput.label = item.lbIntro; } },
			{ "PopupSupportSelectShipModal", go =>
				{
					var m = go.GetComponent<PopupSupportSelectShipModal>();
					var items = new[] { m.shipItem01, m.shipItem02, m.shipItem03, m.shipItem04, m.shipItem05, m.shipItem06, m.shipItem07, m.shipItem08, m.shipItem09, m.shipItem10 };
					for (int i = 0; i < items.Length; i++) items[i].shipid = 101 + i;
				} },
		});
	}
}

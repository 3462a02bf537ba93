// The start's prefab values for the empire popups (PopupEmpireChat, PopupEmpireMarkSetupModal, PopupEmpireManage):
// what their prefab files hold beyond wired fields (tab buttons, scroll views found by name, a clip size, input lengths).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GamePlayer
{
	public static partial class Boot
	{
		static readonly bool Empire = Values(new Dictionary<string, Action<GameObject>>
		{
			{ "PopupEmpireChat", go =>
				{
					var p = go.GetComponent<PopupEmpireChat>();
					p.scrollViewMessage.gameObject.AddComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, 900f, 360f);
					p.inputLabelCreatePageEmpireIntroduce.maxLength = 60;
					p.inputLabelChat.minLength = 1;
					p.inputLabelChat.maxLength = 100;
					p.inputEmpireNotice.maxLength = 100;
				} },
			{ "PopupEmpireMarkSetupModal", go =>
				{
					Transform context = go.GetComponent<PopupEmpireMarkSetupModal>().trContext;
					EmpireTabButtons(Child(context.gameObject, "TabButtonGroup"), go, "마크", "도형 색", "문양 색");
					Child(context.gameObject, "MarkScrollView").AddComponent<UIScrollView>();
					Child(context.gameObject, "ColorScrollView").AddComponent<UIScrollView>();
				} },
			{ "PopupEmpireManage", go => EmpireTabButtons(Child(go.GetComponent<PopupEmpireManage>().trContext.gameObject, "TabButtonGroup"), go,
				"제국 정보", "제국원", "가입 신청") },
		});

		// A tab group: buttons Tab1.. (eventid 1..) with a Label, telling the popup SelectTabButton(eventid).
		static void EmpireTabButtons(GameObject group, GameObject receiver, params string[] labels)
		{
			for (int i = 0; i < labels.Length; i++)
			{
				GameObject tab = Child(group, "Tab" + (i + 1));
				tab.AddComponent<UIButton>();
				Child(tab, "Label").AddComponent<UILabel>();
				TabButton t = tab.AddComponent<TabButton>();
				t.eventid = i + 1;
				t.eventReceiver = receiver;
				t.labelString = labels[i];
				t.isSelected = i == 0;
			}
		}
	}
}

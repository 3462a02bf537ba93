// The start: what the settings popup's prefab file holds beyond wired fields: its three tab pages (account, options,
// sound) with their buttons and labels inside, and the tab buttons that switch them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GamePlayer
{
	public static partial class Boot
	{
		static readonly bool Settings = Values(new Dictionary<string, Action<GameObject>>
		{
			{ "SettingPopup", go =>
				{
					SettingPopup p = go.GetComponent<SettingPopup>();
					Page(p.objTabPage1, p.lbBtnNotice, p.lbBtnCafe, p.btnCoupon, p.lbBtnCoupon, p.lbBtnQuery, p.btnClearTutorial, p.lbBtnClearTutorial,
						p.lbBtnContract, p.lbBtnRevoke, p.btnGoogle, p.lbBtnGoogle, p.btnGoogleLogout, p.lbBtnGoogleLogout, p.lbAccountDesc,
						p.lbVersion, p.lbVersionLabel, p.lbMemberNo, p.lbMemberNoLabel);
					Page(p.objTabPage2, p.spOptionAutoFocus, p.lbOptionAutoFocus, p.spOptionShowShipTrail, p.lbOptionShowShipTrail,
						p.spOptionSaveAutoBattle, p.lbOptionSaveAutoBattle);
					Page(p.objTabPage3, p.spOptionBgmOn, p.lbOptionBgmOn, p.spOptionEffectOn, p.lbOptionEffectOn);
					GameObject tabs = Child(go, "Tabs");
					string[] names = { "계정", "옵션", "사운드" };
					for (int i = 1; i <= names.Length; i++)
					{
						GameObject tab = Child(tabs, "Tab" + i);
						tab.AddComponent<UIButton>();
						Child(tab, "Label").AddComponent<UILabel>();
						TabButton t = tab.AddComponent<TabButton>();
						t.labelString = names[i - 1];
						t.eventReceiver = go;
						t.eventid = i;
					}
				} },
		});

		// The page's widgets go inside it.
		static void Page(GameObject page, params Component[] widgets)
		{
			foreach (Component w in widgets) w.transform.parent = page.transform;
		}
	}
}

// The start: what the mission and explore popups' prefab files hold beyond wired fields: the explore categories with
// their explore ids (in the category scroll view of the context), the stages' scroll space, each explore's stage
// buttons with their stage ids, the collider of the space around the stage popup, and the lists that the mission
// panels and the adjutant selection find by name.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GamePlayer
{
	public static partial class Boot
	{
		static readonly bool missions = Values(MissionValues());

		static Dictionary<string, Action<GameObject>> MissionValues()
		{
			var v = new Dictionary<string, Action<GameObject>>
			{
				{ "PopupExplore", go =>
					{
						PopupExplore p = go.GetComponent<PopupExplore>();
						p.svCategory.transform.parent = p.trContext;
						foreach (int id in new[] { 1000, 2000, 9000 })
						{
							PopupExploreCategory c = Child(p.svCategory.gameObject, "Explore" + id).AddComponent<PopupExploreCategory>();
							c.exploreid = id;
							EngineHost.FillWiredFields(c, 2);
						}
						GameObject space = Child(p.objStages, "ScrollSpace");
						space.AddComponent<UIPanel>();
						space.AddComponent<UIScrollView>();
						Child(go, "DummyCollider").AddComponent<ExploreDummyCollider>().popupExplore = p;
					} },
				{ "PopupMissionPanel", go => Child(go, "RequiredShips") },
				{ "MissionAdjutantSelectPopup", go => Child(go, "ScrollView").AddComponent<UIScrollView>() },
			};
			foreach (int id in new[] { 1000, 2000, 9000 })
				v["ExploreStages" + id] = go =>
				{
					for (int stage = 1; stage <= 3; stage++)
					{
						ExploreStage s = Child(go, string.Format("Stage{0:00}", stage)).AddComponent<ExploreStage>();
						s.stageid = stage;
						s.transform.localPosition = new Vector3(400 * stage, 0, 0);
						EngineHost.FillWiredFields(s, 2);
					}
				};
			return v;
		}
	}
}

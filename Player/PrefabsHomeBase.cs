// The start: what the home base's prefab files hold beyond wired fields (units and their sprites, shared with the
// battle scene, the base's background and HUD): children that the code finds by name, atlases, unit ids.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GamePlayer
{
	public static partial class Boot
	{
		static readonly bool homeBase = Values(HomeBaseValues());

		static Dictionary<string, Action<GameObject>> HomeBaseValues()
		{
			var v = new Dictionary<string, Action<GameObject>>
			{
				{ "SpriteUnitCore", go => SpriteUnit(go, 1001) },
				{ "SpriteUnitController", go => SpriteUnit(go, 303) },
				{ "SpriteUnitDebris", go => SpriteUnit(go, 9997) },
				{ "SpriteUnitEtcForceField", go => SpriteUnit(go, 302) },
				{ "SpriteUnitEtcMine", go => SpriteUnit(go, 301) },
				{ "SpriteUnitWarpGate", go => SpriteUnit(go, 1004) },
				{ "DefenseSpaceObjectDebris", go => { foreach (string r in new[] { "Res1", "Res2", "Res3" }) Child(Child(go, r), "Label").AddComponent<UILabel>(); } },
				{ "DefenseSpaceObjectShips", go => Child(go, "PositionCircle") },
				{ "DefenseUI", DefenseUI },
				{ "StoragePopup", go => Child(go.GetComponent<StoragePopup>().scrollView.gameObject, "dummyPaddingBg") },
				{ "DefenseBuilderUnit", BuilderUnit }, { "DefenseBuilderUnitBig", BuilderUnit }, { "DefenseBuilderUnitCore", BuilderUnit },
			};
			for (int id = 100; id < 1100; id++)
			{
				int unitid = id;
				foreach (string p in new[] { "SpriteUnitShip", "SpriteUnitSatellite", "SpriteUnitEtcTradeCenter", "SpriteUnitCoreBuilding" })
					v[p + id] = go => SpriteUnit(go, unitid);
				v["SpriteUnitShip" + id + "_hired"] = go => SpriteUnit(go, unitid);
				v["SpriteUnitShip" + id + "_lora"] = go => SpriteUnit(go, unitid);
				v["DefenseBuilderUnitCoreBuilding" + id] = BuilderUnit;
			}
			return v;
		}

		// The HUD: the gauges' labels and bars, the bottom buttons under their anchor.
		static void DefenseUI(GameObject go)
		{
			DefenseUI ui = go.GetComponent<DefenseUI>();
			foreach (Component gauge in new Component[] { ui.playerEnergy, ui.playerCrystal, ui.playerGas, ui.playerAntimatter })
			{
				Child(gauge.gameObject, "Label").AddComponent<UILabel>();
				Child(gauge.gameObject, "GaugeBar").AddComponent<UISprite>();
			}
			Child(ui.playerEnergy.gameObject, "Time").AddComponent<UILabel>();
			foreach (string button in new[] { "InformationBtn", "UpgradeBtn", "RemoveBtn", "CompleteNowBtn", "CancelBtn", "OrganizaionBtn", "GatherBtn", "GatherAllBtn",
				"PlanetBtn", "ShipyardBtn", "ResearchBtn", "SupportBtn", "MissionBtn", "ExploreBtn", "SaveBtn", "StorageBtn", "FlagshipBtn" })
				Child(ui.bottomButtons.trAnchor.gameObject, button).AddComponent<UIButton>();
		}

		// A construction robot with its sparks.
		static void BuilderUnit(GameObject go)
		{
			go.GetComponent<DefenseBuilderUnit>().spSparks = new[] { Child(go, "Spark1").AddComponent<UISprite>(), Child(go, "Spark2").AddComponent<UISprite>() };
		}

		// A unit's sprite: its id, the Scaler with its target points (and an armed unit's weapon with its fire points, a
		// ship's trail point, a trade centre's resource boxes), the HP/RP gauges, and an atlas on every sprite.
		static void SpriteUnit(GameObject go, int unitid)
		{
			SpriteUnit unit = go.GetComponent<SpriteUnit>();
			unit.unitid = unitid;
			GameObject scaler = Child(go, "Scaler");
			Child(scaler, "TargetPointMin").transform.localPosition = new Vector3(-10, -10, 0);
			Child(scaler, "TargetPointMax").transform.localPosition = new Vector3(10, 10, 0);
			if (unit is SpriteUnitShip || unit is SpriteUnitSatellite || unit is SpriteUnitCore)
			{
				go.AddComponent<WeaponController>();
				Child(Child(scaler, "FirePointPivot0"), "Point");
			}
			if (unit is SpriteUnitShip)
			{
				Child(Child(scaler, "FirePointPivot1"), "Point");
				Child(Child(scaler, "TrailPointPivot"), "WarpTrailPoint");
			}
			if (unit is SpriteUnitEtcTradeCenter)
				for (int i = 1; i <= 10; i++) Child(scaler, string.Format("ResourceBox{0:00}", i)).AddComponent<UISprite>();
			foreach (string bar in new[] { "HP", "RP" })
			{
				GameObject gauge = Child(go, bar);
				gauge.AddComponent<UISprite>();
				Child(gauge, "Gauge").AddComponent<UISprite>();
			}
			UIAtlas atlas = Child(go, "Atlas").AddComponent<UIAtlas>();
			foreach (UISprite s in go.GetComponentsInChildren<UISprite>(true)) if (s.atlas == null) s.atlas = atlas;
		}
	}
}

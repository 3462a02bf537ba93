// The start's prefab values for the attack entry, the Play scene and the battle result: the children, components and
// values those prefab files hold beyond wired fields (only what the game's code reads).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GamePlayer
{
	public static partial class Boot
	{
		/// <summary>
		/// The bool exists only so that BattleValues runs while Boot's static fields are
		/// initialized; Values merges the table into prefabValues, which Start later copies into
		/// EngineHost.PrefabValues.
		/// </summary>
		static readonly bool battle = Values(BattleValues());

		static Dictionary<string, Action<GameObject>> BattleValues()
		{
			// Keys are prefab names, and each action adds to an instance of that prefab what its
			// file holds beyond wired fields.
			var v = new Dictionary<string, Action<GameObject>>
			{
				{ "AttackEntrySpaceFormationLink", go =>
					{
						AttackEntrySpaceFormationLink link = go.GetComponent<AttackEntrySpaceFormationLink>();
						Unwire(link.emptySlot1); Unwire(link.emptySlot2);
						link.emptySlot1 = link.emptySlot2 = null;
						// Scaler sits between the link and LineToTarget, so LineToTarget is a
						// grandchild of the link.
						Child(Child(go, "Scaler"), "LineToTarget");
					} },
				{ "AttackEntryFreeShips", go =>
					{
						// This builds ten free ships with shipid 101 to 110, for example
						// FreeShip105 with shipid 105. Each has sprites Ship, ShipGray and
						// LevelIcon, and labels Count and Empty.
						for (int id = 101; id <= 110; id++)
						{
							GameObject ship = Child(go, "FreeShip" + id);
							ship.AddComponent<AttackEntryFreeShip>().shipid = id;
							ship.AddComponent<UIButton>();
							ship.AddComponent<AutoRepeatButton>();
							foreach (string s in new[] { "Ship", "ShipGray", "LevelIcon" }) Child(ship, s).AddComponent<UISprite>();
							foreach (string l in new[] { "Count", "Empty" }) Child(ship, l).AddComponent<UILabel>();
						}
					} },
				{ "AttackEntryAdjutantSelectPopup", go => Child(go, "ScrollView").AddComponent<UIScrollView>() },
				{ "FormationRegistryPopup", go =>
					{
						// The children go under the popup's trContext object, not under the popup
						// root.
						GameObject context = go.GetComponent<FormationRegistryPopup>().trContext.gameObject;
						Child(context, "TabButtonGroup");
						GameObject list = Child(context, "FormationScrollView");
						list.AddComponent<UIScrollView>();
						Child(list, "dummyPaddingBg");
						Child(Child(context, "TitleLabel"), "Count").AddComponent<UILabel>();
					} },
				{ "PlayUI", go =>
					{
						// The wired skill panel object is renamed, and a SkillContainer child is
						// added beneath it.
						GameObject skills = go.GetComponent<PlayUI>().playUISkillPanel.gameObject;
						skills.name = "SkillPanel";
						Child(skills, "SkillContainer");
					} },
				{ "PlaySpaceFormationController", go =>
					{
						go.AddComponent<UIDragScrollView>();
						GameObject scaler = Child(go, "Scaler");
						foreach (string s in new[] { "LineToTarget", "Circle1", "Circle2", "CircleDeactive" }) Child(scaler, s).AddComponent<UISprite>();
					} },
				{ "PlaySpaceFormationLink", go =>
					{
						// This repeats the attack entry link's pattern for the two space objects
						// that the battle link joins.
						PlaySpaceFormationLink link = go.GetComponent<PlaySpaceFormationLink>();
						Unwire(link.playSpaceObject1); Unwire(link.playSpaceObject2);
						link.playSpaceObject1 = link.playSpaceObject2 = null;
						Child(Child(go, "Scaler"), "LineToTarget");
					} },
				{ "SpaceSkillIconSet", go => { Child(go, "IconBg").AddComponent<UISprite>(); Child(go, "Icon").AddComponent<UISprite>(); } },
				{ "PlayResultPopup", go =>
					{
						// Each of the three resources, Crystal, Gas and Antimatter, gets its own
						// StealAmount, BonusAmount and TotalAmount labels, nine labels in all.
						Child(go, "AttackerShips");
						foreach (string l in new[] { "ResultLabel", "StealTotalLabel", "ReportLabel", "AttackerShipLabel" }) Child(go, l).AddComponent<UILabel>();
						foreach (string s in new[] { "Bg", "BigTitle" }) Child(go, s).AddComponent<UISprite>();
						GameObject confirm = Child(go, "Confirm");
						confirm.AddComponent<UISprite>(); confirm.AddComponent<UIButton>();
						GameObject tip = Child(go, "ToolTip");
						tip.AddComponent<UISprite>(); Child(tip, "Label").AddComponent<UILabel>();
						GameObject objective = Child(go, "ObjectiveBg");
						GameObject points = Child(objective, "Points");
						points.AddComponent<UILabel>(); Child(points, "Plus").AddComponent<UILabel>();
						foreach (string l in new[] { "Label", "Percent" }) Child(objective, l).AddComponent<UILabel>();
						foreach (string s in new[] { "Star1", "Star2", "Star3" }) Child(objective, s).AddComponent<UISprite>();
						foreach (string res in new[] { "Crystal", "Gas", "Antimatter" })
						{
							GameObject r = Child(go, res);
							foreach (string l in new[] { "StealAmount", "BonusAmount", "TotalAmount" }) Child(r, l).AddComponent<UILabel>();
						}
					} },
			};
			// The prefab table maps MultiMissileRocket to the MissileRocket component, so one
			// action serves both prefabs. The trail goes under the bullet's transform.
			foreach (string missile in new[] { "MissileRocket", "MultiMissileRocket" })
				v[missile] = go => Child(go.GetComponent<MissileRocket>().trBullet.gameObject, "Trail").AddComponent<Xft.XWeaponTrail>();
			// a unit's formation controller is given at run time (SetSubFormationController)
			foreach (string unit in new[] { "Ships", "Satellite", "Core", "CoreBuilding", "Controller", "Debris", "EtcForceField", "EtcMine", "EtcTradeCenter", "WarpGate" })
				v["PlaySpaceObject" + unit] = go => { PlaySpaceObject o = go.GetComponent<PlaySpaceObject>(); Unwire(o.playSpaceFormationController); o.playSpaceFormationController = null; };
			// a serialized list of a prefab is never null
			foreach (string skill in new[] { "Adjutant", "AntimatterLaser", "BasicWeapon", "Bomber", "Cannon", "EmpCruiser", "EmpSatellite", "Hacking", "Mine",
				"Nuclear", "PierceLaser", "Plasma", "Repair", "RepairEmergency", "Steal", "Stealth", "Tactical", "WarpGate" })
				v["SkillObject" + skill] = go => { SkillObject o = go.GetComponent<SkillObject>(); o.action_target_owner_types = new List<int>(); o.action_target_unit_nos = new List<int>(); };
			// When another file's table holds the same prefab name, whichever Values call runs
			// later replaces the earlier entry.
			return v;
		}

		// A component that the prefab does not wire (set at run time): its stand-in child goes.
		static void Unwire(Component c)
		{
			// A field the prefab left null has no child to remove.
			if (c == null) return;
			// The child is detached before Destroy, so it leaves the hierarchy at once, whenever
			// the destruction itself takes effect.
			c.transform.parent = null;
			UnityEngine.Object.Destroy(c.gameObject);
		}
	}
}

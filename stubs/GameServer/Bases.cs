// Stand-in for the game's servers: the starting bases (the new player's and the Rival's), the unit defaults, and the
// plain bookkeeping of resources and energy over time. Unit ids, levels and production follow unit.xml / map.xml rows
// when those files exist; the ids the client code tests for are the fallback.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public static class Bases
	{
		// Ids the client code itself tests for (DefenseScript): ships 101-199, satellites 201-299, 301 mine, 302 force field,
		// 303 unit controller, 1001 core, 1002-1003 trade centres, 1004 warp gate, 1005 lab, 1006 robot centre,
		// 1007 shipyard, 1008 control centre.
		static readonly int[] FallbackUnitIds = { 101, 102, 103, 201, 202, 203, 204, 205, 301, 302, 303, 1001, 1002, 1003, 1004, 1005, 1006, 1007, 1008 };

		// The base layout: unit id and offset from the base centre (map 1), in map units (multiples of 10).
		static readonly (int id, int dx, int dy)[] BuildingLayout =
		{
			(1001, 0, 0), (1002, -300, 170), (1003, 300, 170), (1004, 0, 340),
			(1005, -300, -170), (1006, 300, -170), (1007, -600, 0), (1008, 600, 0), (303, 0, -340),
		};

		public const int EnergyPeriod = 300; // the client regenerates 1 energy per 300 s (energy_updater.Init(..., 300))

		static Dictionary<string, int> StartValues()
		{
			return new Dictionary<string, int>
			{
				["userlevel"] = 1, ["userexp"] = 0, ["userexpmax"] = 100, ["userenergymax"] = 10,
				["building_queue_max"] = 1, ["building_queue_use"] = 0, ["research_queue_max"] = 1, ["research_queue_use"] = 0,
				["produce_queue_max"] = 2, ["produce_queue_use"] = 0, ["produce_queue_max_reserve"] = 10,
				["crystal_max"] = 20000, ["gas_max"] = 20000, ["antimatter_max"] = 5000,
				["main_adjutant_id"] = 0,
				["defense_fleet_count_max"] = 1, ["defense_fleet_population_max"] = 20,
				["defense_population_max"] = 10, ["defense_population_use"] = 0,
				["starport_population_max"] = 20, ["starport_population_max_add"] = 0, ["starport_population_use"] = 0,
				["support_population_max"] = 10, ["mission_queue_max"] = 1, ["mission_queue_use"] = 0,
				["planet_construct_use"] = 0, ["formation_slot_population_max"] = 10,
				["storage_population_max"] = 10, ["storage_population_max_add"] = 0,
				["unread_attack_report_count"] = 0, ["unread_defense_report_count"] = 0, ["unread_message_count"] = 0,
				["unread_quest_count"] = 0, ["unread_mission_report_count"] = 0,
				["defense_power"] = 100, ["ranking_point"] = 0, ["rank"] = 0,
				["max_skillcard_count"] = 20, ["current_skillcard_count"] = 0, ["emergency_time"] = 0,
				["leagueup_notify_required"] = 0, ["levelup_notify_required"] = 0,
				["daily_point_now"] = 0, ["daily_point_type"] = 0, ["daily_starcredit_remain"] = 0, ["daily_starcredit_gettime"] = 0,
				["shield_cannot_buytime"] = 0, ["energy_unlimited_time"] = 0,
				["briefing_gather_crystal"] = 0, ["briefing_gather_gas"] = 0, ["briefing_gather_antimatter"] = 0,
				["briefing_stolen_crystal"] = 0, ["briefing_stolen_gas"] = 0, ["briefing_stolen_antimatter"] = 0,
				["event_001"] = 0, ["event_002"] = 0,
			};
		}

		public static void FillNewPlayer(Account a, int now)
		{
			a.Starcredit = 100;
			a.Crystal = 3000; a.Gas = 3000; a.Antimatter = 500; a.ResourceTime = now;
			a.Values = StartValues();
			a.Energy = a.Values["userenergymax"]; a.EnergyTime = now;
			PlaceBuildings(a);
			int sat = FirstUnit(201, 204, 201);
			if (sat > 0) AddDefense(a, sat, 1, 1, 100, -400);
			foreach (var (ship, count) in new[] { (102, 5), (103, 2) }) // an attack fleet (the first attack's fighters and bombers)
			{
				if (GameData.Unit(ship) == null) continue;
				var u = UnitForChange(a, ship);
				Orders.FinishResearch(a, ship * 100 + u.SpecializationId); // level 1 by its research (OrdersPlanet.cs)
				u.Count = count;
				a.Values["starport_population_use"] += GameData.Population(ship) * count;
			}
			var debris = AddDefense(a, 9997, 1, 1, -450, -380); // left by the attack that the opening replays
			if (debris != null) { debris.Crystal = 300; debris.Gas = 200; }
			Recount(a);
			Orders.AddMessage(a, now, 1); // the welcome gift in the inbox (OrdersShop.cs)
		}

		public static void FillRival(Account a, int now)
		{
			a.Starcredit = 0;
			a.Crystal = 15000; a.Gas = 15000; a.Antimatter = 3000; a.ResourceTime = now;
			a.Values = StartValues();
			a.Values["userlevel"] = 3; a.Values["defense_power"] = 300; a.Values["ranking_point"] = 100;
			a.Energy = a.Values["userenergymax"]; a.EnergyTime = now;
			PlaceBuildings(a);
			int sat = FirstUnit(201, 204, 201);
			if (sat > 0) { AddDefense(a, sat, 1, 1, 100, -400); AddDefense(a, sat, 1, 1, -100, -400); }
			int ship = FirstUnit(101, 199, 101);
			if (ship > 0 && AddDefense(a, ship, 1, 10, -150, 300) != null) UnitForChange(a, ship).Level = 1; // a defence fleet of researched ships
		}

		static void PlaceBuildings(Account a)
		{
			foreach (var b in BuildingLayout)
				AddDefense(a, b.id, 1, 1, b.dx, b.dy);
		}

		/// <summary>The first unit id of unit.xml in [from, to] (the fallback id while the file does not exist), or 0.</summary>
		static int FirstUnit(int from, int to, int fallback)
		{
			var ids = GameData.UnitIds();
			if (ids == null) return fallback;
			return ids.FirstOrDefault(id => id >= from && id <= to);
		}

		/// <summary>Adds a defence unit at an offset from the base centre of map 1 (kept inside the defender area).</summary>
		public static DefenseUnit AddDefense(Account a, int unitid, int level, int count, int dx, int dy)
		{
			var ids = GameData.UnitIds();
			if (ids != null && !ids.Contains(unitid)) return null;
			var map = GameData.Map(1);
			int minx = GameData.Int(map, "minx"), maxx = GameData.Int(map, "maxx");
			int miny = GameData.Int(map, "miny"), maxy = GameData.Int(map, "defender_maxy", GameData.Int(map, "maxy"));
			int cx = (minx + maxx) / 2, cy = (miny + maxy) / 2;
			// the layout spans about ±700 x ±450 around the centre: shrink it to a smaller defender area
			double scale = Math.Min(1.0, Math.Min((maxx - minx) / 1400.0, (maxy - miny) / 900.0));
			int x = Math.Clamp(cx + (int)(dx * scale), minx, maxx) / 10 * 10;
			int y = Math.Clamp(cy + (int)(dy * scale), miny, maxy) / 10 * 10;
			return Place(a, unitid, level, count, x, y);
		}

		/// <summary>Places a unit at a position of the base.</summary>
		public static DefenseUnit Place(Account a, int unitid, int level, int count, int x, int y)
		{
			var d = new DefenseUnit { Unitno = a.NextUnitno++, Unitid = unitid, Unitlevel = level, Unitcount = count, X = x, Y = y, PatrolX = x, PatrolY = y };
			a.Defense.Add(d);
			return d;
		}

		/// <summary>The builder robots at work and the satellites' population, as the base now stands.</summary>
		public static void Recount(Account a)
		{
			a.Values["building_queue_use"] = a.Defense.Count(d => d.UpgradeCompleteTime > 0);
			a.Values["defense_population_use"] = SatellitePopulation(a);
		}

		public static int SatellitePopulation(Account a)
		{
			return a.Defense.Where(d => d.Unitid > 200 && d.Unitid < 300).Sum(d => GameData.Int(GameData.Unit(d.Unitid), "population") * d.Unitcount);
		}

		/// <summary>A construction done: one level up, its robot free, its build_exp gained (a level up is notified once).</summary>
		public static void FinishConstruction(Account a, DefenseUnit d)
		{
			d.Unitlevel++;
			d.UpgradeCompleteTime = 0;
			Recount(a);
			a.Values["userexp"] = a.Values.GetValueOrDefault("userexp") + GameData.Int(GameData.UnitLevel(d.Unitid, 0, d.Unitlevel), "build_exp");
			while (a.Values.GetValueOrDefault("userexpmax") > 0 && a.Values["userexp"] >= a.Values["userexpmax"])
			{
				a.Values["userexp"] -= a.Values["userexpmax"];
				LevelUp(a);
				a.Values["levelup_notify_required"] = 1;
			}
		}

		/// <summary>One level up: the next level's exp (level x 100), maximum energy +1 and skill card storage +3 (LevelUpPopup).</summary>
		public static void LevelUp(Account a)
		{
			a.Values["userlevel"] = a.Values.GetValueOrDefault("userlevel") + 1;
			a.Values["userexpmax"] = a.Values["userlevel"] * 100;
			a.Values["userenergymax"] = a.Values.GetValueOrDefault("userenergymax") + 1;
			a.Values["max_skillcard_count"] = a.Values.GetValueOrDefault("max_skillcard_count") + 3;
		}

		// ---- unit kinds ----

		/// <summary>Unit ids the account's unitdata lists: every unit of unit.xml (else the fallback ids), plus any it holds.</summary>
		public static List<int> UnitIds(Account a)
		{
			var ids = new SortedSet<int>(GameData.UnitIds() ?? FallbackUnitIds.ToList());
			foreach (var u in a.Units) ids.Add(u.Unitid);
			foreach (var d in a.Defense) if (d.Unitid > 0 && d.Unitid != 9997) ids.Add(d.Unitid);
			return ids.ToList();
		}

		/// <summary>The account's state of a unit kind; a default one (not stored) when unchanged: its first specialization
		/// in unit.xml, level 1 if that specialization's level-1 row needs no research,
		/// else 0 (to be researched), no free ships, at most Maxcount.</summary>
		public static UnitState UnitOf(Account a, int unitid)
		{
			var u = a.Units.FirstOrDefault(x => x.Unitid == unitid);
			if (u != null) return u;
			int spec = GameData.FirstSpecialization(unitid);
			return new UnitState { Unitid = unitid, Level = DefaultLevel(unitid, spec), Count = 0, SpecializationId = spec, Maxcount = Maxcount(a, unitid) };
		}

		/// <summary>How many of a unit the base may hold: the add_&lt;id&gt;_count of the level row of the lab (mines, force fields)
		/// or of the core (controllers, trade centres) at its present level; 10 for the others.</summary>
		static int Maxcount(Account a, int unitid)
		{
			var mother = a.Defense.FirstOrDefault(d => d.Unitid == (unitid == 301 || unitid == 302 ? 1005 : 1001));
			var row = mother == null ? null : GameData.UnitLevel(mother.Unitid, 0, mother.Unitlevel);
			return row?.Attribute("add_" + unitid + "_count") != null ? GameData.Int(row, "add_" + unitid + "_count") : 10;
		}

		/// <summary>The stored state of a unit kind, created from the default when first changed.</summary>
		public static UnitState UnitForChange(Account a, int unitid)
		{
			var u = a.Units.FirstOrDefault(x => x.Unitid == unitid);
			if (u == null) { u = UnitOf(a, unitid); a.Units.Add(u); }
			return u;
		}

		public static int SpecLevel(Account a, int unitid, int spec)
		{
			var u = UnitOf(a, unitid);
			if (u.SpecLevels.TryGetValue(spec, out int l)) return l;
			// the unit's own specialization, and specialization 0 of units that have no such row (ships), follow its level
			if (spec == u.SpecializationId || GameData.Unit(unitid)?.Elements("specialization").All(s => GameData.Int(s, "specialization_id") != spec) != false)
				return u.Level;
			return DefaultLevel(unitid, spec);
		}

		static int DefaultLevel(int unitid, int spec)
		{
			var row = GameData.UnitLevel(unitid, spec, 1);
			if (row == null) return spec == 0 ? 1 : 0;
			return GameData.Int(row, "required_research") > 0 ? 0 : 1;
		}

		// ---- adjutants and skill cards ----

		/// <summary>The account's adjutant of that id, hired now (level 1) if it has none.</summary>
		public static AdjutantState AddAdjutant(Account a, int id)
		{
			var j = a.Adjutants.FirstOrDefault(x => x.Adjutantid == id);
			if (j == null) a.Adjutants.Add(j = new AdjutantState { Adjutantid = id });
			return j;
		}

		public static Skillcard AddSkillcard(Account a, int id, int cls, int now)
		{
			var c = new Skillcard { Skillcardno = a.NextSkillcardno++, Skillcardid = id, Skillcardclass = cls, Regtime = now };
			a.Skillcards.Add(c);
			return c;
		}

		/// <summary>A returning player: first adjutant 1 chosen (level 3) and the skill cards it has gathered.</summary>
		public static void FillReturningPlayer(Account a, int now)
		{
			a.Values["main_adjutant_id"] = 1;
			AddAdjutant(a, 1).Levelno = 3;
			int[] ids = { 304, 101, 101, 201, 302 };
			for (int i = 0; i < ids.Length; i++) AddSkillcard(a, ids[i], 1, now - ids.Length + i);
		}

		// ---- resources and energy ----

		/// <summary>Production per hour of a resource ("crystal", "gas", "antimatter"): the sum of the add_&lt;res&gt;_inc_hour
		/// of the level rows of the finished defence units (unit.xml).</summary>
		public static int IncHour(Account a, string res, int now)
		{
			int sum = 0;
			foreach (var d in a.Defense)
			{
				if (d.Destroyed > 0) continue;
				if (d.Unitlevel < 1) continue; // a unit keeps its level while it is upgraded
				sum += GameData.Int(GameData.UnitLevel(d.Unitid, 0, d.Unitlevel), "add_" + res + "_inc_hour");
			}
			return sum;
		}

		/// <summary>Brings resources and energy up to now (production up to the maximum; 1 energy per 300 s).</summary>
		public static void Accrue(Account a, int now)
		{
			Orders.SettlePlanet(a, now); // planet constructions, researches and ships finished by now
			foreach (var d in a.Defense.Where(d => d.UpgradeCompleteTime > 0 && d.UpgradeCompleteTime <= now).ToList()) FinishConstruction(a, d);
			if (now > a.ResourceTime)
			{
				double hours = (now - a.ResourceTime) / 3600.0;
				a.Crystal = Grow(a.Crystal, IncHour(a, "crystal", now) * hours, a.Values.GetValueOrDefault("crystal_max"));
				a.Gas = Grow(a.Gas, IncHour(a, "gas", now) * hours, a.Values.GetValueOrDefault("gas_max"));
				a.Antimatter = Grow(a.Antimatter, IncHour(a, "antimatter", now) * hours, a.Values.GetValueOrDefault("antimatter_max"));
				a.ResourceTime = now;
			}
			int max = a.Values.GetValueOrDefault("userenergymax");
			if (a.Energy >= max) a.EnergyTime = now;
			else
			{
				while (a.Energy < max && now >= a.EnergyTime + EnergyPeriod) { a.Energy++; a.EnergyTime += EnergyPeriod; }
				if (a.Energy >= max) a.EnergyTime = now;
			}
			if (a.Shieldtime > 0 && a.Shieldtime <= now) a.Shieldtime = 0;
		}

		static double Grow(double value, double add, int max)
		{
			if (value >= max) return value;
			return Math.Round(Math.Min(max, value + add), 2);
		}
	}
}

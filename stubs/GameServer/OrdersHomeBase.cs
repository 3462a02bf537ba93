// Stand-in for the game's servers: the home base's own orders (the defence units of the Defense scene, the satellite
// hangar, the defence fleets, debris, emergency training) and the arrival notices of get_defense_data. Costs, times and
// populations follow unit.xml; the hangar, the attendance days and the debris gathered are kept in Areas["HomeBase"].
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace GameServer
{
	public static partial class Orders
	{
		static readonly bool homeBase = Add(new Dictionary<string, Func<Req, JsonObject>>
		{
			["move_defense_unit"] = MoveDefenseUnit,
			["add_new_defense_unit"] = AddNewDefenseUnit,
			["install_storage_item"] = InstallStorageItem,
			["upgrade_defense_unit"] = UpgradeDefenseUnit,
			["upgrade_defense_unit_now"] = UpgradeDefenseUnitNow,
			["upgrade_defense_unit_cancel"] = UpgradeDefenseUnitCancel,
			["remove_defense_unit"] = RemoveDefenseUnit,
			["save_defense_unit"] = SaveDefenseUnit,
			["set_defense_ship"] = SetDefenseShip,
			["gather_debris"] = r => GatherDebris(r, d => d.Unitno == r.Int("unitno")),
			["gather_debris_all"] = r => GatherDebris(r, d => true),
			["emergency_training"] = EmergencyTraining,
			["get_storage_data"] = GetStorageData,
		});

		static readonly string[] HbResources = { "crystal", "gas", "antimatter" };

		static JsonObject HbArea(Account a)
		{
			if (a.Areas["HomeBase"] is not JsonObject o) a.Areas["HomeBase"] = o = new JsonObject { ["storage"] = new JsonArray() };
			return o;
		}

		/// <summary>The reply of every unit order: userdata, unitdata, defensedata and the unit to focus.</summary>
		static JsonObject HbReply(Req r, int focus)
		{
			var o = Ok(r);
			o["userdata"] = Replies.UserData(r.Account, r.Now);
			o["unitdata"] = Replies.UnitData(r.Account);
			o["defensedata"] = Replies.DefenseData(r.Account);
			o["focus_unitno"] = focus;
			return o;
		}

		static DefenseUnit HbUnit(Req r) { return r.Account.Defense.FirstOrDefault(d => d.Unitno == r.Int("unitno")); }

		/// <summary>Arrival on the home base (get_defense_data changescene=1): the day's attendance point (1-5, once a day)
		/// with its reward message, and the resources produced while away; userdata carries them once.</summary>
		static void HbArrive(Req r)
		{
			var a = r.Account;
			var hb = HbArea(a);
			int today = r.Now / 86400;
			if ((int?)hb["daily_day"] != today)
			{
				hb["daily_day"] = today;
				hb["daily_point"] = (int?)hb["daily_point"] % 5 + 1 ?? 1;
				a.Values["daily_point_now"] = (int)hb["daily_point"];
				AddMessage(a, r.Now, 20 + (int)hb["daily_point"]); // the day's attendance reward comes by message (message.xml 21-25: DailyRewardPopup's days)
			}
			double[] before = { a.Crystal, a.Gas, a.Antimatter };
			Bases.Accrue(a, r.Now);
			double[] after = { a.Crystal, a.Gas, a.Antimatter };
			for (int i = 0; i < 3; i++) a.Values["briefing_gather_" + HbResources[i]] = a.Values.GetValueOrDefault("briefing_gather_" + HbResources[i]) + (int)(after[i] - before[i]);
			r.Changed = true;
		}

		// ---------------------------------------------------------------- costs

		/// <summary>The level row of a defence unit (specialization 0).</summary>
		static XElement HbLevelRow(int unitid, int level) { return GameData.UnitLevel(unitid, 0, level); }

		/// <summary>The resource cost of a level row after the player's reductions (as the client shows it).</summary>
		static int[] HbCost(Account a, XElement row)
		{
			return HbResources.Select(res => (int)Math.Round(GameData.Int(row, "cost_" + res) * (100 - a.Floats.GetValueOrDefault("reduce_defense_cost_by_research")
				- a.Floats.GetValueOrDefault("reduce_defense_cost") - a.Floats.GetValueOrDefault("reduce_" + res + "_cost")) * 0.01)).ToArray();
		}

		static void HbAddStock(Account a, int[] amounts, double percent)
		{
			a.Crystal += amounts[0] * percent / 100; a.Gas += amounts[1] * percent / 100; a.Antimatter += amounts[2] * percent / 100;
		}

		/// <summary>Pays a level row (resources, energy, a builder robot): 0 when paid, else the refusal (-4 resources, -6 energy, -7 robot).</summary>
		static int HbPay(Account a, XElement row)
		{
			int[] cost = HbCost(a, row);
			int energy = GameData.Int(row, "cost_energy");
			if (a.Values.GetValueOrDefault("building_queue_use") >= a.Values.GetValueOrDefault("building_queue_max")) return -7;
			if (a.Energy < energy) return -6;
			if (a.Crystal < cost[0] || a.Gas < cost[1] || a.Antimatter < cost[2]) return -4;
			HbAddStock(a, cost, -100);
			a.Energy -= energy;
			return 0;
		}

		/// <summary>Starts a construction of the unit to its next level (finished at once when the row takes no time).</summary>
		static void HbBuild(Account a, DefenseUnit d, XElement row, int now)
		{
			int time = (int)Math.Round(GameData.Int(row, "build_time") * (100 - a.Floats.GetValueOrDefault("reduce_defense_time")) * 0.01);
			d.UpgradeCompleteTime = now + time;
			Bases.Recount(a);
			if (time <= 0) Bases.FinishConstruction(a, d);
		}

		// ---------------------------------------------------------------- orders

		/// <summary>unitno, focus_unitno, x, y, patrol_x, patrol_y: the unit moved (-1 outside the defender area).</summary>
		static JsonObject MoveDefenseUnit(Req r)
		{
			var d = HbUnit(r);
			if (d == null) return Ok(r, 0);
			var map = GameData.Map(1);
			int x = r.Int("x"), y = r.Int("y");
			if (x < GameData.Int(map, "minx") || x > GameData.Int(map, "maxx") || y < GameData.Int(map, "miny") || y > GameData.Int(map, "defender_maxy"))
				return Ok(r, -1);
			d.X = x; d.Y = y; d.PatrolX = r.Int("patrol_x", x); d.PatrolY = r.Int("patrol_y", y);
			r.Changed = true;
			return HbReply(r, r.Int("focus_unitno"));
		}

		/// <summary>unitid, x, y: a new unit at level 0 under construction (unitid 0 = an empty defence fleet). Refusals:
		/// -100 unit limit or fleet count, -101 satellite population, -7 builder robot, -6 energy, -4 resources.</summary>
		static JsonObject AddNewDefenseUnit(Req r)
		{
			var a = r.Account;
			Bases.Accrue(a, r.Now);
			int unitid = r.Int("unitid");
			DefenseUnit d;
			if (unitid == 0)
			{
				if (a.Defense.Count(x => x.Unitid == 0 || x.Unitid > 100 && x.Unitid < 200) >= a.Values.GetValueOrDefault("defense_fleet_count_max")) return Ok(r, -100);
				d = Bases.Place(a, 0, 1, 0, r.Int("x"), r.Int("y"));
			}
			else
			{
				var row = HbLevelRow(unitid, 1);
				if (row == null) return Ok(r, 0);
				if (GameData.Int(GameData.Unit(unitid), "limit_maxcount") > 0 && a.Defense.Count(x => x.Unitid == unitid) >= Bases.UnitOf(a, unitid).Maxcount) return Ok(r, -100);
				if (unitid > 200 && unitid < 300 && Bases.SatellitePopulation(a) + GameData.Population(unitid) > a.Values.GetValueOrDefault("defense_population_max")) return Ok(r, -101);
				int refused = HbPay(a, row);
				if (refused < 0) return Ok(r, refused);
				d = Bases.Place(a, unitid, 0, 1, r.Int("x"), r.Int("y"));
				HbBuild(a, d, row, r.Now);
			}
			r.Changed = true;
			return HbReply(r, d.Unitno);
		}

		/// <summary>unitno, unitid, unitlevel (= level + 1): the upgrade started; refusals as add_new_defense_unit.</summary>
		static JsonObject UpgradeDefenseUnit(Req r)
		{
			var a = r.Account;
			Bases.Accrue(a, r.Now);
			var d = HbUnit(r);
			var row = d == null ? null : HbLevelRow(d.Unitid, d.Unitlevel + 1);
			if (row == null || d.UpgradeCompleteTime > 0 || r.Int("unitlevel") != d.Unitlevel + 1) return Ok(r, 0);
			int refused = HbPay(a, row);
			if (refused < 0) return Ok(r, refused);
			HbBuild(a, d, row, r.Now);
			r.Changed = true;
			return HbReply(r, d.Unitno);
		}

		/// <summary>unitno: the construction finished now for a star credit a started minute left (-10002 not enough).</summary>
		static JsonObject UpgradeDefenseUnitNow(Req r)
		{
			var a = r.Account;
			Bases.Accrue(a, r.Now);
			var d = HbUnit(r);
			if (d == null || d.UpgradeCompleteTime <= 0) return Ok(r, 0);
			int price = Math.Max(1, (d.UpgradeCompleteTime - r.Now + 59) / 60); // the client's (seconds left / 60) + 1 of its fractional seconds
			if (!SpendStarcredit(a, price)) return Ok(r, -10002);
			Bases.FinishConstruction(a, d);
			r.Changed = true;
			var o = HbReply(r, d.Unitno);
			o["userdata"]["starcredit_changed"] = 1;
			return o;
		}

		/// <summary>unitno: the construction stopped with half of its resources back (a new unit is taken away).</summary>
		static JsonObject UpgradeDefenseUnitCancel(Req r)
		{
			var a = r.Account;
			Bases.Accrue(a, r.Now);
			var d = HbUnit(r);
			if (d == null || d.UpgradeCompleteTime <= 0) return Ok(r, 0);
			HbAddStock(a, HbCost(a, HbLevelRow(d.Unitid, d.Unitlevel + 1)), 50);
			d.UpgradeCompleteTime = 0;
			if (d.Unitlevel == 0) a.Defense.Remove(d);
			Bases.Recount(a);
			r.Changed = true;
			return HbReply(r, a.Defense.Contains(d) ? d.Unitno : 0);
		}

		/// <summary>unitno: the unit taken away with (30 + increase_satellite_refund) % of what its levels cost; a fleet's ships
		/// go back to the shipyard. The core and the base buildings stay.</summary>
		static JsonObject RemoveDefenseUnit(Req r)
		{
			var a = r.Account;
			Bases.Accrue(a, r.Now);
			var d = HbUnit(r);
			if (d == null || d.Unitid == 1001 || d.Unitid >= 1004 && d.Unitid <= 1008) return Ok(r, 0);
			for (int level = 1; level <= d.Unitlevel; level++)
				HbAddStock(a, HbCost(a, HbLevelRow(d.Unitid, level)), 30 + a.Floats.GetValueOrDefault("increase_satellite_refund"));
			if (d.Unitid > 100 && d.Unitid < 200) Bases.UnitForChange(a, d.Unitid).Count += d.Unitcount;
			a.Defense.Remove(d);
			Bases.Recount(a);
			r.Changed = true;
			return HbReply(r, 0);
		}

		/// <summary>unitno: a satellite put in the hangar (-8 hangar population full).</summary>
		static JsonObject SaveDefenseUnit(Req r)
		{
			var a = r.Account;
			var d = HbUnit(r);
			if (d == null || d.Unitid <= 200 || d.Unitid >= 300 || d.UpgradeCompleteTime > 0) return Ok(r, 0);
			var storage = (JsonArray)HbArea(a)["storage"];
			int used = storage.Sum(s => GameData.Population((int)s["unitid"]) * (int)s["unitcount"]);
			if (used + GameData.Population(d.Unitid) * d.Unitcount > a.Values.GetValueOrDefault("storage_population_max") + a.Values.GetValueOrDefault("storage_population_max_add"))
				return Ok(r, -8);
			var row = storage.FirstOrDefault(s => (int)s["unitid"] == d.Unitid && (int)s["unitlevel"] == d.Unitlevel);
			if (row == null) storage.Add(new JsonObject { ["unitid"] = d.Unitid, ["unitlevel"] = d.Unitlevel, ["unitcount"] = d.Unitcount });
			else row["unitcount"] = (int)row["unitcount"] + d.Unitcount;
			a.Defense.Remove(d);
			Bases.Recount(a);
			r.Changed = true;
			return HbReply(r, 0);
		}

		/// <summary>StoragePopup: storagedata[] unitid, unitlevel, unitcount.</summary>
		static JsonObject GetStorageData(Req r)
		{
			var o = Ok(r);
			o["storagedata"] = HbArea(r.Account)["storage"].DeepClone();
			return o;
		}

		/// <summary>unitid, unitlevel, x, y: a satellite of the hangar placed again (-8 satellite population full).</summary>
		static JsonObject InstallStorageItem(Req r)
		{
			var a = r.Account;
			var storage = (JsonArray)HbArea(a)["storage"];
			int unitid = r.Int("unitid");
			var row = storage.FirstOrDefault(s => (int)s["unitid"] == unitid && (int)s["unitlevel"] == r.Int("unitlevel"));
			if (row == null) return Ok(r, 0);
			if (Bases.SatellitePopulation(a) + GameData.Population(unitid) > a.Values.GetValueOrDefault("defense_population_max")) return Ok(r, -8);
			row["unitcount"] = (int)row["unitcount"] - 1;
			if ((int)row["unitcount"] <= 0) storage.Remove(row);
			var d = Bases.Place(a, unitid, r.Int("unitlevel"), 1, r.Int("x"), r.Int("y"));
			Bases.Recount(a);
			r.Changed = true;
			return HbReply(r, d.Unitno);
		}

		/// <summary>unitno, unitid, unitcount: the ships of a defence fleet (0 = none); its former ships go back to the
		/// shipyard. Refused (0) beyond the ships waiting there or the defence fleet population.</summary>
		static JsonObject SetDefenseShip(Req r)
		{
			var a = r.Account;
			var d = HbUnit(r);
			int unitid = r.Int("unitid"), count = r.Int("unitcount");
			if (d == null || !(d.Unitid == 0 || d.Unitid > 100 && d.Unitid < 200) || count < 0 || count > 0 && (unitid <= 100 || unitid >= 200)) return Ok(r, 0);
			int free = count == 0 ? 0 : Bases.UnitOf(a, unitid).Count + (unitid == d.Unitid ? d.Unitcount : 0);
			if (count > free || count * GameData.Population(unitid) > a.Values.GetValueOrDefault("defense_fleet_population_max")) return Ok(r, 0);
			if (d.Unitid > 0) Bases.UnitForChange(a, d.Unitid).Count += d.Unitcount;
			if (count > 0) Bases.UnitForChange(a, unitid).Count -= count;
			d.Unitid = count > 0 ? unitid : 0;
			d.Unitcount = count;
			d.Unitlevel = count > 0 ? Bases.UnitOf(a, unitid).Level : 1;
			r.Changed = true;
			return HbReply(r, d.Unitno);
		}

		/// <summary>gather_debris (unitno) / gather_debris_all: the debris' resources added (up to the storage maximum,
		/// + increase_debris_resource %) and the debris taken away.</summary>
		static JsonObject GatherDebris(Req r, Func<DefenseUnit, bool> which)
		{
			var a = r.Account;
			Bases.Accrue(a, r.Now);
			var debris = a.Defense.Where(d => d.Unitid == 9997 && which(d)).ToList();
			if (debris.Count == 0) return Ok(r, 0);
			double bonus = 1 + a.Floats.GetValueOrDefault("increase_debris_resource") / 100;
			double Gather(double have, double add, string res) { int max = a.Values.GetValueOrDefault(res + "_max"); return have >= max ? have : Math.Min(max, have + add * bonus); }
			a.Crystal = Gather(a.Crystal, debris.Sum(d => d.Crystal), "crystal");
			a.Gas = Gather(a.Gas, debris.Sum(d => d.Gas), "gas");
			a.Antimatter = Gather(a.Antimatter, debris.Sum(d => d.Antimatter), "antimatter");
			a.Defense.RemoveAll(debris.Contains);
			var gathers = (JsonArray)(HbArea(a)["gathers"] ??= new JsonArray()); // their times, for the daily quest (OrdersShop.cs)
			foreach (var d in debris) gathers.Add(r.Now);
			r.Changed = true;
			return HbReply(r, 0);
		}

		/// <summary>2 hours of emergency training for 1 energy (-6 no energy; 0 while one is running).</summary>
		static JsonObject EmergencyTraining(Req r)
		{
			var a = r.Account;
			Bases.Accrue(a, r.Now);
			if (a.Values.GetValueOrDefault("emergency_time") > r.Now) return Ok(r, 0);
			if (a.Energy < 1) return Ok(r, -6);
			a.Energy -= 1;
			a.Values["emergency_time"] = r.Now + 7200;
			r.Changed = true;
			return HbReply(r, 0);
		}
	}
}

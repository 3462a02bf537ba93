// Stand-in for the game's servers: the planet's orders — planet buildings (PopupBuild), research (PopupResearch) and the
// shipyard (PopupShipyard, ShipBuildQueue). BuildCosts and times follow buildings.xml, research.xml and unit.xml; what runs on
// a timer (construction, research, ship production) is settled whenever the account's userdata is answered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace GameServer
{
	public static partial class Orders
	{
		static readonly bool Planet = Add(new Dictionary<string, Func<Req, JsonObject>>
		{
			["get_planet_data"] = r => PlanetReply(r, 1),
			["upgrade_building"] = UpgradeBuilding,
			["upgrade_building_cancel"] = UpgradeBuildingCancel,
			["upgrade_building_now"] = UpgradeBuildingNow,
			["get_research_data"] = r => ResearchReply(r, 1, true),
			["research"] = Research,
			["research_cancel"] = ResearchCancel,
			["research_now"] = ResearchNow,
			["get_shipyard_data"] = GetShipyardData,
			["produce_ship"] = ProduceShip,
			["produce_ship_cancel"] = ProduceShipCancel,
			["produce_ship_now"] = ProduceShipNow,
			["set_ship_specialization"] = SetShipSpecialization,
		});

		// Areas["Planet"]: buildings {id: {level, time}}, research {id: {level, time}}, produce [{unitid, count, next}]
		// (time/next = server time of completion, 0 = idle).
		static JsonObject PlanetArea(Account a, string key)
		{
			if (!(a.Areas["Planet"] is JsonObject area)) a.Areas["Planet"] = area = new JsonObject();
			if (!(area[key] is JsonObject o)) area[key] = o = new JsonObject();
			return o;
		}

		static JsonObject LevelSlot(JsonObject table, int id)
		{
			if (!(table[id.ToString()] is JsonObject o)) table[id.ToString()] = o = new JsonObject { ["level"] = 0, ["time"] = 0 };
			return o;
		}

		static int Num(JsonObject o, string key) { return o[key] == null ? 0 : (int)o[key]; }

		static void AddUse(Account a, string value, int add) { a.Values[value] = Math.Max(0, a.Values.GetValueOrDefault(value) + add); }

		/// <summary>Takes the costs of a row (energy, crystal, gas, antimatter under the given attribute names, times count):
		/// -1 when paid, else which one is lacking (0 energy, 1 crystal, 2 gas, 3 antimatter), nothing taken.</summary>
		static int PayCosts(Account a, XElement row, string[] names, int count = 1)
		{
			int[] cost = names.Select(n => GameData.Int(row, n) * count).ToArray();
			double[] have = { a.Energy, a.Crystal, a.Gas, a.Antimatter };
			for (int i = 0; i < 4; i++) if (have[i] < cost[i]) return i;
			a.Energy -= cost[0]; a.Crystal -= cost[1]; a.Gas -= cost[2]; a.Antimatter -= cost[3];
			return -1;
		}

		static readonly string[] BuildCosts = { "energy", "crystal", "gas", "antimatter" };
		static readonly string[] ShipCosts = { "cost_energy", "cost_crystal", "cost_gas", "cost_antimatter" };

		static void RefundCosts(Account a, XElement row, double part, string[] names, int count = 1)
		{
			a.Crystal += Math.Floor(GameData.Int(row, names[1]) * count * part);
			a.Gas += Math.Floor(GameData.Int(row, names[2]) * count * part);
			a.Antimatter += Math.Floor(GameData.Int(row, names[3]) * count * part);
		}

		/// <summary>Star credits for finishing now: whole minutes left + 1 as the client counts them (its clock is a moment on,
		/// so a second less), gifts spent first. False when the account lacks them.</summary>
		static bool PayStarcredit(Req r, int secondsLeft)
		{
			return SpendStarcredit(r.Account, Math.Max(0, secondsLeft - 1) / 60 + 1);
		}

		/// <summary>Finishes what has run out by now: constructions, researches and produced ships (called by Bases.Accrue).</summary>
		public static void SettlePlanet(Account a, int now)
		{
			if (!(a.Areas["Planet"] is JsonObject)) return;
			foreach (var b in PlanetArea(a, "buildings").Select(kv => (JsonObject)kv.Value).Where(b => Num(b, "time") > 0 && Num(b, "time") <= now).ToList())
			{
				b["level"] = Num(b, "level") + 1; b["time"] = 0;
				AddUse(a, "planet_construct_use", -1);
			}
			foreach (var kv in PlanetArea(a, "research").Where(kv => Num((JsonObject)kv.Value, "time") > 0 && Num((JsonObject)kv.Value, "time") <= now).ToList())
				FinishResearch(a, int.Parse(kv.Key));
			foreach (var q in ProduceQueues(a))
			{
				int unitid = Num(q, "unitid"), next = Num(q, "next"), pop = GameData.Population(unitid);
				while (Num(q, "count") > 0 && next > 0 && next <= now)
				{
					ShipsDone(a, unitid, 1, pop);
					q["count"] = Num(q, "count") - 1;
					next = Num(q, "count") > 0 ? next + ShipBuildTime(a, unitid) : 0;
				}
				q["next"] = next;
				if (Num(q, "count") == 0) q["unitid"] = 0;
			}
			a.Values["produce_queue_use"] = ProduceQueues(a).Count(q => Num(q, "count") > 0);
		}

		// ---------------------------------------------------------------- planet buildings

		static XElement BuildingLevel(int id, int level)
		{
			return GameData.Rows("buildings").FirstOrDefault(b => GameData.Int(b, "id") == id)?.Elements("level").FirstOrDefault(l => GameData.Int(l, "no") == level);
		}

		/// <summary>PopupBuild's reply: userdata and buildingdata (every building of buildings.xml, level 0 until built).</summary>
		static JsonObject PlanetReply(Req r, int ret)
		{
			var a = r.Account;
			var o = Ok(r, ret);
			o["userdata"] = Replies.UserData(a, r.Now);
			var table = PlanetArea(a, "buildings");
			var ids = GameData.Rows("buildings").Select(b => GameData.Int(b, "id")).ToList();
			var slots = ids.Select(id => LevelSlot(table, id)).ToList();
			o["buildingdata"] = new JsonObject
			{
				["ret"] = 1,
				["building_ids"] = Replies.List(ids),
				["building_levels"] = Replies.List(slots.Select(s => Num(s, "level"))),
				["building_upgrade_time"] = Replies.List(slots.Select(s => Num(s, "time"))),
			};
			r.Changed = true;
			return o;
		}

		static JsonObject BuildingRefused(Req r, int ret, int id, int level)
		{
			var o = Ok(r, ret);
			o["buildingid"] = id;
			o["level"] = level;
			return o;
		}

		/// <summary>buildingid, level (next): -1 not that level, -3 already upgrading, -5 a required building's level, -6 energy,
		/// -4 resources; else the costs are taken and the construction runs for the row's buildtime.</summary>
		static JsonObject UpgradeBuilding(Req r)
		{
			var a = r.Account;
			Bases.Accrue(a, r.Now);
			int id = r.Int("buildingid"), level = r.Int("level");
			var b = LevelSlot(PlanetArea(a, "buildings"), id);
			var row = BuildingLevel(id, level);
			int ret = row == null || level != Num(b, "level") + 1 ? -1 : Num(b, "time") > 0 ? -3 : 1;
			for (int i = 1; i <= 3 && ret == 1; i++)
			{
				int need = GameData.Int(row, "requiredbuildingno" + i), needLevel = GameData.Int(row, "requiredbuildinglevel" + i);
				if (need > 0 && Num(LevelSlot(PlanetArea(a, "buildings"), need), "level") < needLevel) ret = -5;
			}
			int lack = ret == 1 ? PayCosts(a, row, BuildCosts) : -1;
			if (lack >= 0) ret = lack == 0 ? -6 : -4;
			if (ret < 0) return BuildingRefused(r, ret, id, level);
			b["time"] = r.Now + GameData.Int(row, "buildtime");
			AddUse(a, "planet_construct_use", 1);
			return PlanetReply(r, 1);
		}

		/// <summary>buildingid: -1 not upgrading; else stopped with half of the costs back.</summary>
		static JsonObject UpgradeBuildingCancel(Req r)
		{
			var a = r.Account;
			Bases.Accrue(a, r.Now);
			int id = r.Int("buildingid");
			var b = LevelSlot(PlanetArea(a, "buildings"), id);
			if (Num(b, "time") == 0) return BuildingRefused(r, -1, id, 0);
			RefundCosts(a, BuildingLevel(id, Num(b, "level") + 1), 0.5, BuildCosts);
			b["time"] = 0;
			AddUse(a, "planet_construct_use", -1);
			return PlanetReply(r, 1);
		}

		/// <summary>buildingid: -1 not upgrading, -2 not enough star credits; else finished now (buildingid and the new level echoed).</summary>
		static JsonObject UpgradeBuildingNow(Req r)
		{
			var a = r.Account;
			Bases.Accrue(a, r.Now);
			int id = r.Int("buildingid");
			var b = LevelSlot(PlanetArea(a, "buildings"), id);
			if (Num(b, "time") == 0) return BuildingRefused(r, -1, id, 0);
			if (!PayStarcredit(r, Num(b, "time") - r.Now)) return BuildingRefused(r, -2, id, 0);
			b["level"] = Num(b, "level") + 1; b["time"] = 0;
			AddUse(a, "planet_construct_use", -1);
			var o = PlanetReply(r, 1);
			o["userdata"]["starcredit_changed"] = 1;
			o["buildingid"] = id;
			o["level"] = Num(b, "level");
			return o;
		}

		// ---------------------------------------------------------------- research

		static XElement ResearchRow(int id, int level)
		{
			return GameData.Rows("research").FirstOrDefault(x => GameData.Int(x, "id") == id && GameData.Int(x, "level") == level);
		}

		static JsonObject ResearchReply(Req r, int ret, bool units)
		{
			var a = r.Account;
			var o = Ok(r, ret);
			o["userdata"] = Replies.UserData(a, r.Now);
			var arr = new JsonArray();
			foreach (var kv in PlanetArea(a, "research"))
			{
				var x = (JsonObject)kv.Value;
				if (Num(x, "level") > 0 || Num(x, "time") > 0)
					arr.Add(new JsonObject { ["research_id"] = int.Parse(kv.Key), ["research_level"] = Num(x, "level"), ["complete_time"] = Num(x, "time") });
			}
			o["researchdata"] = arr;
			if (units)
			{
				o["unitdata"] = Replies.UnitData(a);
				o["unitspecializationdata"] = Replies.UnitSpecializationData(a);
			}
			r.Changed = true;
			return o;
		}

		/// <summary>A research reaches its next level; a ship's research (unit id * 100 + specialization id) raises that
		/// specialization's level, and the ship's own level while it is the one in use.</summary>
		public static void FinishResearch(Account a, int id)
		{
			var x = LevelSlot(PlanetArea(a, "research"), id);
			int level = Num(x, "level") + 1;
			x["level"] = level; x["time"] = 0;
			AddUse(a, "research_queue_use", -1);
			int unitid = id / 100, spec = id % 100;
			if (id > 10100 && id < 19999 && GameData.Unit(unitid) != null)
			{
				var u = Bases.UnitForChange(a, unitid);
				u.SpecLevels[spec] = level;
				if (u.SpecializationId == spec) u.Level = level;
			}
		}

		static int LabLevel(Account a, int now)
		{
			return a.Defense.Where(d => d.Unitid == 1005).Select(d => d.UpgradeCompleteTime > now ? d.Unitlevel - 1 : d.Unitlevel).DefaultIfEmpty(0).Max();
		}

		/// <summary>researchid, level (current + 1): -1 not that level or already researching, -3 no free research queue,
		/// -4 lab level, -5 a prerequisite (required_code = id * 100 + level), -7 energy, -6 resources.</summary>
		static JsonObject Research(Req r)
		{
			var a = r.Account;
			Bases.Accrue(a, r.Now);
			int id = r.Int("researchid"), level = r.Int("level");
			var x = LevelSlot(PlanetArea(a, "research"), id);
			var row = ResearchRow(id, level);
			int ret = row == null || level != Num(x, "level") + 1 || Num(x, "time") > 0 ? -1
				: a.Values.GetValueOrDefault("research_queue_use") >= a.Values.GetValueOrDefault("research_queue_max") ? -3
				: GameData.Int(row, "lablevel") > LabLevel(a, r.Now) ? -4 : 1;
			for (int i = 1; i <= 6 && ret == 1; i++)
			{
				int code = GameData.Int(row, "required_code" + i);
				if (code > 0 && Num(LevelSlot(PlanetArea(a, "research"), code / 100), "level") < code % 100) ret = -5;
			}
			int lack = ret == 1 ? PayCosts(a, row, BuildCosts) : -1;
			if (lack >= 0) ret = lack == 0 ? -7 : -6;
			if (ret < 0) return ResearchReply(r, ret, false);
			x["time"] = r.Now + GameData.Int(row, "time");
			AddUse(a, "research_queue_use", 1);
			return ResearchReply(r, 1, false);
		}

		/// <summary>researchid: -1 not researching; else stopped with half of the costs back.</summary>
		static JsonObject ResearchCancel(Req r)
		{
			var a = r.Account;
			Bases.Accrue(a, r.Now);
			int id = r.Int("researchid");
			var x = LevelSlot(PlanetArea(a, "research"), id);
			if (Num(x, "time") == 0) return ResearchReply(r, -1, false);
			RefundCosts(a, ResearchRow(id, Num(x, "level") + 1), 0.5, BuildCosts);
			x["time"] = 0;
			AddUse(a, "research_queue_use", -1);
			return ResearchReply(r, 1, false);
		}

		/// <summary>researchid: -1 not researching, -2 not enough star credits; else finished now.</summary>
		static JsonObject ResearchNow(Req r)
		{
			var a = r.Account;
			Bases.Accrue(a, r.Now);
			int id = r.Int("researchid");
			var x = LevelSlot(PlanetArea(a, "research"), id);
			if (Num(x, "time") == 0) return ResearchReply(r, -1, false);
			if (!PayStarcredit(r, Num(x, "time") - r.Now)) return ResearchReply(r, -2, false);
			FinishResearch(a, id);
			var o = ResearchReply(r, 1, true);
			o["userdata"]["starcredit_changed"] = 1;
			o["researchid"] = id;
			return o;
		}

		// ---------------------------------------------------------------- shipyard

		/// <summary>The production queues, one per produce_queue_max.</summary>
		static List<JsonObject> ProduceQueues(Account a)
		{
			if (!(a.Areas["Planet"] is JsonObject area)) a.Areas["Planet"] = area = new JsonObject();
			if (!(area["produce"] is JsonArray arr)) area["produce"] = arr = new JsonArray();
			while (arr.Count < a.Values.GetValueOrDefault("produce_queue_max")) arr.Add(new JsonObject { ["unitid"] = 0, ["count"] = 0, ["next"] = 0 });
			return arr.Select(q => (JsonObject)q).ToList();
		}

		static XElement ShipRow(Account a, int unitid)
		{
			var u = Bases.UnitOf(a, unitid);
			return u.Level > 0 ? GameData.UnitLevel(unitid, u.SpecializationId, u.Level) : null;
		}

		static int ShipBuildTime(Account a, int unitid) { return Math.Max(1, GameData.Int(ShipRow(a, unitid), "build_time")); }

		static void ShipsDone(Account a, int unitid, int count, int pop)
		{
			Bases.UnitForChange(a, unitid).Count += count;
			AddUse(a, "starport_population_use", pop * count);
		}

		static JsonObject ShipyardReply(Req r, int ret)
		{
			var a = r.Account;
			var o = Ok(r, ret);
			o["userdata"] = Replies.UserData(a, r.Now);
			o["unitdata"] = Replies.UnitData(a);
			o["unitspecializationdata"] = Replies.UnitSpecializationData(a);
			var qs = ProduceQueues(a);
			o["producedata"] = new JsonObject
			{
				["unitids"] = Replies.List(qs.Select(q => Num(q, "unitid"))),
				["unitcounts"] = Replies.List(qs.Select(q => Num(q, "count"))),
				["next_produce_times"] = Replies.List(qs.Select(q => Num(q, "next"))),
				["blockeds"] = Replies.List(qs.Select(q => 0)),
			};
			o["packetid"] = r.Int("packetid");
			r.Changed = true;
			return o;
		}

		static JsonObject GetShipyardData(Req r)
		{
			var o = ShipyardReply(r, 1);
			o["refresh"] = r.Int("refresh");
			return o;
		}

		/// <summary>queueno, unitid, count (added): -1 no such queue or it holds another ship, -6 not researched,
		/// -3/-4/-5 crystal/gas/antimatter, -8 over the fleet population; else paid and queued (the first ship starts now).</summary>
		static JsonObject ProduceShip(Req r)
		{
			var a = r.Account;
			Bases.Accrue(a, r.Now);
			int queueno = r.Int("queueno"), unitid = r.Int("unitid"), count = Math.Max(0, r.Int("count"));
			var qs = ProduceQueues(a);
			var row = ShipRow(a, unitid);
			int ret = queueno < 0 || queueno >= qs.Count || (Num(qs[queueno], "count") > 0 && Num(qs[queueno], "unitid") != unitid) ? -1 : row == null ? -6 : 1;
			if (ret == 1)
			{
				int pop = a.Values.GetValueOrDefault("starport_population_use") + count * GameData.Population(unitid)
					+ qs.Sum(q => Num(q, "count") * GameData.Int(GameData.Unit(Num(q, "unitid")), "population"));
				if (pop > a.Values.GetValueOrDefault("starport_population_max") + a.Values.GetValueOrDefault("starport_population_max_add")) ret = -8;
			}
			int lack = ret == 1 ? PayCosts(a, row, ShipCosts, count) : -1;
			if (lack >= 0) ret = lack == 0 ? -1 : -2 - lack;
			if (ret < 0) return ShipyardReply(r, ret);
			var q0 = qs[queueno];
			q0["unitid"] = unitid;
			if (Num(q0, "count") == 0) q0["next"] = r.Now + ShipBuildTime(a, unitid);
			q0["count"] = Num(q0, "count") + count;
			a.Values["produce_queue_use"] = qs.Count(q => Num(q, "count") > 0);
			return ShipyardReply(r, 1);
		}

		/// <summary>queueno, unitid, count (removed): -1 the queue does not hold that ship; else removed with the costs back.</summary>
		static JsonObject ProduceShipCancel(Req r)
		{
			var a = r.Account;
			Bases.Accrue(a, r.Now);
			int queueno = r.Int("queueno"), unitid = r.Int("unitid");
			var qs = ProduceQueues(a);
			if (queueno < 0 || queueno >= qs.Count || Num(qs[queueno], "unitid") != unitid || Num(qs[queueno], "count") == 0) return ShipyardReply(r, -1);
			var q = qs[queueno];
			int count = Math.Min(Num(q, "count"), Math.Max(0, r.Int("count")));
			RefundCosts(a, ShipRow(a, unitid), 1, ShipCosts, count);
			q["count"] = Num(q, "count") - count;
			if (Num(q, "count") == 0) { q["unitid"] = 0; q["next"] = 0; }
			a.Values["produce_queue_use"] = qs.Count(x => Num(x, "count") > 0);
			return ShipyardReply(r, 1);
		}

		/// <summary>queueno, unitid, count: -1 the queue does not hold that ship, -10002 not enough star credits (minutes of the
		/// queue's remaining time + 1); else every ship of the queue is finished now.</summary>
		static JsonObject ProduceShipNow(Req r)
		{
			var a = r.Account;
			Bases.Accrue(a, r.Now);
			int queueno = r.Int("queueno"), unitid = r.Int("unitid");
			var qs = ProduceQueues(a);
			if (queueno < 0 || queueno >= qs.Count || Num(qs[queueno], "unitid") != unitid || Num(qs[queueno], "count") == 0) return ShipyardReply(r, -1);
			var q = qs[queueno];
			int count = Num(q, "count");
			if (!PayStarcredit(r, Num(q, "next") - r.Now + ShipBuildTime(a, unitid) * (count - 1))) return ShipyardReply(r, -10002);
			ShipsDone(a, unitid, count, GameData.Population(unitid));
			q["unitid"] = 0; q["count"] = 0; q["next"] = 0;
			a.Values["produce_queue_use"] = qs.Count(x => Num(x, "count") > 0);
			var o = ShipyardReply(r, 1);
			o["userdata"]["starcredit_changed"] = 1;
			return o;
		}

		/// <summary>shipid, specialization_id: -1 that specialization is not researched; else the ship kind (and the ships the
		/// account holds) changes to it.</summary>
		static JsonObject SetShipSpecialization(Req r)
		{
			var a = r.Account;
			int shipid = r.Int("shipid"), spec = r.Int("specialization_id");
			var o = Ok(r, Bases.SpecLevel(a, shipid, spec) > 0 ? 1 : -1);
			if ((int)o["ret"] > 0)
			{
				var u = Bases.UnitForChange(a, shipid);
				u.SpecLevels[u.SpecializationId] = u.Level;
				u.Level = Bases.SpecLevel(a, shipid, spec);
				u.SpecializationId = spec;
				r.Changed = true;
			}
			o["shipid"] = shipid;
			o["unitdata"] = Replies.UnitData(a);
			o["unitspecializationdata"] = Replies.UnitSpecializationData(a);
			return o;
		}
	}
}

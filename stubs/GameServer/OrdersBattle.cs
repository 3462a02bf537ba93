// Stand-in for the game's servers: attack preparation, the warsim battle server (setup, start, syncs, pause, retreat,
// result), replays and revenge. The battle is plain but real: the setup holds the attacker's chosen fleet and the
// defender's units from the account files; every 0.5 s step moves each fleet toward its target (the client's intent, else
// the nearest enemy) by the unit's speed and, in range, takes attack x ships off the target's hp (unit.xml rows). The
// battle ends when one side has no units left, the time is up, or the attacker's retreat has run out. Each player's base
// was raided once by the Rival before the player came (the "opening": recorded with get_defense_data or the intro's
// replay), so that a defence report is there to replay and to take revenge for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace GameServer
{
	public class BattleUnit
	{
		public int Owner, No, Id, Spec, Level, Count, StartCount, Hp, OneHp, X, Y, Nx, Ny, Speed, Attack, Range, Detect, Alive = 1, Sub, Slot;
		public int Crystal, Gas, Antimatter;
	}

	public class Battle
	{
		public long Warsimno, Attacker, Defender;   // accountno; Defender 0 = an AI base
		public string Kind;                         // attack, revenge, excersice, first, explore, opening
		public int Regtime, Formationid = 1602, AdjutantId, SkillId, SkillLevel, SkillCount, Exploreid, Stageid, Battleid;
		public int Started, Ended, Paused, Timeid, Terminate, Limit = 600;   // 600 steps: the client's 5 minutes (PlayTimer)
		public long ClockMs;
		public int[] Start1 = new int[2], Start2 = new int[2];
		public int[] Intent1 = new int[4], Intent2 = new int[4];  // owner type, unitno, x, y of each sub-fleet's target
		public List<BattleUnit> Units = new List<BattleUnit>();
		public List<JsonObject> Frames = new List<JsonObject>();
		public JsonObject Result;
	}

	public static partial class Orders
	{
		static readonly bool battle = Add(new Dictionary<string, Func<Req, JsonObject>>
		{
			["get_attack_entry_data"] = GetAttackEntryData,
			["buy_consumable_skill"] = BuyConsumableSkill,
			["search_enemy"] = r => SearchEnemy(r, "attack"),
			["search_first_enemy"] = r => SearchEnemy(r, "first"),
			["revenge_enemy"] = r => SearchEnemy(r, "revenge"),
			["excersice_friend"] = r => SearchEnemy(r, "excersice"),
			["get_revenge_info"] = GetRevengeInfo,
			["get_warsim_info"] = GetWarsimInfo,
			["get_warsim_setup_multiplay_info"] = GetWarsimSetup,
			["start_battle"] = StartBattle,
			["sync_attackunits"] = SyncUnits,
			["sync_allunits"] = SyncUnits,
			["pause_battle"] = PauseBattle,
			["end_battle"] = EndBattle,
			["get_warsim_result_multiplay_info"] = GetWarsimResult,
		});

		const int StepMs = 500, MoveScale = 4, ShieldSeconds = 8 * 3600;
		static readonly JsonSerializerOptions BattleJson = new JsonSerializerOptions { IncludeFields = true };

		// ---------------------------------------------------------------- the area's data

		static JsonObject BattleArea(Account a)
		{
			if (a.Areas["Battle"] is not JsonObject o) a.Areas["Battle"] = o = new JsonObject { ["next"] = 1, ["current"] = 0L, ["cskills"] = new JsonObject(), ["battles"] = new JsonObject(), ["reports"] = new JsonArray() };
			return o;
		}

		/// <summary>A battle by warsimno, with the account that keeps it (the attacker's).</summary>
		static Battle FindBattle(ServerState s, long warsimno, out Account keeper)
		{
			foreach (var a in s.Accounts)
			{
				if (a.Areas["Battle"] is JsonObject o && o["battles"]?[warsimno.ToString()] is JsonNode n) { keeper = a; return n.Deserialize<Battle>(BattleJson); }
			}
			keeper = null;
			return null;
		}

		static void SaveBattle(Req r, Account keeper, Battle b)
		{
			BattleArea(keeper)["battles"][b.Warsimno.ToString()] = JsonSerializer.SerializeToNode(b, BattleJson);
			r.Changed = true;
		}

		// ---------------------------------------------------------------- attack entry

		static JsonObject GetAttackEntryData(Req r)
		{
			var a = r.Account;
			var o = Ok(r);
			o["userdata"] = Replies.UserData(a, r.Now);
			var formations = new JsonArray();
			foreach (var f in GameData.Rows("formation"))
				formations.Add(new JsonObject { ["formationid"] = GameData.Int(f, "id"), ["usable"] = Researched(a, GameData.Int(f, "required_research")) ? 1 : 0 });
			o["formationdata"] = formations;
			o["adjutantdata"] = Replies.AdjutantData(a);
			o["unitdata"] = Replies.UnitData(a);
			o["consumableskilldata"] = ConsumableSkillData(a);
			return o;
		}

		/// <summary>A research code (research id * 100 + level, OrdersPlanet.cs's Areas["Planet"]["research"]) done; 0 needs none.</summary>
		static bool Researched(Account a, int code)
		{
			return code == 0 || ((int?)a.Areas["Planet"]?["research"]?[(code / 100).ToString()]?["level"] ?? 0) >= code % 100;
		}

		/// <summary>The level of a tactical item the account has: the highest level row whose research is done (null: none).</summary>
		static XElement ConsumableLevel(Account a, int id)
		{
			var skill = GameData.Rows("consumable_skill").FirstOrDefault(e => GameData.Int(e, "consumable_skill_id") == id);
			return skill?.Elements("level").Where(l => Researched(a, GameData.Int(l, "required_research"))).LastOrDefault();
		}

		/// <summary>Every tactical item the account has a level of, with the count bought.</summary>
		static JsonArray ConsumableSkillData(Account a)
		{
			var arr = new JsonArray();
			var owned = (JsonObject)BattleArea(a)["cskills"];
			foreach (int id in GameData.Rows("consumable_skill").Select(e => GameData.Int(e, "consumable_skill_id")))
			{
				var level = ConsumableLevel(a, id);
				if (level != null) arr.Add(new JsonObject { ["skill_id"] = id, ["skill_level"] = GameData.Int(level, "level"), ["purchase_count"] = (int?)owned[id.ToString()] ?? 0 });
			}
			return arr;
		}

		/// <summary>PopupAttackEntrySkillSet: ret -9 at the item's purchase limit, -10 when the resources do not cover its cost.</summary>
		static JsonObject BuyConsumableSkill(Req r)
		{
			var a = r.Account;
			int id = r.Int("consumable_skill_id");
			var skill = GameData.Rows("consumable_skill").FirstOrDefault(e => GameData.Int(e, "consumable_skill_id") == id);
			var level = ConsumableLevel(a, id);
			if (skill == null || level == null) return Ok(r, 0);
			var owned = (JsonObject)BattleArea(a)["cskills"];
			int count = (int?)owned[id.ToString()] ?? 0;
			Bases.Accrue(a, r.Now);
			int c = GameData.Int(level, "cost_crystal"), g = GameData.Int(level, "cost_gas"), m = GameData.Int(level, "cost_antimatter");
			JsonObject o;
			if (count >= GameData.Int(skill, "max_purchase_count")) o = Ok(r, -9);
			else if (a.Crystal < c || a.Gas < g || a.Antimatter < m) o = Ok(r, -10);
			else
			{
				a.Crystal -= c; a.Gas -= g; a.Antimatter -= m;
				owned[id.ToString()] = count + 1;
				r.Changed = true;
				o = Ok(r);
			}
			o["userdata"] = Replies.UserData(a, r.Now);
			o["consumableskilldata"] = ConsumableSkillData(a);
			return o;
		}

		/// <summary>search_enemy / search_first_enemy / revenge_enemy / excersice_friend: a new battle becomes the account's current
		/// one (get_warsim_info). search costs 1 energy (ret -1 without it; -10 no other base with ships or buildings to find;
		/// wantnew=1 skips the current defender when there is another);
		/// revenge: -16 opponent shielded, -15 in a battle; the first attack is against an abandoned AI base.</summary>
		static JsonObject SearchEnemy(Req r, string kind)
		{
			var a = r.Account;
			Bases.Accrue(a, r.Now);
			Account enemy = null;
			if (kind == "attack")
			{
				if (a.Energy < 1) return Ok(r, -1);
				long last = r.Int("wantnew") == 1 ? FindBattle(r.State, (long?)BattleArea(a)["current"] ?? 0, out _)?.Defender ?? 0 : 0; // "next target": another one first
				enemy = r.State.Accounts.Where(x => x != a && x.Defense.Count > 0 && x.Shieldtime <= r.Now && !string.IsNullOrEmpty(x.Nickname)).OrderBy(x => x.Accountno == last).ThenBy(x => x.Accountno).FirstOrDefault();
				if (enemy == null) return Ok(r, -10);
				a.Energy--;
				a.Shieldtime = 0;
			}
			else if (kind == "revenge")
			{
				var report = Reports(a).FirstOrDefault(x => (long)x["warsimno"] == long.Parse(r.Str("reportwarsimno", "0")) && (int)x["i_am_attacker"] == 0);
				enemy = report == null ? null : r.State.FindNo((long)report["opponentno"]);
				if (enemy == null) return Ok(r, -10);
				if (enemy.Shieldtime > r.Now) return Ok(r, -16);
				if (enemy.IsWarsim > 0) return Ok(r, -15);
				report["revenge"] = 1;
				a.Shieldtime = 0;
			}
			else if (kind == "excersice")
			{
				enemy = r.State.FindNo(long.Parse(r.Str("friendno", "0")));
				if (enemy == null || enemy == a) return Ok(r, -10);
			}
			var area = BattleArea(a);
			int n = (int)area["next"];
			area["next"] = n + 1;
			var b = new Battle { Warsimno = a.Accountno * 100000 + n, Attacker = a.Accountno, Defender = enemy?.Accountno ?? 0, Kind = kind, Regtime = r.Now };
			if (enemy != null)
			{
				// the units an attack destroyed too, as search_enemy counts them: their repair is free, the mark only tells the owner's next login
				foreach (var d in enemy.Defense.Where(d => d.Unitid != 9997))
				{
					var u = Bases.UnitOf(enemy, d.Unitid);
					b.Units.Add(NewUnit(2, d.Unitno, d.Unitid, d.Unitid < 200 ? u.SpecializationId : 0, d.Unitid < 200 ? Math.Max(u.Level, 1) : d.Unitlevel, d.Unitcount, d.X, d.Y, d.Crystal, d.Gas, d.Antimatter));
				}
			}
			else AbandonedBase(b);
			area["current"] = b.Warsimno;
			SaveBattle(r, a, b);
			var o = Ok(r);
			o["userdata"] = Replies.UserData(a, r.Now);
			return o;
		}

		/// <summary>An AI's base: the core and four buildings where a new player's base has them.</summary>
		static void AbandonedBase(Battle b)
		{
			var layout = new Account();
			Bases.FillNewPlayer(layout, 0);
			int no = 1;
			foreach (var d in layout.Defense.Where(d => d.Unitid == 1001 || d.Unitid == 1002 || d.Unitid == 1003 || d.Unitid == 1005 || d.Unitid == 1006))
				b.Units.Add(NewUnit(2, no++, d.Unitid, 0, 1, 1, d.X, d.Y));
		}

		/// <summary>An explore stage's battle (explore_stage_start left the stage in Areas["missions"]["playing"]): against the map
		/// the editor saved for its battleid, else an abandoned base.</summary>
		static Battle ExploreBattle(Req r, Account a)
		{
			var playing = MissionArea(a)["playing"] as JsonObject;
			if (playing == null) return null;
			var area = BattleArea(a);
			int n = (int)area["next"];
			area["next"] = n + 1;
			var b = new Battle { Warsimno = a.Accountno * 100000 + n, Attacker = a.Accountno, Kind = "explore", Regtime = r.Now,
				Exploreid = (int)playing["exploreid"], Stageid = (int)playing["stageid"], Battleid = (int)playing["battleid"] };
			foreach (var u in (MissionArea(a)["maps"][b.Battleid.ToString()] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
				b.Units.Add(NewUnit(2, (int)u["unitno"], (int)u["unitid"], (int)u["specialization_id"], (int)u["unitlevel"], Math.Max((int)u["unitcount"], 1), (int)u["posx"], (int)u["posy"], (int)u["crystal"], (int)u["gas"], (int)u["antimatter"]));
			if (b.Units.Count == 0) AbandonedBase(b);
			area["current"] = b.Warsimno;
			SaveBattle(r, a, b);
			return b;
		}

		static BattleUnit NewUnit(int owner, int no, int id, int spec, int level, int count, int x, int y, double crystal = 0, double gas = 0, double antimatter = 0)
		{
			var unit = GameData.Unit(id);
			var row = GameData.UnitLevel(id, spec, Math.Max(level, 1));
			int hp = Math.Max(GameData.Int(row, "hp"), 1);
			return new BattleUnit
			{
				Owner = owner, No = no, Id = id, Spec = spec, Level = level, Count = count, StartCount = count, OneHp = hp, Hp = hp * count,
				X = x, Y = y, Nx = x, Ny = y, Speed = GameData.Int(row, "speed"), Attack = level > 0 ? GameData.Int(row, "attack") : 0,
				Range = GameData.Int(unit, "attack_range") * 10, Detect = GameData.Int(unit, "detect_type"),
				Crystal = (int)crystal, Gas = (int)gas, Antimatter = (int)antimatter,
			};
		}

		static List<JsonObject> Reports(Account a) { return ((JsonArray)BattleArea(a)["reports"]).Select(n => (JsonObject)n).ToList(); }

		/// <summary>The war reports (S.warreport, with i_am_attacker) of the battles the account fought, newest first.</summary>
		public static JsonArray WarReports(Account a)
		{
			return new JsonArray(Reports(a).OrderByDescending(x => (long)x["warsimno"]).Select(x => (JsonNode)x.DeepClone()).ToArray());
		}

		/// <summary>MessagePopupReportPanel: is the report's attacker attackable now (not me, shield, login, battle).</summary>
		static JsonObject GetRevengeInfo(Req r)
		{
			var a = r.Account;
			var enemy = r.State.FindNo(long.Parse(r.Str("accountno", "0")));
			if (enemy == null) return Ok(r, 0);
			Bases.Accrue(enemy, r.Now);
			var o = Ok(r);
			o["is_me"] = enemy == a ? 1 : 0;
			o["accountno"] = enemy.Accountno;
			o["reportwarsimno"] = long.Parse(r.Str("reportwarsimno", "0"));
			o["is_login"] = 0;
			o["is_warsim"] = enemy.IsWarsim;
			o["shieldtime"] = enemy.Shieldtime;
			return o;
		}

		// ---------------------------------------------------------------- warsim

		/// <summary>PlayScript: the account's current battle (ret 0 when there is none: "battle already over").</summary>
		static JsonObject GetWarsimInfo(Req r)
		{
			var a = r.Account;
			long no = (long?)BattleArea(a)["current"] ?? 0;
			var b = no == 0 ? null : FindBattle(r.State, no, out _);
			if (b == null || b.Ended > 0) b = ExploreBattle(r, a);
			if (b == null || b.Ended > 0) return Ok(r, 0);
			var o = Ok(r);
			o["warserver"] = r.ServerUri;
			o["warsimno"] = b.Warsimno;
			o["i_am_attacker"] = 1;
			o["explorestageid"] = b.Kind == "explore" ? b.Battleid : 0;
			o["battleid"] = b.Battleid;
			return o;
		}

		/// <summary>The setup of a battle (S.setup); warsimno -1 is the opening raid on the player's base, which the intro replays.</summary>
		static JsonObject GetWarsimSetup(Req r)
		{
			long no = long.Parse(r.Str("warsimno", "0"));
			if (no == -1) no = OpeningRaid(r, r.Account);
			var b = FindBattle(r.State, no, out var keeper);
			if (b == null) return Ok(r, -1);
			if (b.Started == 0 && r.Form.ContainsKey("formationid"))
			{
				b.Formationid = r.Int("formationid", 1602);
				b.AdjutantId = r.Int("adjutant_id");
				b.SkillId = r.Int("consumable_skill_id");
				var owned = (JsonObject)BattleArea(keeper)["cskills"];
				var level = b.SkillId > 0 ? ConsumableLevel(keeper, b.SkillId) : null;
				b.SkillCount = level == null ? 0 : Math.Min((int?)owned[b.SkillId.ToString()] ?? 0, GameData.Int(level, "skill_max_count"));
				b.SkillLevel = b.SkillCount > 0 ? GameData.Int(level, "level") : 0;
				if (b.SkillCount == 0) b.SkillId = 0;
			}
			SaveBattle(r, keeper, b);
			var att = r.State.FindNo(b.Attacker);
			var def = r.State.FindNo(b.Defender);
			var s = new JsonObject { ["regtime"] = b.Regtime };
			Side(r, s, "attacker", att);
			Side(r, s, "defender", def);
			s["attackerrankingwin"] = RankGet(1, 3).Sum() / 2; // PlayUI shows it doubled
			s["attackerrankinglose"] = RankGet(2, 0)[0];
			s["attackerenergy"] = att?.Energy ?? 0;
			s["attackerenergymax"] = att?.Values.GetValueOrDefault("userenergymax") ?? 0;
			s["attackeradjutant_level"] = att?.Adjutants.FirstOrDefault(j => j.Adjutantid == b.AdjutantId)?.Levelno ?? 0;
			foreach (string f in new[] { "active_skillcard_ids", "active_skillcard_classes", "active_skillcard_effects", "passive_skill_effect_types", "passive_skill_effect_values" })
				s["attackeradjutant_" + f] = "{}";
			var ships = Enumerable.Range(101, 10).ToList();
			var fleet = ships.Select(id => b.Units.Where(u => u.Owner == 1 && u.Id == id).Select(u => (u.Spec, u.Level, u.StartCount)).FirstOrDefault()).ToList();
			for (int i = 0; i < ships.Count; i++) if (fleet[i].Level == 0 && att != null) fleet[i] = ShipOf(b, att, ships[i]);
			s["attackerunit_ids"] = Replies.List(ships);
			s["attackerunit_specialization_ids"] = Replies.List(fleet.Select(x => x.Spec));
			s["attackerunit_levels"] = Replies.List(fleet.Select(x => x.Level));
			s["attackerunit_counts"] = Replies.List(fleet.Select(x => x.StartCount));
			s["defenderadjutant_skill_effect_types"] = "{}";
			s["defenderadjutant_skill_effect_values"] = "{}";
			var defs = b.Units.Where(u => u.Owner == 2).ToList();
			s["defenderunit_nos"] = Replies.List(defs.Select(u => u.No));
			s["defenderunit_ids"] = Replies.List(defs.Select(u => u.Id));
			s["defenderunit_specialization_ids"] = Replies.List(defs.Select(u => u.Spec));
			s["defenderunit_levels"] = Replies.List(defs.Select(u => u.Level));
			s["defenderunit_counts"] = Replies.List(defs.Select(u => u.StartCount));
			s["defenderunit_xs"] = Replies.List(defs.Select(u => u.X));
			s["defenderunit_ys"] = Replies.List(defs.Select(u => u.Y));
			s["defenderunit_crystals"] = Replies.List(defs.Select(u => u.Crystal));
			s["defenderunit_gass"] = Replies.List(defs.Select(u => u.Gas));
			s["defenderunit_antimatters"] = Replies.List(defs.Select(u => u.Antimatter));
			foreach (string res in HbResources) s["bonus_" + res] = GameData.Int(StageReward(att, b), "reward_" + res);
			s["battle_started"] = b.Started; s["battle_ended"] = b.Ended;
			s["battle_adjutant_id"] = b.AdjutantId; s["battle_formationid"] = b.Formationid;
			s["battle_consumable_skill_id"] = b.SkillId; s["battle_consumable_skill_level"] = b.SkillLevel; s["battle_consumable_skill_count"] = b.SkillCount;
			s["battle_subformation1_start_posx"] = b.Start1[0]; s["battle_subformation1_start_posy"] = b.Start1[1];
			s["battle_subformation2_start_posx"] = b.Start2[0]; s["battle_subformation2_start_posy"] = b.Start2[1];
			var atts = b.Units.Where(u => u.Owner == 1).ToList();
			s["battle_subformation_nos"] = Replies.List(atts.Select(u => u.Sub));
			s["battle_slot_nos"] = Replies.List(atts.Select(u => u.Slot));
			s["battle_unit_nos"] = Replies.List(atts.Select(u => u.No));
			s["battle_unit_ids"] = Replies.List(atts.Select(u => u.Id));
			s["battle_unit_counts"] = Replies.List(atts.Select(u => u.StartCount));
			s["timeid"] = b.Timeid;
			s["want_to_terminate"] = b.Terminate;
			s["is_excersice"] = b.Kind == "excersice" ? 1 : 0;
			s["is_revenge"] = b.Kind == "revenge" ? 1 : 0;
			s["ai_difficulty"] = 0;
			s["ai_accumed_point"] = 0;
			var o = Ok(r);
			o["setupdata"] = s;
			return o;
		}

		static void Side(Req r, JsonObject s, string side, Account a)
		{
			if (a != null) Bases.Accrue(a, r.Now);
			s[side + "nickname"] = a?.Nickname ?? "";
			s[side + "galaxy_id"] = a?.GalaxyId ?? "null";
			s[side + "solarsystem_id"] = a?.SolarsystemId ?? "null";
			s[side + "empireno"] = (a?.Empireno ?? 0).ToString();
			s[side + "ranking"] = a?.Values.GetValueOrDefault("ranking_point") ?? 0;
			s[side + "rank"] = a == null ? 0 : RankOf(r, a);
			s[side + "level"] = a?.Values.GetValueOrDefault("userlevel") ?? 1;
			s[side + "power"] = a?.Values.GetValueOrDefault("defense_power") ?? 0;
			foreach (string res in new[] { "crystal", "gas", "antimatter" })
			{
				s[side + res] = a == null ? 0 : (int)(res == "crystal" ? a.Crystal : res == "gas" ? a.Gas : a.Antimatter);
				s[side + res + "max"] = a?.Values.GetValueOrDefault(res + "_max") ?? 0;
			}
		}

		/// <summary>The Rival's raid on a player's base before the player came (once; its warsimno): destroyers in both
		/// sub-fleets of a dual formation, run to its end at once and kept for replays, with a war report for both sides.</summary>
		static long OpeningRaid(Req r, Account a)
		{
			var area = BattleArea(a);
			var rival = r.State.Rival;
			if (area["opening"] is JsonNode done) return (long)done;
			if (rival == null || rival == a) return 0;
			int n = (int)area["next"];
			area["next"] = n + 1;
			var b = new Battle { Warsimno = a.Accountno * 100000 + n, Attacker = rival.Accountno, Defender = a.Accountno, Kind = "opening", Regtime = r.Now,
				Started = 1, Formationid = 614, Limit = 16, Start1 = new[] { -300, -100 }, Start2 = new[] { 300, -400 } };
			foreach (var d in a.Defense.Where(d => d.Destroyed == 0 && d.Unitid != 9997))
				b.Units.Add(NewUnit(2, d.Unitno, d.Unitid, 0, d.Unitlevel, d.Unitcount, d.X, d.Y));
			PlaceFleet(b, Enumerable.Range(0, 6).Select(i => (i < 3 ? 1 : 2, i % 3 + 1, 106, 32, 3, 10)).ToList());
			while (b.Ended == 0) Step(r, b);
			area["opening"] = b.Warsimno;
			SaveBattle(r, a, b);
			return b.Warsimno;
		}

		/// <summary>Puts the attacker's fleets on their formation slots around each sub-fleet's start point, numbered as the
		/// client numbers them (sub-fleet 1's slots, then sub-fleet 2's); the slot offsets are the client's (PlayScript.SetFormation).</summary>
		static void PlaceFleet(Battle b, List<(int sub, int slot, int id, int spec, int level, int count)> fleets)
		{
			var formation = GameData.Xml("formation")?.Root?.Elements().FirstOrDefault(f => GameData.Int(f, "id") == b.Formationid);
			if (formation == null) return;
			int no = 1;
			foreach (var sf in formation.Elements("subformation"))
			{
				int sub = GameData.Int(sf, "subformationid");
				int[] start = sub == 1 ? b.Start1 : b.Start2;
				foreach (var slot in sf.Elements("slot"))
				{
					int slotid = GameData.Int(slot, "slotid");
					double fx = 1 / Math.Sqrt(2), fy = -1 / Math.Sqrt(2);
					double rx = fy * GameData.Int(slot, "x") * 50 + fx * GameData.Int(slot, "y") * 50;
					double ry = (-fx * GameData.Int(slot, "x") * 50 + fy * GameData.Int(slot, "y") * 50) * 0.571;
					var f = fleets.FirstOrDefault(x => x.sub == sub && x.slot == slotid);
					if (f.id > 0 && f.count > 0)
					{
						var u = NewUnit(1, no, f.id, f.spec, f.level, f.count, (int)Math.Round(start[0] + rx), (int)Math.Round(start[1] + ry));
						u.Sub = sub; u.Slot = slotid;
						b.Units.Add(u);
					}
					no++;
				}
			}
		}

		/// <summary>start_battle: the attacker's deployed fleets ("a,b,c," lists); ship counts are capped by the free ships owned.</summary>
		static JsonObject StartBattle(Req r)
		{
			var b = FindBattle(r.State, long.Parse(r.Str("warsimno", "0")), out var keeper);
			if (b == null || b.Started > 0 || b.Attacker != r.Account.Accountno) return Ok(r, 0);
			var a = r.Account;
			int[] L(string f) { return r.Str(f).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray(); }
			int[] subs = L("subformationnos"), slots = L("slotnos"), ids = L("ids"), counts = L("counts");
			b.Start1 = new[] { r.Int("subformation1_start_posx"), r.Int("subformation1_start_posy") };
			b.Start2 = new[] { r.Int("subformation2_start_posx"), r.Int("subformation2_start_posy") };
			var left = new Dictionary<int, int>();
			var fleets = new List<(int, int, int, int, int, int)>();
			for (int i = 0; i < ids.Length && i < counts.Length && i < subs.Length && i < slots.Length; i++)
			{
				if (ids[i] <= 0 || counts[i] <= 0) continue;
				var (spec, level, have) = ShipOf(b, a, ids[i]);
				if (!left.ContainsKey(ids[i])) left[ids[i]] = have;
				int n = Math.Min(counts[i], left[ids[i]]);
				left[ids[i]] -= n;
				if (n > 0 && level > 0) fleets.Add((subs[i], slots[i], ids[i], spec, level, n));
			}
			if (fleets.Count == 0) return Ok(r, 0);
			PlaceFleet(b, fleets);
			if (b.SkillCount > 0) BattleArea(a)["cskills"][b.SkillId.ToString()] = (int)BattleArea(a)["cskills"][b.SkillId.ToString()] - b.SkillCount; // the tactical items go with the fleet
			b.Started = 1;
			b.ClockMs = Environment.TickCount64;
			a.IsWarsim = 1;
			var def = r.State.FindNo(b.Defender);
			if (def != null) def.IsWarsim = 1;
			SaveBattle(r, keeper, b);
			return Ok(r);
		}

		/// <summary>A ship kind as the attacker has it (specialization, level, free count); in the first attack's tutorial the
		/// fighters, bombers and destroyers the client offers (AttackEntryFreeShip).</summary>
		static (int Spec, int Level, int StartCount) ShipOf(Battle b, Account a, int id)
		{
			if (b.Kind == "first" && (id == 102 || id == 103 || id == 106)) return (id == 106 ? 32 : 11, 1, id == 102 ? 20 : id == 103 ? 10 : 5);
			var u = Bases.UnitOf(a, id);
			return (u.SpecializationId, u.Level, u.Count);
		}

		static JsonObject PauseBattle(Req r)
		{
			var b = FindBattle(r.State, long.Parse(r.Str("warsimno", "0")), out var keeper);
			if (b == null) return Ok(r, 0);
			Advance(r, b);
			b.Paused = r.Int("pause");
			b.ClockMs = Environment.TickCount64;
			SaveBattle(r, keeper, b);
			var o = Ok(r);
			o["pause"] = b.Paused;
			return o;
		}

		/// <summary>The attacker's retreat: a started battle ends 6 steps later (the client warps its fleets out meanwhile);
		/// one that never started ends at once, without a result (and an empire stage's play is not used up).</summary>
		static JsonObject EndBattle(Req r)
		{
			var b = FindBattle(r.State, long.Parse(r.Str("warsimno", "0")), out var keeper);
			if (b == null || b.Attacker != r.Account.Accountno) return Ok(r, 0);
			Advance(r, b);
			if (b.Started == 0)
			{
				b.Ended = 1;
				BattleArea(keeper)["current"] = 0L;
				if (b.Kind == "explore") MissionArea(keeper).Remove("playing");
				if (b.Exploreid == EmpireExploreId) // not a play
				{
					var run = EmpireRun(r);
					((JsonArray)run["plays"]).Remove(Plays(run).LastOrDefault(p => (long)p["accountno"] == keeper.Accountno && (int)p["stageid"] == b.Stageid));
				}
			}
			else if (b.Terminate == 0 && b.Ended == 0) b.Terminate = b.Timeid + 6;
			SaveBattle(r, keeper, b);
			return Ok(r);
		}

		/// <summary>sync_attackunits (the attacker's intents) / sync_allunits (watching; replay_next_timeid in a replay):
		/// allunitdata of the newest step; ret 2 once the battle is over.</summary>
		static JsonObject SyncUnits(Req r)
		{
			long no = long.Parse(r.Str("warsimno", "0"));
			if (no == -1) no = OpeningRaid(r, r.Account);
			var b = FindBattle(r.State, no, out var keeper);
			if (b == null || b.Started == 0) return Ok(r, -1);
			JsonObject frame;
			bool last;
			if (r.Form.ContainsKey("replay_next_timeid"))
			{
				int t = r.Int("replay_next_timeid", 1);
				if (b.Frames.Count == 0) return Ok(r, -1);
				frame = b.Frames[Math.Clamp(t, 1, b.Frames.Count) - 1];
				last = b.Ended > 0 && t >= b.Frames.Count;
			}
			else
			{
				if (r.Order == "sync_attackunits" && r.Int("first_sync_ok") == 1)
				{
					b.Intent1 = new[] { r.Int("target_owner_type1"), r.Int("target_unitno1"), r.Int("target_posx1"), r.Int("target_posy1") };
					b.Intent2 = new[] { r.Int("target_owner_type2"), r.Int("target_unitno2"), r.Int("target_posx2"), r.Int("target_posy2") };
				}
				Advance(r, b);
				if (b.Frames.Count == 0) Step(r, b);
				frame = b.Frames[^1];
				last = b.Ended > 0;
				SaveBattle(r, keeper, b);
			}
			var o = Ok(r, last ? 2 : 1);
			o["allunitdata"] = frame.DeepClone();
			return o;
		}

		/// <summary>Runs the steps that real time has brought since the last one.</summary>
		static void Advance(Req r, Battle b)
		{
			if (b.Started == 0 || b.Ended > 0 || b.Paused > 0) return;
			long now = Environment.TickCount64;
			while (b.Ended == 0 && now - b.ClockMs >= StepMs)
			{
				b.ClockMs += StepMs;
				Step(r, b);
			}
		}

		static double Dist2(int x1, int y1, int x2, int y2) { double dx = x2 - x1, dy = (y2 - y1) * 1.751313; return dx * dx + dy * dy; }

		/// <summary>One 0.5 s step: moves, then every unit in range of its target fires at once (its basic weapon's action in the
		/// frame, which the client's SkillObjectBasicWeapon shows); a frame is kept for replays.</summary>
		static void Step(Req r, Battle b)
		{
			b.Timeid++;
			var alive = b.Units.Where(u => u.Alive > 0).ToList();
			foreach (var u in b.Units) { u.X = u.Nx; u.Y = u.Ny; }
			var damage = new Dictionary<BattleUnit, int>();
			var shots = new List<(BattleUnit by, BattleUnit at)>();
			foreach (var u in alive)
			{
				var enemies = alive.Where(e => e.Owner != u.Owner).ToList();
				int[] intent = u.Owner == 1 ? (u.Sub == 2 ? b.Intent2 : b.Intent1) : null;
				BattleUnit target = intent != null && intent[0] == 2 ? enemies.FirstOrDefault(e => e.No == intent[1]) : null;
				bool toPos = target == null && intent != null && intent[0] == 0 && (intent[2] != 0 || intent[3] != 0);
				var nearest = enemies.OrderBy(e => Dist2(u.X, u.Y, e.X, e.Y)).FirstOrDefault();
				if (target == null && !toPos) target = nearest;
				int gx = toPos ? intent[2] : target?.X ?? u.X, gy = toPos ? intent[3] : target?.Y ?? u.Y;
				double d = Math.Sqrt(Dist2(u.X, u.Y, gx, gy));
				double reach = toPos ? 0 : u.Range * 0.9;
				if (u.Speed > 0 && d > reach)
				{
					double move = Math.Min(u.Speed * MoveScale, d - reach) / d;
					u.Nx = u.X + (int)Math.Round((gx - u.X) * move);
					u.Ny = u.Y + (int)Math.Round((gy - u.Y) * move);
				}
				var shot = target != null && Dist2(u.X, u.Y, target.X, target.Y) <= (double)u.Range * u.Range ? target
					: nearest != null && Dist2(u.X, u.Y, nearest.X, nearest.Y) <= (double)u.Range * u.Range ? nearest : null;
				if (shot == null || u.Attack <= 0) continue;
				damage[shot] = damage.GetValueOrDefault(shot) + u.Attack * u.Count;
				shots.Add((u, shot));
			}
			foreach (var kv in damage)
			{
				var t = kv.Key;
				t.Hp = Math.Max(0, t.Hp - kv.Value);
				t.Count = (t.Hp + t.OneHp - 1) / t.OneHp;
				if (t.Hp == 0) { t.Alive = 0; t.Nx = t.X; t.Ny = t.Y; }
			}
			bool attackersLeft = b.Units.Any(u => u.Owner == 1 && u.Alive > 0), defendersLeft = b.Units.Any(u => u.Owner == 2 && u.Alive > 0);
			if (!attackersLeft || !defendersLeft || b.Timeid >= b.Limit || (b.Terminate > 0 && b.Timeid >= b.Terminate)) b.Ended = 1;
			b.Frames.Add(Frame(b, shots));
			if (b.Ended > 0) Finish(r, b);
		}

		static JsonObject Frame(Battle b, List<(BattleUnit by, BattleUnit at)> shots)
		{
			var us = b.Units;
			string L(Func<BattleUnit, object> f) { return Replies.List(us.Select(f)); }
			var o = new JsonObject
			{
				["timeid"] = b.Timeid, ["syncdiff"] = 0,
				["owner_types"] = L(u => u.Owner), ["role_types"] = L(u => u.Owner), ["possesion_types"] = L(u => u.Owner),
				["unit_nos"] = L(u => u.No), ["current_unit_counts"] = L(u => u.Count),
				["current_crystals"] = L(u => u.Crystal), ["current_gass"] = L(u => u.Gas), ["current_antimatters"] = L(u => u.Antimatter),
				["sub_formation_nos"] = L(u => u.Sub), ["sub_formation_slotnos"] = L(u => u.Slot),
				["average_unit_hps"] = L(u => u.Count > 0 ? u.Hp / u.Count : 0), ["one_unit_hps"] = L(u => u.Count > 0 ? u.Hp - (u.Count - 1) * u.OneHp : 0),
				["alives"] = L(u => u.Alive), ["posxs"] = L(u => u.X), ["posys"] = L(u => u.Y), ["next_posxs"] = L(u => u.Nx), ["next_posys"] = L(u => u.Ny),
				["fleet_speeds"] = L(u => u.Speed), ["under_controls"] = L(u => 1), ["skill_temporal_operatings"] = L(u => 1),
			};
			foreach (string f in new[] { "stealths", "stealth_revealeds", "aiming_helps", "armours", "shields", "ecms", "forcefields" })
				o["skill_temporal_" + f] = L(u => 0);
			string A(Func<BattleUnit, BattleUnit, object> f) { return Replies.List(shots.Select(x => f(x.by, x.at))); }
			o["action_ids"] = A((u, t) => (u.Owner * 1000 + u.No) * 100);
			o["action_statuss"] = A((u, t) => 1);
			o["action_owner_types"] = A((u, t) => u.Owner);
			o["action_unit_nos"] = A((u, t) => u.No);
			o["action_sub_formation_nos"] = A((u, t) => u.Sub);
			o["action_unitids"] = A((u, t) => u.Id);
			o["action_target_owner_typess"] = A((u, t) => "{" + t.Owner + "}");
			o["action_target_unit_noss"] = A((u, t) => "{" + t.No + "}");
			o["action_firecounts"] = A((u, t) => 1);
			o["action_start_ticks"] = A((u, t) => b.Timeid);
			o["action_end_ticks"] = A((u, t) => b.Timeid);
			foreach (string f in new[] { "skillids", "prepare_timeids", "remain_counts", "aim_posxs", "aim_posys" }) o["action_" + f] = A((u, t) => 0);
			return o;
		}

		// ---------------------------------------------------------------- result

		/// <summary>The attacker's points for [core destroyed, 50 %, 100 %] when it wins (winner 1) with so many stars; a loss costs 5.</summary>
		static int[] RankGet(int winner, int stars) { return winner == 1 ? new[] { 20, stars >= 2 ? 5 : 0, stars >= 3 ? 5 : 0 } : new[] { -5, 0, 0 }; }

		/// <summary>The end state into the result: destroy percent over the defender's units that count (detect type 1, 2), stars,
		/// winner, points, exp, a tenth of the defender's resources times the destroy rate, ships lost. An attack or a revenge
		/// changes both accounts (and shields the defender: "공격을 받으면 다시 생성됩니다") and gives both a war report; a mock
		/// battle changes nothing; the first attack and an explore stage are against an AI (a won stage is cleared); the
		/// opening only leaves its reports.</summary>
		static void Finish(Req r, Battle b)
		{
			var att = r.State.FindNo(b.Attacker);
			var def = r.State.FindNo(b.Defender);
			var counted = b.Units.Where(u => u.Owner == 2 && u.Level > 0 && (u.Detect == 1 || u.Detect == 2)).ToList();
			int percent = counted.Count == 0 ? 0 : (int)Math.Round(counted.Count(u => u.Alive == 0) * 100.0 / counted.Count);
			bool core = b.Units.Where(u => u.Owner == 2 && (u.Id == 1001 || (u.Id >= 1005 && u.Id <= 1008))).All(u => u.Alive == 0);
			int stars = (core ? 1 : 0) + (percent == 100 ? 2 : percent >= 50 ? 1 : 0);
			int winner = stars > 0 ? 1 : 2;
			bool pvp = b.Kind == "attack" || b.Kind == "revenge", changes = pvp || b.Kind == "first" || b.Kind == "explore";
			int[] get = pvp ? RankGet(winner, stars) : new int[3];
			get[0] = Math.Max(get[0], -(att?.Values.GetValueOrDefault("ranking_point") ?? 0)); // points do not go below 0
			int[] defGet = get.Select(x => -x).ToArray();
			int defPoints = def?.Values.GetValueOrDefault("ranking_point") ?? 0; // nor the defender's
			for (int i = 0; i < 3; i++) { defGet[i] = Math.Max(defGet[i], -defPoints); defPoints += defGet[i]; }
			var res = new JsonObject
			{
				["attackernickname"] = att?.Nickname ?? "", ["defendernickname"] = def?.Nickname ?? "버려진 본부", ["winner"] = winner,
				["victory_condition1"] = core ? 1 : 0, ["victory_condition2"] = percent >= 50 ? 1 : 0, ["victory_condition3"] = percent,
				["attacker_ranking"] = att?.Values.GetValueOrDefault("ranking_point") ?? 0, ["defender_ranking"] = def?.Values.GetValueOrDefault("ranking_point") ?? 0,
			};
			for (int i = 0; i < 3; i++) { res["attacker_ranking_get" + (i + 1)] = get[i]; res["defender_ranking_get" + (i + 1)] = defGet[i]; }
			double share = pvp ? percent / 1000.0 : 0;
			int sc = (int)((def?.Crystal ?? 0) * share), sg = (int)((def?.Gas ?? 0) * share), sm = (int)((def?.Antimatter ?? 0) * share);
			res["steal_crystal"] = sc; res["steal_gas"] = sg; res["steal_antimatter"] = sm;
			var reward = winner == 1 ? StageReward(att, b) : null;
			int[] bonus = HbResources.Select(x => b.Kind == "first" && x != "antimatter" ? 500 * stars : GameData.Int(reward, "reward_" + x)).ToArray();
			res["attacker_bonus_crystal"] = bonus[0]; res["attacker_bonus_gas"] = bonus[1]; res["attacker_bonus_antimatter"] = bonus[2];
			var ships = b.Units.Where(u => u.Owner == 1).GroupBy(u => u.Id).Select(g => (id: g.Key, spec: g.First().Spec, level: g.First().Level, total: g.Sum(u => u.StartCount), left: g.Sum(u => u.Count))).ToList();
			res["attacker_ship_ids"] = Replies.List(ships.Select(x => x.id));
			res["attacker_ship_specialization_ids"] = Replies.List(ships.Select(x => x.spec));
			res["attacker_ship_levels"] = Replies.List(ships.Select(x => x.level));
			res["attacker_ship_total_counts"] = Replies.List(ships.Select(x => x.total));
			res["attacker_ship_remain_counts"] = Replies.List(ships.Select(x => x.left));
			int exp = changes ? 5 + 10 * stars : 0;
			res["attacker_exp"] = exp; res["defender_exp"] = 0;
			var adjutant = att?.Adjutants.FirstOrDefault(j => j.Adjutantid == b.AdjutantId); // as it was: no adjutant exp here
			foreach (string when in new[] { "before", "after" })
			{
				res[when + "_adjutantexp"] = adjutant?.Exp ?? 0;
				res[when + "_adjutantexpmax"] = adjutant?.Expmax ?? 0;
			}
			res["after_adjutantlevel"] = adjutant?.Levelno ?? 0;
			res["before_userexp"] = att?.Values.GetValueOrDefault("userexp") ?? 0;
			res["before_userexpmax"] = att?.Values.GetValueOrDefault("userexpmax") ?? 0;
			if (att != null && changes)
			{
				Bases.Accrue(att, r.Now);
				int e = att.Values.GetValueOrDefault("userexp") + exp;
				while (att.Values.GetValueOrDefault("userexpmax") > 0 && e >= att.Values["userexpmax"])
				{
					e -= att.Values["userexpmax"];
					Bases.LevelUp(att);
				}
				att.Values["userexp"] = e;
				AddRanking(att, get.Sum(), false); // PlayResultPopup shows the attacker's league change
				att.Crystal += sc + bonus[0]; att.Gas += sg + bonus[1]; att.Antimatter += sm + bonus[2];
				if (b.Kind != "first")
					foreach (var x in ships)
					{
						var u = Bases.UnitForChange(att, x.id);
						u.Count = Math.Max(0, u.Count - (x.total - x.left));
						att.Values["starport_population_use"] = Math.Max(0, att.Values.GetValueOrDefault("starport_population_use") - GameData.Int(GameData.Unit(x.id), "population") * (x.total - x.left));
					}
				if (b.Kind == "explore" && winner == 1)
				{
					var explore = (JsonObject)MissionArea(att)["explore"];
					explore[b.Exploreid.ToString()] = Math.Max((int?)explore[b.Exploreid.ToString()] ?? 0, b.Stageid);
				}
				var play = b.Kind == "explore" ? Plays(EmpireRun(r)).LastOrDefault(p => (long)p["accountno"] == att.Accountno && (int)p["stageid"] == b.Stageid && p["warsimno"].ToString() == "0") : null;
				if (play != null && b.Exploreid == EmpireExploreId) { play["warsimno"] = b.Warsimno; play["success"] = winner == 1 ? 1 : 0; }
			}
			if (att != null && b.Kind != "opening")
			{
				att.IsWarsim = 0;
				BattleArea(att)["current"] = 0L;
				if (b.Kind == "explore") MissionArea(att).Remove("playing");
			}
			res["after_userlevel"] = att?.Values.GetValueOrDefault("userlevel") ?? 1;
			res["after_userexp"] = att?.Values.GetValueOrDefault("userexp") ?? 0;
			res["after_userexpmax"] = att?.Values.GetValueOrDefault("userexpmax") ?? 0;
			if (def != null && pvp)
			{
				Bases.Accrue(def, r.Now);
				def.Crystal -= sc; def.Gas -= sg; def.Antimatter -= sm;
				def.Values["briefing_stolen_crystal"] += sc; def.Values["briefing_stolen_gas"] += sg; def.Values["briefing_stolen_antimatter"] += sm;
				foreach (var u in b.Units.Where(u => u.Owner == 2)) // its fleets keep the ships left, its destroyed units are down
				{
					var d = def.Defense.FirstOrDefault(x => x.Unitno == u.No);
					if (d != null && d.Unitid > 100 && d.Unitid < 200)
					{
						def.Values["starport_population_use"] = Math.Max(0, def.Values.GetValueOrDefault("starport_population_use") - GameData.Population(d.Unitid) * (d.Unitcount - u.Count));
						d.Unitcount = u.Count;
						if (u.Count == 0) d.Unitid = 0;
					}
					else if (d != null && u.Alive == 0) d.Destroyed = 1;
				}
				AddRanking(def, defGet.Sum(), true);
				def.IsWarsim = 0;
				def.Shieldtime = r.Now + ShieldSeconds;
			}
			b.Result = res;
			if ((pvp || b.Kind == "opening") && att != null && def != null)
			{
				Report(r, att, b, def, 1, percent, res);
				Report(r, def, b, att, 0, percent, res);
			}
			r.Changed = true;
		}

		/// <summary>Adds ranking points (not below 0); a tier of league.xml crossed asks for the league popup at home (1 up, -1 down) when notify.</summary>
		static void AddRanking(Account a, int add, bool notify)
		{
			int Tier() { return GameData.Rows("league").Elements("tier").Count(t => GameData.Int(t, "min_score") <= a.Values.GetValueOrDefault("ranking_point")); }
			int before = Tier();
			a.Values["ranking_point"] = Math.Max(0, a.Values.GetValueOrDefault("ranking_point") + add);
			if (notify && Tier() != before) a.Values["leagueup_notify_required"] = Math.Sign(Tier() - before);
		}

		/// <summary>The explore stage (explore2.xml) whose reward_* a won battle pays: an empire stage, or a normal one not cleared yet; else null.</summary>
		static XElement StageReward(Account a, Battle b)
		{
			if (b.Kind != "explore" || a == null || b.Exploreid != EmpireExploreId && b.Stageid <= Cleared(a, b.Exploreid)) return null;
			return ExploreRow(b.Exploreid)?.Elements().FirstOrDefault(x => GameData.Int(x, "stageid") == b.Stageid);
		}

		static void Report(Req r, Account a, Battle b, Account opponent, int iAmAttacker, int percent, JsonObject res)
		{
			var ships = b.Units.Where(u => u.Owner == 1).GroupBy(u => u.Id).ToList();
			List<int> Ten(Func<IGrouping<int, BattleUnit>, int> f) { var l = ships.Select(f).Take(10).ToList(); while (l.Count < 10) l.Add(0); return l; }
			var attacker = iAmAttacker == 1 ? a : opponent;
			var defender = iAmAttacker == 1 ? opponent : a;
			((JsonArray)BattleArea(a)["reports"]).Add(new JsonObject
			{
				["i_am_attacker"] = iAmAttacker, ["warsimno"] = b.Warsimno, ["warserver"] = r.ServerUri, ["opponentno"] = opponent.Accountno,
				["opponentnickname"] = opponent.Nickname, ["regdate"] = r.Now, ["winner"] = res["winner"].DeepClone(), ["destroy_percent"] = percent,
				["defenderpower"] = defender.Values.GetValueOrDefault("defense_power"), ["attacker_adjutant"] = b.AdjutantId, ["attacker_adjutant_level"] = attacker.Adjutants.FirstOrDefault(j => j.Adjutantid == b.AdjutantId)?.Levelno ?? 0,
				["attacker_ranking"] = attacker.Values.GetValueOrDefault("ranking_point"), ["attacker_ranking_get"] = (int)res["attacker_ranking_get1"] + (int)res["attacker_ranking_get2"] + (int)res["attacker_ranking_get3"],
				["attacker_rank"] = RankOf(r, attacker), ["defender_ranking"] = defender.Values.GetValueOrDefault("ranking_point"),
				["defender_ranking_get"] = (int)res["defender_ranking_get1"] + (int)res["defender_ranking_get2"] + (int)res["defender_ranking_get3"],
				["defender_rank"] = RankOf(r, defender),
				["steal_crystal"] = res["steal_crystal"].DeepClone(), ["steal_gas"] = res["steal_gas"].DeepClone(), ["steal_antimatter"] = res["steal_antimatter"].DeepClone(),
				["attacker_bonus_crystal"] = 0, ["attacker_bonus_gas"] = 0, ["attacker_bonus_antimatter"] = 0,
				["attacker_ship_ids"] = Replies.List(Ten(g => g.Key)), ["attacker_ship_counts"] = Replies.List(Ten(g => g.Sum(u => u.StartCount))),
				["attacker_ship_remain_counts"] = Replies.List(Ten(g => g.Sum(u => u.Count))), ["attacker_ship_levels"] = Replies.List(Ten(g => g.First().Level)),
				["attacker_ship_specializations"] = Replies.List(Ten(g => g.First().Spec)), ["revenge"] = b.Kind == "revenge" ? 1 : 0,
			});
			string unread = iAmAttacker == 1 ? "unread_attack_report_count" : "unread_defense_report_count";
			if (b.Kind != "opening") a.Values[unread] = a.Values.GetValueOrDefault(unread) + 1;
		}

		/// <summary>PlayScript, polled after the end: resultdata; ret -1 when the battle ended without one (retreat before the start).</summary>
		static JsonObject GetWarsimResult(Req r)
		{
			var b = FindBattle(r.State, long.Parse(r.Str("warsimno", "0")), out var keeper);
			if (b == null) return Ok(r, -1);
			Advance(r, b);
			SaveBattle(r, keeper, b);
			if (b.Ended == 0) return Ok(r, 0);
			if (b.Result == null) return Ok(r, -1);
			var o = Ok(r);
			o["resultdata"] = b.Result.DeepClone();
			return o;
		}
	}
}

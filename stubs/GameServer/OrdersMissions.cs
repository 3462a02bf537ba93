// Stand-in for the game's servers: missions (mission.xml), explore (explore2.xml), empire subjugation
// (explore 9000) and the map editor (mapeditor.php). Kept in Account.Areas["missions"]:
//   running{mission_type: {adjutantid, mission_time, choices, ships{unitid: count}}}, reports[] (read by get_messages:
//   reportno, regdate, mission_type, resultno, reward_crystal/gas/antimatter), next_reportno,
//   explore{exploreid: cleared_stageid}, playing{exploreid, stageid, battleid} (the explore battle started last),
//   eexplore{starttime, plays[{accountno, stageid, success, regtime, warsimno}]} (an empire's run: the one its rulers
//   started last), maps{battleid: mapdata[]} (the editor's maps).
// A mission always succeeds (result 1) with the row's rewards. An explore battle's outcome is the battle's to write:
// a win sets explore[exploreid] = stageid, and the empire play's success and warsimno.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace GameServer
{
	public static partial class Orders
	{
		static readonly bool Missions = Add(new Dictionary<string, Func<Req, JsonObject>>
		{
			["get_mission_list_data"] = MissionReply,
			["refresh_mission_list_data"] = MissionReply,
			["get_mission_data"] = MissionReply,
			["play_mission"] = PlayMission,
			["play_mission_now"] = PlayMissionNow,
			["get_explore_data"] = GetExploreData,
			["explore_stage_start"] = ExploreStageStart,
			["get_empire_explore_data"] = EmpireExploreReply,
			["empire_explore_start"] = EmpireExploreStart,
			["get_empire_explore_member"] = GetEmpireExploreMember,
			["get_empire_explore_play_report"] = GetEmpireExplorePlayReport,
			["get_explore_map_data"] = GetExploreMapData,
			["set_explore_map_data"] = SetExploreMapData,
		});

		const int EmpireExploreId = 9000, EmpireExploreRun = 24 * 3600, EmpireExploreRest = 24 * 3600, EmpireExplorePlays = 2;

		static JsonObject MissionArea(Account a)
		{
			if (a.Areas["missions"] is JsonObject m) return m;
			m = new JsonObject { ["running"] = new JsonObject(), ["reports"] = new JsonArray(), ["next_reportno"] = 1, ["explore"] = new JsonObject(), ["maps"] = new JsonObject() };
			a.Areas["missions"] = m;
			return m;
		}

		static XElement MissionRow(int type) { return GameData.Rows("mission").FirstOrDefault(e => GameData.Int(e, "mission_type") == type); }

		static List<int> RequiredShips(XElement row)
		{
			return ((string)row.Attribute("required_ships") ?? "").Split(',').Select(s => int.TryParse(s, out int n) ? n : 0).ToList();
		}

		/// <summary>The shared mission reply (missions that have ended are finished first): userdata, adjutantdata,
		/// missionlistdata (every row of mission.xml, state 2 while running), unitdata; get_mission_data adds missiondata.</summary>
		static JsonObject MissionReply(Req r)
		{
			var a = r.Account;
			var running = (JsonObject)MissionArea(a)["running"];
			foreach (var kv in running.ToList())
				if ((int)kv.Value["mission_time"] <= r.Now) FinishMission(r, int.Parse(kv.Key));
			var o = Ok(r);
			o["userdata"] = Replies.UserData(a, r.Now);
			o["adjutantdata"] = Replies.AdjutantData(a);
			o["unitdata"] = Replies.UnitData(a);
			var list = new JsonArray();
			foreach (var row in GameData.Rows("mission"))
			{
				int type = GameData.Int(row, "mission_type");
				var run = running[type.ToString()];
				list.Add(new JsonObject
				{
					["mission_type"] = type, ["state"] = run != null ? 2 : 1,
					["adjutantid"] = run != null ? (int)run["adjutantid"] : 0, ["mission_time"] = run != null ? (int)run["mission_time"] : 0,
				});
			}
			o["missionlistdata"] = list;
			if (r.Order == "get_mission_data")
			{
				// the row's accidents, each with its share of the row's choices in order ("null" for accidents 4-5 unused)
				var row = MissionRow(r.Int("mission_type"));
				if (row == null) return Ok(r, -1);
				var accidents = row.Elements("accident").Take(5).Select(e => GameData.Int(e, "accidentno")).ToList();
				var choices = row.Elements("choice").Select(e => GameData.Int(e, "choiceno")).ToList();
				int per = accidents.Count == 0 ? 0 : Math.Max(1, Math.Min(3, choices.Count / accidents.Count));
				var data = new JsonObject { ["accidentnos"] = Replies.List(accidents) };
				for (int i = 0; i < 5; i++)
					data["accident" + (i + 1) + "_choices"] = i < accidents.Count ? Replies.List(choices.Skip(i * per).Take(per)) : "null";
				o["missiondata"] = data;
			}
			return o;
		}

		/// <summary>A mission with a free adjutant, the row's ships (taken from the free ships) and one choice per accident,
		/// in a free mission queue; -1 unknown or running, -2 queue full, -3 adjutant busy, -4 too few ships.</summary>
		static JsonObject PlayMission(Req r)
		{
			var a = r.Account;
			int type = r.Int("mission_type");
			var row = MissionRow(type);
			var running = (JsonObject)MissionArea(a)["running"];
			if (row == null || running.ContainsKey(type.ToString())) return Ok(r, -1);
			if (a.Values.GetValueOrDefault("mission_queue_use") >= a.Values.GetValueOrDefault("mission_queue_max")) return Ok(r, -2);
			var adj = a.Adjutants.FirstOrDefault(x => x.Adjutantid == r.Int("adjutantid"));
			if (adj == null || adj.ActionState != 0) return Ok(r, -3);
			var need = RequiredShips(row);
			for (int i = 0; i < need.Count; i++)
				if (need[i] > 0 && Bases.UnitOf(a, 101 + i).Count < need[i]) return Ok(r, -4);
			var ships = new JsonObject();
			for (int i = 0; i < need.Count; i++)
				if (need[i] > 0) { Bases.UnitForChange(a, 101 + i).Count -= need[i]; ships[(101 + i).ToString()] = need[i]; }
			int end = r.Now + GameData.Int(row, "required_time") * 60;
			adj.ActionState = 2;
			adj.ActionCompleteTime = end;
			var choices = new JsonArray();
			for (int i = 1; r.Form.ContainsKey("choice" + i); i++) choices.Add(r.Int("choice" + i));
			running[type.ToString()] = new JsonObject { ["adjutantid"] = adj.Adjutantid, ["mission_time"] = end, ["choices"] = choices, ["ships"] = ships };
			a.Values["mission_queue_use"] = a.Values.GetValueOrDefault("mission_queue_use") + 1;
			r.Changed = true;
			return MissionReply(r);
		}

		/// <summary>A running mission ends now for (minutes left + 1) star credits (gift credits first); -10002 without them.</summary>
		static JsonObject PlayMissionNow(Req r)
		{
			var a = r.Account;
			int type = r.Int("mission_type");
			var run = MissionArea(a)["running"][type.ToString()];
			if (run == null) return Ok(r, -1);
			int cost = Math.Max(0, (int)run["mission_time"] - r.Now - 1) / 60 + 1; // whole seconds left, as the client counts them
			if (!SpendStarcredit(a, cost)) return Ok(r, -10002);
			FinishMission(r, type);
			var o = MissionReply(r);
			o["userdata"]["starcredit_changed"] = 1;
			return o;
		}

		/// <summary>Ends a running mission: ships and adjutant back, the row's rewards (up to the maxima), a report.</summary>
		static void FinishMission(Req r, int type)
		{
			var a = r.Account;
			var area = MissionArea(a);
			var running = (JsonObject)area["running"];
			var run = running[type.ToString()];
			var row = MissionRow(type);
			foreach (var kv in (JsonObject)run["ships"]) Bases.UnitForChange(a, int.Parse(kv.Key)).Count += (int)kv.Value;
			var adj = a.Adjutants.FirstOrDefault(x => x.Adjutantid == (int)run["adjutantid"]);
			if (adj != null) { adj.ActionState = 0; adj.ActionCompleteTime = 0; }
			running.Remove(type.ToString());
			Bases.Accrue(a, r.Now);
			int crystal = GameData.Int(row, "reward_crystal"), gas = GameData.Int(row, "reward_gas"), antimatter = GameData.Int(row, "reward_antimatter");
			a.Crystal = Math.Max(a.Crystal, Math.Min(a.Crystal + crystal, a.Values.GetValueOrDefault("crystal_max")));
			a.Gas = Math.Max(a.Gas, Math.Min(a.Gas + gas, a.Values.GetValueOrDefault("gas_max")));
			a.Antimatter = Math.Max(a.Antimatter, Math.Min(a.Antimatter + antimatter, a.Values.GetValueOrDefault("antimatter_max")));
			a.Values["mission_queue_use"] = Math.Max(0, a.Values.GetValueOrDefault("mission_queue_use") - 1);
			a.Values["unread_mission_report_count"] = a.Values.GetValueOrDefault("unread_mission_report_count") + 1;
			int no = (int)area["next_reportno"];
			area["next_reportno"] = no + 1;
			((JsonArray)area["reports"]).Add(new JsonObject
			{
				["reportno"] = no, ["regdate"] = Math.Min(r.Now, (int)run["mission_time"]), ["mission_type"] = type, ["resultno"] = 1,
				["reward_crystal"] = crystal, ["reward_gas"] = gas, ["reward_antimatter"] = antimatter,
			});
			r.Changed = true;
		}

		// ---------------------------------------------------------------- explore

		static XElement ExploreRow(int id) { return GameData.Rows("explore2").FirstOrDefault(e => GameData.Int(e, "exploreid") == id); }

		static int Cleared(Account a, int exploreid) { return (int?)MissionArea(a)["explore"][exploreid.ToString()] ?? 0; }

		/// <summary>userdata and exploredata: the cleared stage of every normal explore that is open.</summary>
		static JsonObject GetExploreData(Req r)
		{
			var o = Ok(r);
			o["userdata"] = Replies.UserData(r.Account, r.Now);
			var list = new JsonArray();
			foreach (var e in GameData.Rows("explore2").Where(e => (string)e.Attribute("exploretype") != "empire" && (string)e.Attribute("locked") != "true"))
				list.Add(new JsonObject { ["exploreid"] = GameData.Int(e, "exploreid"), ["cleared_stageid"] = Cleared(r.Account, GameData.Int(e, "exploreid")) });
			o["exploredata"] = list;
			return o;
		}

		/// <summary>Starts a stage's battle for 1 energy: a normal stage up to the one after the cleared one (else -2);
		/// an empire stage by the empire's rules (-12 no empire, -13 not running, -14 cleared by this player,
		/// -15 another member is on it, -16 no plays left). -1 without energy. playing{} tells the battle which stage it is.</summary>
		static JsonObject ExploreStageStart(Req r)
		{
			var a = r.Account;
			int exploreid = r.Int("exploreid"), stageid = r.Int("stageid");
			var row = ExploreRow(exploreid);
			if (row == null || !row.Elements().Any(s => GameData.Int(s, "stageid") == stageid)) return Ok(r, -2);
			JsonObject run = null;
			if (exploreid == EmpireExploreId)
			{
				if (a.Empireno <= 0) return Ok(r, -12);
				run = EmpireRun(r);
				if (EmpireState(run, r.Now) != 1) return Ok(r, -13);
				var plays = Plays(run);
				if (plays.Any(p => (long)p["accountno"] == a.Accountno && (int)p["stageid"] == stageid && (int)p["success"] == 1)) return Ok(r, -14);
				if (r.State.Accounts.Any(x => x != a && x.Empireno == a.Empireno && (int?)x.Areas["missions"]?["playing"]?["battleid"] == exploreid + stageid)) return Ok(r, -15);
				if (plays.Count(p => (long)p["accountno"] == a.Accountno) >= EmpireExplorePlays) return Ok(r, -16);
			}
			else if (stageid > Cleared(a, exploreid) + 1) return Ok(r, -2);
			Bases.Accrue(a, r.Now);
			bool unlimited = a.Values.GetValueOrDefault("energy_unlimited_time") > r.Now;
			if (!unlimited && a.Energy < 1) return Ok(r, -1);
			if (!unlimited) a.Energy--;
			MissionArea(a)["playing"] = new JsonObject { ["exploreid"] = exploreid, ["stageid"] = stageid, ["battleid"] = exploreid + stageid };
			if (run != null)
				((JsonArray)run["plays"]).Add(new JsonObject { ["accountno"] = a.Accountno, ["stageid"] = stageid, ["success"] = 0, ["regtime"] = r.Now, ["warsimno"] = 0L });
			r.Changed = true;
			return Ok(r);
		}

		// ---------------------------------------------------------------- empire subjugation (explore 9000)

		/// <summary>The empire's run: kept by the member who started the latest one (an empty one if none).</summary>
		static JsonObject EmpireRun(Req r)
		{
			var a = r.Account;
			var run = r.State.Accounts.Where(x => x.Empireno == a.Empireno).Select(x => x.Areas["missions"]?["eexplore"] as JsonObject)
				.Where(x => x != null).OrderByDescending(x => (int)x["starttime"]).FirstOrDefault();
			return run ?? new JsonObject { ["starttime"] = 0, ["plays"] = new JsonArray() };
		}

		static List<JsonNode> Plays(JsonObject run) { return ((JsonArray)run["plays"]).ToList(); }

		/// <summary>0 can start, 1 running (24 h from the start), 2 resting (the next 24 h).</summary>
		static int EmpireState(JsonObject run, int now)
		{
			int start = (int)run["starttime"];
			return start == 0 || now >= start + EmpireExploreRun + EmpireExploreRest ? 0 : now < start + EmpireExploreRun ? 1 : 2;
		}

		/// <summary>The empire's run: state and its end, stages, cleared stages, this player's rewards (stages it won)
		/// and plays left; empireexploredata for each stage while it runs.</summary>
		static JsonObject EmpireExploreReply(Req r)
		{
			var a = r.Account;
			if (a.Empireno <= 0) return Ok(r, -12);
			var run = EmpireRun(r);
			int state = EmpireState(run, r.Now), start = (int)run["starttime"];
			var stages = ExploreRow(EmpireExploreId)?.Elements().ToList() ?? new List<XElement>();
			var plays = state == 0 ? new List<JsonNode>() : Plays(run);
			var won = plays.Where(p => (int)p["success"] == 1).Select(p => (int)p["stageid"]).Distinct().ToList();
			var mineWon = stages.Where(s => plays.Any(p => (long)p["accountno"] == a.Accountno && (int)p["success"] == 1 && (int)p["stageid"] == GameData.Int(s, "stageid"))).ToList();
			var o = Ok(r);
			o["explore_state"] = state;
			o["explore_endtime"] = state == 1 ? start + EmpireExploreRun : state == 2 ? start + EmpireExploreRun + EmpireExploreRest : 0;
			o["explore_stagecount"] = stages.Count;
			o["explore_stageclearcount"] = won.Count;
			o["explore_rewarded_crystal"] = mineWon.Sum(s => GameData.Int(s, "reward_crystal"));
			o["explore_rewarded_gas"] = mineWon.Sum(s => GameData.Int(s, "reward_gas"));
			o["explore_rewarded_antimatter"] = mineWon.Sum(s => GameData.Int(s, "reward_antimatter"));
			o["explore_stage_playcount"] = EmpireExplorePlays - plays.Count(p => (long)p["accountno"] == a.Accountno);
			var list = new JsonArray();
			if (state == 1)
				foreach (var s in stages)
				{
					int id = EmpireExploreId + GameData.Int(s, "stageid");
					bool playing = r.State.Accounts.Any(x => x.Empireno == a.Empireno && (int?)x.Areas["missions"]?["playing"]?["battleid"] == id);
					list.Add(new JsonObject { ["explorestageid"] = id, ["battleid"] = id, ["is_cleared"] = won.Contains(id - EmpireExploreId) ? 1 : 0, ["is_playing"] = playing ? 1 : 0 });
				}
			o["empireexploredata"] = list;
			return o;
		}

		/// <summary>The emperor or a minister starts the empire's run when it can start (-2 otherwise); -1 no authority.</summary>
		static JsonObject EmpireExploreStart(Req r)
		{
			var a = r.Account;
			var e = EmpireOf(r, EmpireBookOf(r));
			if (e == null || !RulesEmpire(e, a.Accountno) || r.Int("exploreid") != EmpireExploreId) return Ok(r, -1);
			if (EmpireState(EmpireRun(r), r.Now) != 0) return Ok(r, -2);
			MissionArea(a)["eexplore"] = new JsonObject { ["starttime"] = r.Now, ["plays"] = new JsonArray() };
			r.Changed = true;
			return EmpireExploreReply(r);
		}

		/// <summary>memberdata: every member of the empire with the stages it played in this run and whether it won them.</summary>
		static JsonObject GetEmpireExploreMember(Req r)
		{
			var a = r.Account;
			if (a.Empireno <= 0) return Ok(r, -1);
			var run = EmpireRun(r);
			var plays = EmpireState(run, r.Now) == 0 ? new List<JsonNode>() : Plays(run);
			var list = new JsonArray();
			foreach (var m in r.State.Accounts.Where(x => x.Empireno == a.Empireno))
			{
				var mine = plays.Where(p => (long)p["accountno"] == m.Accountno).ToList();
				list.Add(new JsonObject
				{
					["plays"] = Replies.List(mine.Select(p => (int)p["stageid"])), ["playssuccess"] = Replies.List(mine.Select(p => (int)p["success"])),
					["accountno"] = m.Accountno, ["nickname"] = m.Nickname, ["userlevel"] = m.Values.GetValueOrDefault("userlevel"),
					["ranking_point"] = m.Values.GetValueOrDefault("ranking_point"), ["rank"] = RankOf(r, m),
				});
			}
			var o = Ok(r);
			o["memberdata"] = list;
			return o;
		}

		/// <summary>reportdata: the plays of a stage in this run, newest first ("null" when there are none).</summary>
		static JsonObject GetEmpireExplorePlayReport(Req r)
		{
			var run = EmpireRun(r);
			int stageid = r.Int("stageid");
			var list = new JsonArray();
			if (r.Account.Empireno > 0 && EmpireState(run, r.Now) != 0)
				foreach (var p in Plays(run).Where(p => (int)p["stageid"] == stageid).OrderByDescending(p => (int)p["regtime"]))
				{
					var m = r.State.FindNo((long)p["accountno"]);
					list.Add(new JsonObject
					{
						["warsimno"] = (long)p["warsimno"], ["warserver"] = r.ServerUri, ["regtime"] = (int)p["regtime"], ["success"] = (int)p["success"],
						["accountno"] = m?.Accountno ?? 0, ["nickname"] = m?.Nickname ?? "", ["userlevel"] = m?.Values.GetValueOrDefault("userlevel") ?? 0,
						["ranking_point"] = m?.Values.GetValueOrDefault("ranking_point") ?? 0, ["rank"] = m == null ? 0 : RankOf(r, m),
					});
				}
			var o = Ok(r);
			o["reportdata"] = list.Count > 0 ? list : "null";
			return o;
		}

		// ---------------------------------------------------------------- map editor (mapeditor.php)

		static readonly string[] MapFields = { "owner_type", "unitno", "unitid", "unitlevel", "unitcount", "specialization_id", "posx", "posy", "patrol_posx", "patrol_posy", "crystal", "gas", "antimatter" };
		static readonly string[] MapForm = { "owner_types", "unitnos", "unitids", "unitlevels", "unitcounts", "specialization_ids", "posxs", "posys", "patrol_posxs", "patrol_posys", "crystals", "gass", "antimatters" };

		/// <summary>battleid and the map saved under it (empty if none).</summary>
		static JsonObject GetExploreMapData(Req r)
		{
			int battleid = r.Int("battleid");
			var o = Ok(r);
			o["battleid"] = battleid;
			o["mapdata"] = MissionArea(r.Account)["maps"][battleid.ToString()]?.DeepClone() ?? new JsonArray();
			return o;
		}

		/// <summary>Saves the map of a battleid from its comma lists (one unit per position); -1 if the lists differ in length.</summary>
		static JsonObject SetExploreMapData(Req r)
		{
			var lists = MapForm.Select(f => r.Str(f).Split(',', StringSplitOptions.RemoveEmptyEntries)).ToList();
			if (lists.Any(l => l.Length != lists[0].Length)) return Ok(r, -1);
			var map = new JsonArray();
			for (int i = 0; i < lists[0].Length; i++)
			{
				var unit = new JsonObject();
				for (int f = 0; f < MapFields.Length; f++) unit[MapFields[f]] = int.TryParse(lists[f][i], out int v) ? v : 0;
				map.Add(unit);
			}
			MissionArea(r.Account)["maps"][r.Int("battleid").ToString()] = map;
			r.Changed = true;
			return Ok(r);
		}
	}
}

// Stand-in for the game's servers: the reply parts that many orders share, with the names and types the client's
// parsers read (UserInfo.UpdateUserInfo / UpdateUnitInfo / UpdateUnitSpecializationInfo / UpdateDefenseInfo).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class Replies
	{
		/// <summary>The float fields of userdata, in the parser's order.</summary>
		public static readonly string[] UserFloats =
		{
			"reduce_build_cost_by_research", "reduce_defense_cost_by_research", "reduce_research_cost_by_research",
			"reduce_ship_cost_by_research", "reduce_ship_upgrade_cost_by_research", "reduce_build_cost", "reduce_build_time",
			"reduce_defense_cost", "reduce_defense_time", "reduce_ship_cost", "reduce_ship_time", "reduce_research_cost",
			"reduce_research_time", "reduce_crystal_cost", "reduce_gas_cost", "reduce_antimatter_cost",
			"increase_crystal_resource", "increase_gas_resource", "increase_antimatter_resource", "increase_trade_resource",
			"increase_debris_resource", "increase_asteroid_resource", "increase_dark_trade_resource", "increase_inspection_gain",
			"increase_exp_gain", "increase_max_energy", "increase_satellite_refund",
		};

		/// <summary>The userdata fields that ask the client for a notice (level up, league up, attendance, briefing).</summary>
		static readonly string[] Notices =
		{
			"levelup_notify_required", "leagueup_notify_required", "daily_point_now", "briefing_gather_crystal", "briefing_gather_gas",
			"briefing_gather_antimatter", "briefing_stolen_crystal", "briefing_stolen_gas", "briefing_stolen_antimatter",
		};

		/// <summary>userdata{}: applied by the client only when its own ret &gt; 0.</summary>
		public static JsonObject UserData(Account a, int now)
		{
			Bases.Accrue(a, now);
			var o = new JsonObject { ["ret"] = 1 };
			foreach (var kv in a.Values) o[kv.Key] = kv.Value;
			foreach (string k in Notices) if (a.Values.ContainsKey(k)) a.Values[k] = 0; // arrival notices go out once
			o["userenergy"] = a.Energy;
			o["userenergy_nextup_time"] = a.EnergyTime + Bases.EnergyPeriod;
			foreach (string res in new[] { "crystal", "gas", "antimatter" })
			{
				o[res] = res == "crystal" ? a.Crystal : res == "gas" ? a.Gas : a.Antimatter;
				o[res + "_inc_hour"] = Bases.IncHour(a, res, now);
				o[res + "_last_update"] = a.ResourceTime;
				if (!a.Values.ContainsKey(res + "_max")) o[res + "_max"] = 0;
			}
			o["starcredit_changed"] = 0;
			o["current_skillcard_count"] = a.Skillcards.Count;
			foreach (string f in UserFloats) o[f] = a.Floats.GetValueOrDefault(f);
			// "null" = no adjutant levelled up (the parser splits any other text as {a,b}).
			o["levelup_adjutant_ids"] = "null";
			o["levelup_adjutant_levels"] = "null";
			return o;
		}

		/// <summary>unitdata[]: one row per unit kind.</summary>
		public static JsonArray UnitData(Account a)
		{
			var arr = new JsonArray();
			foreach (int id in Bases.UnitIds(a))
			{
				var u = Bases.UnitOf(a, id);
				arr.Add(new JsonObject
				{
					["unitid"] = id, ["free_unit_level"] = u.Level, ["free_unit_count"] = u.Count,
					["free_unit_specialization_id"] = u.SpecializationId, ["all_unit_maxcount"] = u.Maxcount,
				});
			}
			return arr;
		}

		/// <summary>unitspecializationdata[]: every specialization of every unit kind (the client looks up unitid*100+0).</summary>
		public static JsonArray UnitSpecializationData(Account a)
		{
			var arr = new JsonArray();
			foreach (int id in Bases.UnitIds(a))
			{
				var specs = GameData.SpecializationIds(id);
				foreach (int spec in Bases.UnitOf(a, id).SpecLevels.Keys) if (!specs.Contains(spec)) specs.Add(spec);
				foreach (int spec in specs)
					arr.Add(new JsonObject { ["unitid"] = id, ["specialization_id"] = spec, ["specialization_unitlevel"] = Bases.SpecLevel(a, id, spec) });
			}
			return arr;
		}

		/// <summary>defensedata[]: the units placed on the base.</summary>
		public static JsonArray DefenseData(Account a)
		{
			var arr = new JsonArray();
			foreach (var d in a.Defense.OrderBy(d => d.Unitno))
			{
				arr.Add(new JsonObject
				{
					["unitno"] = d.Unitno, ["unitid"] = d.Unitid, ["unitlevel"] = d.Unitlevel, ["unitcount"] = d.Unitcount,
					["x"] = d.X, ["y"] = d.Y, ["patrol_x"] = d.PatrolX, ["patrol_y"] = d.PatrolY,
					["crystal"] = d.Crystal, ["gas"] = d.Gas, ["antimatter"] = d.Antimatter,
					["destroyed"] = d.Destroyed, ["upgrade_complete_time"] = d.UpgradeCompleteTime,
				});
			}
			return arr;
		}

		/// <summary>adjutantdata[]: the hired adjutants with the cards in their three extra slots.</summary>
		public static JsonArray AdjutantData(Account a)
		{
			var arr = new JsonArray();
			foreach (var j in a.Adjutants)
			{
				var o = new JsonObject
				{
					["adjutantid"] = j.Adjutantid, ["levelno"] = j.Levelno, ["exp"] = j.Exp, ["expmax"] = j.Expmax,
					["action_complete_time"] = j.ActionCompleteTime, ["action_state"] = j.ActionState,
				};
				for (int slot = 1; slot <= 3; slot++)
				{
					var c = a.Skillcards.FirstOrDefault(x => x.EquippedAdjutantid == j.Adjutantid && x.EquippedAdjutantslot == slot);
					o["additional_skillcardno" + slot] = c?.Skillcardno ?? 0;
					o["additional_skillcardid" + slot] = c?.Skillcardid ?? 0;
					o["additional_skillcardclass" + slot] = c?.Skillcardclass ?? 0;
				}
				arr.Add(o);
			}
			return arr;
		}

		/// <summary>adjutantskillcarddata[]: the skill cards the account holds.</summary>
		public static JsonArray SkillcardData(Account a)
		{
			var arr = new JsonArray();
			foreach (var c in a.Skillcards)
				arr.Add(new JsonObject
				{
					["skillcardno"] = c.Skillcardno, ["skillcardid"] = c.Skillcardid, ["skillcardclass"] = c.Skillcardclass,
					["regtime"] = c.Regtime, ["equipped_adjutantid"] = c.EquippedAdjutantid, ["equipped_adjutantslot"] = c.EquippedAdjutantslot,
				});
			return arr;
		}

		/// <summary>A list field as the client splits it: "{a,b,c}".</summary>
		public static string List<T>(IEnumerable<T> items)
		{
			return "{" + string.Join(",", items) + "}";
		}
	}
}

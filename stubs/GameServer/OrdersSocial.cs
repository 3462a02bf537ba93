// Stand-in for the game's servers: the orders between players (friends, profiles, visits and mock battles,
// ranking and fleet support). Each account keeps its side in Areas["Social"]: friends {accountno: {regdate, give,
// take}}, requests {accountno: {is_sender (1 = the other one asked), regdate}}, intro, support {ship_id, friendno,
// count, spec, level} (the ships' end: Account.SupportRemainTime); friendships and requests are written on both accounts. The Rival asks every new player
// to be friends and asks its friends for fighters; as a friend it answers a player's request for ships at once (nobody
// else plays it). Ranks follow ranking_point among the players with a nickname; empires are those of the empire
// orders (OrdersEmpire.cs), by their score.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Orders
	{
		static readonly bool Social = Add(new Dictionary<string, Func<Req, JsonObject>>
		{
			["get_friend"] = r => FriendReply(r, 1, "frienddata", "friendrequestdata"),
			["get_friend_recommend"] = GetFriendRecommend,
			["get_friend_search"] = GetFriendSearch,
			["add_friend_request"] = AddFriendRequest,
			["accept_friend_request"] = AcceptFriendRequest,
			["cancel_friend_request"] = CancelFriendRequest,
			["delete_friend"] = DeleteFriend,
			["get_player_info"] = GetPlayerInfo,
			["get_profile_data"] = GetProfileData,
			["get_visit_info"] = GetVisitInfo,
			["get_defense_visit_data"] = GetDefenseVisitData,
			["get_exercise_info"] = GetExerciseInfo,
			["get_player_accum_ranking_one"] = MyRank,
			["get_player_ranking_one"] = MyRank,
			["get_player_rank_reward"] = MyRank,
			["get_empire_ranking_one"] = MyEmpireRank,
			["get_player_ranking_list"] = RankingList,
			["get_player_accum_ranking_list"] = RankingList,
			["get_empire_ranking_list"] = EmpireRankingList,
			["set_player_intro"] = SetPlayerIntro,
			["get_support_data"] = r => SupportReply(r, 1),
			["support_request"] = SupportRequest,
			["support_request_cancel"] = SupportRequestCancel,
			["support_request_return"] = SupportRequestReturn,
			["support_friend"] = SupportFriend,
		});

		const int MaxFriends = 50, SupportSeconds = 24 * 3600;

		/// <summary>The account's social data, made on first use (a new player gets the Rival's friend request).</summary>
		static JsonObject SocialOf(Req r, Account a)
		{
			if (a.Areas["Social"] is JsonObject s) return s;
			s = new JsonObject { ["friends"] = new JsonObject(), ["requests"] = new JsonObject(), ["intro"] = "", ["support"] = new JsonObject() };
			a.Areas["Social"] = s;
			r.Changed = true;
			var rival = r.State.Rival;
			if (a == rival) s["support"]["ship_id"] = 102; // the Rival asks its friends for fighters
			else if (rival != null) Link(r, rival, a, "requests");
			return s;
		}

		static JsonObject Part(Req r, Account a, string part) { return SocialOf(r, a)[part].AsObject(); }

		/// <summary>Writes a request (from asks to) or a friendship on both accounts.</summary>
		static void Link(Req r, Account from, Account to, string part)
		{
			foreach (var (x, y) in new[] { (from, to), (to, from) })
			{
				Part(r, x, "requests").Remove(y.Accountno.ToString());
				Part(r, x, part)[y.Accountno.ToString()] = part == "requests"
					? new JsonObject { ["is_sender"] = x == to ? 1 : 0, ["regdate"] = r.Now }
					: new JsonObject { ["regdate"] = r.Now, ["give"] = 0, ["take"] = 0 };
			}
			r.Changed = true;
		}

		static void Unlink(Req r, Account a, Account b, string part)
		{
			Part(r, a, part).Remove(b.Accountno.ToString());
			Part(r, b, part).Remove(a.Accountno.ToString());
			r.Changed = true;
		}

		static bool Has(Req r, Account a, Account b, string part) { return Part(r, a, part).ContainsKey(b.Accountno.ToString()); }

		/// <summary>The account of a form field's number (the empire list made first, so that the Rival's empire is known).</summary>
		static Account AccountOf(Req r, string field)
		{
			EmpireBookOf(r);
			long no = long.TryParse(r.Str(field), out long n) ? n : 0;
			return r.State.FindNo(no);
		}

		static int Value(Account a, string name) { return a.Values.GetValueOrDefault(name); }

		// ---------------------------------------------------------------- friends

		/// <summary>S.friend: one row of the friend popup; entry = this account's friends/requests entry of the other one.</summary>
		static JsonObject FriendRow(Req r, Account other, JsonNode entry)
		{
			return new JsonObject
			{
				["accountno"] = other.Accountno, ["gameserverid"] = 1, ["nickname"] = other.Nickname,
				["userlevel"] = Value(other, "userlevel"), ["ranking_point"] = Value(other, "ranking_point"), ["rank"] = RankOf(r, other),
				["defense_power"] = Value(other, "defense_power"), ["give_support_count"] = (int?)entry?["give"] ?? 0,
				["take_support_count"] = (int?)entry?["take"] ?? 0, ["regdate"] = (int?)entry?["regdate"] ?? 0,
				["is_sender"] = (int?)entry?["is_sender"] ?? 0,
			};
		}

		static JsonArray FriendRows(Req r, Account a, string part)
		{
			var arr = new JsonArray();
			foreach (var kv in Part(r, a, part))
			{
				var other = r.State.FindNo(long.Parse(kv.Key));
				if (other != null) arr.Add(FriendRow(r, other, kv.Value));
			}
			return arr;
		}

		/// <summary>ret and the friend lists named (frienddata = friends, friendrequestdata = requests).</summary>
		static JsonObject FriendReply(Req r, int ret, params string[] fields)
		{
			var o = Ok(r, ret);
			foreach (string f in fields) o[f] = FriendRows(r, r.Account, f == "frienddata" ? "friends" : "requests");
			return o;
		}

		static IEnumerable<Account> Others(Req r)
		{
			return r.State.Accounts.Where(x => x != r.Account && !string.IsNullOrEmpty(x.Nickname));
		}

		/// <summary>Up to 10 players who are neither friends nor in a request with this one.</summary>
		static JsonObject GetFriendRecommend(Req r)
		{
			var o = Ok(r);
			o["friendrecommenddata"] = new JsonArray(Others(r).Where(x => !Has(r, r.Account, x, "friends") && !Has(r, r.Account, x, "requests"))
				.Take(10).Select(x => (JsonNode)FriendRow(r, x, null)).ToArray());
			return o;
		}

		/// <summary>Players whose nickname contains the text (any case).</summary>
		static JsonObject GetFriendSearch(Req r)
		{
			string text = r.Str("nickname").Trim();
			var o = Ok(r);
			o["friendsearchdata"] = new JsonArray(Others(r).Where(x => text != "" && x.Nickname.Contains(text, StringComparison.OrdinalIgnoreCase))
				.Take(20).Select(x => (JsonNode)FriendRow(r, x, null)).ToArray());
			return o;
		}

		/// <summary>-100 no such player, -3 already friends, -14 a request is pending, -2 own list full, -1 theirs full.</summary>
		static JsonObject AddFriendRequest(Req r)
		{
			var a = r.Account;
			var b = AccountOf(r, "friendno");
			int ret = b == null || b == a ? -100 : Has(r, a, b, "friends") ? -3 : Has(r, a, b, "requests") ? -14
				: Part(r, a, "friends").Count >= MaxFriends ? -2 : Part(r, b, "friends").Count >= MaxFriends ? -1 : 1;
			if (ret > 0) Link(r, a, b, "requests");
			return FriendReply(r, ret, "friendrequestdata");
		}

		/// <summary>A request the other player sent becomes a friendship (-100 if there is none, -2/-1 a list is full).</summary>
		static JsonObject AcceptFriendRequest(Req r)
		{
			var a = r.Account;
			var b = AccountOf(r, "friendno");
			bool asked = b != null && (int?)Part(r, a, "requests")[b.Accountno.ToString()]?["is_sender"] == 1;
			int ret = !asked ? -100 : Part(r, a, "friends").Count >= MaxFriends ? -2 : Part(r, b, "friends").Count >= MaxFriends ? -1 : 1;
			if (ret > 0) Link(r, b, a, "friends");
			return FriendReply(r, ret, "frienddata", "friendrequestdata");
		}

		/// <summary>Refuses a received request or withdraws a sent one.</summary>
		static JsonObject CancelFriendRequest(Req r)
		{
			var b = AccountOf(r, "friendno");
			bool had = b != null && Has(r, r.Account, b, "requests");
			if (had) Unlink(r, r.Account, b, "requests");
			return FriendReply(r, had ? 1 : -100, "friendrequestdata");
		}

		static JsonObject DeleteFriend(Req r)
		{
			var b = AccountOf(r, "friendno");
			bool had = b != null && Has(r, r.Account, b, "friends");
			if (had) Unlink(r, r.Account, b, "friends");
			return FriendReply(r, had ? 1 : -100, "frienddata");
		}

		// ---------------------------------------------------------------- other players

		/// <summary>PlayerInfoPopup: who the player is and its empire (ret 0: no such player).</summary>
		static JsonObject GetPlayerInfo(Req r)
		{
			var b = AccountOf(r, "accountno");
			if (b == null) return Ok(r, 0);
			var o = Ok(r);
			o["is_me"] = b == r.Account ? 1 : 0;
			o["is_friend"] = Has(r, r.Account, b, "friends") ? 1 : 0;
			o["nickname"] = b.Nickname;
			o["gameserver"] = r.ServerUri;
			o["empireno"] = b.Empireno;
			var e = EmpireBookOf(r).Empires.FirstOrDefault(x => x.Empireno == b.Empireno && b.Empireno > 0);
			o["empirename"] = e?.Name ?? "";
			EmpireMark(o, e ?? new EmpireRow());
			return o;
		}

		/// <summary>PlayerInfoPopup, from the player's game server: level, production, research effects, ranks and
		/// achievements (battle totals are not kept: 0), ship kinds, adjutants and skill cards.</summary>
		static JsonObject GetProfileData(Req r)
		{
			var b = AccountOf(r, "playerno");
			if (b == null) return Ok(r, 0);
			Bases.Accrue(b, r.Now);
			var p = new JsonObject();
			foreach (string f in new[] { "userlevel", "userexp", "userexpmax", "defense_power", "crystal_max", "gas_max", "antimatter_max" }) p[f] = Value(b, f);
			foreach (string res in new[] { "crystal", "gas", "antimatter" })
			{
				p[res] = (int)(res == "crystal" ? b.Crystal : res == "gas" ? b.Gas : b.Antimatter);
				p[res + "_inc_hour"] = Bases.IncHour(b, res, r.Now);
				p[res + "_inc_hour_add"] = 0;
			}
			foreach (string f in Replies.UserFloats.Concat(new[] { "increase_shield_time", "reduce_stolen_resources", "increase_satellite_hp", "increase_ship_hp" }))
				p[f] = b.Floats.GetValueOrDefault(f);
			int rank = RankOf(r, b), count = Ranked(r).Count, percent = count > 0 ? 100 * rank / count : 0, point = Value(b, "ranking_point");
			foreach (string k in new[] { "rank", "rank_max", "rank_accum", "rank_accum_max" }) p[k] = rank;
			foreach (string k in new[] { "rank_percent", "rank_percent_max", "rank_accum_percent", "rank_accum_percent_max" }) p[k] = percent;
			foreach (string k in new[] { "ranking_point", "ranking_point_max", "ranking_point_accum", "ranking_point_accum_max" }) p[k] = point;
			foreach (string k in new[] { "attack_win_total", "attack_win_continuous", "attack_win_continuous_max", "attack_perfect_total",
				"attack_perfect_continuous", "attack_perfect_continuous_max", "attack_destroy_core_total", "attack_destroy_ship_total",
				"defense_win_total", "defense_destroy_ship_total", "debris_total", "debris_max", "crystal_steal_total", "gas_steal_total",
				"antimatter_steal_total", "steal_max", "progress_build", "progress_research", "mission_play_total" }) p[k] = 0;
			p["support_total"] = Part(r, b, "friends").Sum(kv => (int?)kv.Value["give"] ?? 0);
			var o = Ok(r);
			o["profiledata"] = p;
			// the ship kinds as unit.xml names them (without the stand-in row 0 that the own base's reply adds)
			o["unitspecializationdata"] = new JsonArray(Replies.UnitSpecializationData(b).Where(x => (int)x["specialization_id"] != 0).Select(x => x.DeepClone()).ToArray());
			o["adjutantdata"] = Replies.AdjutantData(b);
			o["adjutantskillcarddata"] = Replies.SkillcardData(b);
			r.Changed = true;
			return o;
		}

		/// <summary>GameManager: the player to visit and its game server (this one).</summary>
		static JsonObject GetVisitInfo(Req r)
		{
			var b = AccountOf(r, "accountno");
			if (b == null) return Ok(r, 0);
			var o = Ok(r);
			o["is_me"] = b == r.Account ? 1 : 0;
			o["accountno"] = b.Accountno;
			o["nickname"] = b.Nickname;
			o["gameserver"] = r.ServerUri;
			o["shieldtime"] = b.Shieldtime;
			return o;
		}

		/// <summary>GameManager: the visited player's base (Defense scene in visit mode).</summary>
		static JsonObject GetDefenseVisitData(Req r)
		{
			var b = AccountOf(r, "playerno");
			if (b == null) return Ok(r, 0);
			var o = Ok(r);
			o["visituserdata"] = Replies.UserData(b, r.Now);
			o["visituserdata"]["rank"] = RankOf(r, b); // its place now (its stored rank is of its own last request)
			o["unitdata"] = Replies.UnitData(b);
			o["defensedata"] = Replies.DefenseData(b);
			r.Changed = true;
			return o;
		}

		/// <summary>GameManager: whether a mock battle is allowed (the client tests friend or same empire).</summary>
		static JsonObject GetExerciseInfo(Req r)
		{
			var b = AccountOf(r, "accountno");
			if (b == null) return Ok(r, 0);
			var o = Ok(r);
			o["is_me"] = b == r.Account ? 1 : 0;
			o["is_friend"] = Has(r, r.Account, b, "friends") ? 1 : 0;
			o["accountno"] = b.Accountno;
			o["empireno"] = b.Empireno;
			return o;
		}

		// ---------------------------------------------------------------- ranking

		/// <summary>The players with a nickname by ranking_point (then by account number): rank = index + 1.</summary>
		static List<Account> Ranked(Req r)
		{
			return r.State.Accounts.Where(x => !string.IsNullOrEmpty(x.Nickname))
				.OrderByDescending(x => Value(x, "ranking_point")).ThenBy(x => x.Accountno).ToList();
		}

		public static int RankOf(Req r, Account a) { return Ranked(r).IndexOf(a) + 1; }

		/// <summary>rank and rank_last (the number of ranked players); season and accumulated ranks are the same ranking.</summary>
		static JsonObject MyRank(Req r)
		{
			var o = Ok(r);
			o["rank"] = RankOf(r, r.Account);
			o["rank_last"] = Ranked(r).Count;
			return o;
		}

		/// <summary>rankdata[] from rank `rank`, `count` rows (the accumulated list also carries the intro).</summary>
		static JsonObject RankingList(Req r)
		{
			var list = Ranked(r);
			int first = Math.Max(1, r.Int("rank", 1));
			var arr = new JsonArray();
			for (int i = first - 1; i < list.Count && i < first - 1 + r.Int("count", 20); i++)
			{
				var x = list[i];
				arr.Add(new JsonObject
				{
					["accountno"] = x.Accountno, ["nickname"] = x.Nickname, ["userlevel"] = Value(x, "userlevel"),
					["ranking_point"] = Value(x, "ranking_point"), ["rank"] = i + 1, ["rank_accum"] = i + 1,
					["ranking_point_accum"] = Value(x, "ranking_point"), ["intro"] = (string)SocialOf(r, x)["intro"] ?? "",
				});
			}
			var o = Ok(r);
			o["rankdata"] = arr;
			return o;
		}

		/// <summary>The player's introduction on the accumulated ranking.</summary>
		static JsonObject SetPlayerIntro(Req r)
		{
			SocialOf(r, r.Account)["intro"] = r.Str("intro");
			r.Changed = true;
			return Ok(r);
		}

		/// <summary>The empires of the empire orders by score (their members' ranking points).</summary>
		static List<EmpireRow> RankedEmpires(Req r)
		{
			return EmpireBookOf(r).Empires.OrderByDescending(e => EmpireScore(r, e)).ThenBy(e => e.Empireno).ToList();
		}

		static JsonObject MyEmpireRank(Req r)
		{
			var list = RankedEmpires(r);
			var o = Ok(r);
			o["rank"] = list.FindIndex(e => e.Members.Any(m => m.Accountno == r.Account.Accountno && m.IsMember == 1)) + 1;
			o["rank_last"] = list.Count;
			return o;
		}

		static JsonObject EmpireRankingList(Req r)
		{
			var list = RankedEmpires(r);
			int first = Math.Max(1, r.Int("rank", 1));
			var arr = new JsonArray();
			for (int i = first - 1; i < list.Count && i < first - 1 + r.Int("count", 20); i++)
			{
				var row = new JsonObject { ["empireno"] = list[i].Empireno, ["empirename"] = list[i].Name, ["score"] = EmpireScore(r, list[i]), ["rank"] = i + 1 };
				EmpireMark(row, list[i]);
				arr.Add(row);
			}
			var o = Ok(r);
			o["rankdata"] = arr;
			return o;
		}

		// ---------------------------------------------------------------- fleet support

		/// <summary>The account's support slot, emptied when the supporting ships' time is over.</summary>
		static JsonObject SupportOf(Req r, Account a)
		{
			var s = Part(r, a, "support");
			if (a.SupportRemainTime > 0 && a.SupportRemainTime <= r.Now) ClearSupport(r, a);
			return s;
		}

		static void ClearSupport(Req r, Account a)
		{
			Part(r, a, "support").Clear();
			a.SupportRemainTime = 0;
			r.Changed = true;
		}

		/// <summary>The friends who ask for ships (none of their friends has sent any yet).</summary>
		static List<Account> FriendsAsking(Req r, Account a)
		{
			return Part(r, a, "friends").Select(kv => r.State.FindNo(long.Parse(kv.Key)))
				.Where(f => f != null && ((int?)SupportOf(r, f)["ship_id"] ?? 0) > 0 && ((int?)SupportOf(r, f)["count"] ?? 0) == 0).ToList();
		}

		/// <summary>get_account: the friend requests received and the friends asking for ships.</summary>
		static int NewFriendRequests(Req r, Account a) { return Part(r, a, "requests").Count(kv => (int?)kv.Value["is_sender"] == 1); }

		static int NewSupportRequests(Req r, Account a) { return FriendsAsking(r, a).Count; }

		/// <summary>supportdata[]: [0] the player's own slot (nickname and level: of the friend whose ships are there), then the
		/// friends who ask for ships.</summary>
		static JsonObject SupportReply(Req r, int ret)
		{
			var a = r.Account;
			var s = SupportOf(r, a);
			var from = r.State.FindNo((long?)s["friendno"] ?? 0); // the friend whose ships are here
			var arr = new JsonArray
			{
				new JsonObject
				{
					["gameserverid"] = 1, ["nickname"] = from?.Nickname ?? "",
					["userlevel"] = from == null ? 0 : Value(from, "userlevel"), ["defense_power"] = Value(a, "defense_power"), ["support_max_pop"] = Value(a, "support_population_max"),
					["support_friendno"] = (long?)s["friendno"] ?? 0, ["support_ship_id"] = (int?)s["ship_id"] ?? 0, ["support_ship_count"] = (int?)s["count"] ?? 0,
					["support_expire_date"] = a.SupportRemainTime, ["support_ship_specialization_id"] = (int?)s["spec"] ?? 0,
					["support_ship_level"] = (int?)s["level"] ?? 0,
				},
			};
			foreach (var f in FriendsAsking(r, a))
				arr.Add(new JsonObject
				{
					["accountno"] = f.Accountno, ["gameserverid"] = 1, ["nickname"] = f.Nickname, ["userlevel"] = Value(f, "userlevel"),
					["defense_power"] = Value(f, "defense_power"), ["support_max_pop"] = Value(f, "support_population_max"), ["support_ship_id"] = (int)SupportOf(r, f)["ship_id"],
				});
			var o = Ok(r, ret);
			o["supportdata"] = arr;
			return o;
		}

		/// <summary>Fills a's slot with the ships a friend sends: as many as a's support population holds, for 24 hours.</summary>
		static void Supply(Req r, Account a, Account from, int shipId, int spec, int level)
		{
			var s = SupportOf(r, a);
			s["ship_id"] = shipId;
			s["friendno"] = from.Accountno;
			s["count"] = Value(a, "support_population_max") / GameData.Population(shipId);
			a.SupportRemainTime = r.Now + SupportSeconds;
			s["spec"] = spec;
			s["level"] = level;
			var give = Part(r, from, "friends")[a.Accountno.ToString()];
			give["give"] = ((int?)give["give"] ?? 0) + 1;
			var take = Part(r, a, "friends")[from.Accountno.ToString()];
			take["take"] = ((int?)take["take"] ?? 0) + 1;
			r.Changed = true;
		}

		/// <summary>Asks friends for ships of a kind (-1: a request or ships are there already, or no such ship).</summary>
		static JsonObject SupportRequest(Req r)
		{
			var a = r.Account;
			var s = SupportOf(r, a);
			int ship = r.Int("ship_id");
			if (((int?)s["ship_id"] ?? 0) > 0 || ship < 101 || ship > 199 || GameData.Population(ship) <= 0) return SupportReply(r, -1);
			s["ship_id"] = ship;
			r.Changed = true;
			var rival = r.State.Rival;
			if (rival != null && rival != a && Has(r, a, rival, "friends") && Value(a, "support_population_max") / GameData.Population(ship) > 0)
				Supply(r, a, rival, ship, GameData.FirstSpecialization(ship), Math.Max(1, Bases.UnitOf(rival, ship).Level));
			return SupportReply(r, 1);
		}

		/// <summary>Withdraws the request (-21: ships have arrived already).</summary>
		static JsonObject SupportRequestCancel(Req r)
		{
			var s = SupportOf(r, r.Account);
			if (((int?)s["count"] ?? 0) > 0) return SupportReply(r, -21);
			ClearSupport(r, r.Account);
			return SupportReply(r, 1);
		}

		/// <summary>Sends the supporting ships back (they are gone).</summary>
		static JsonObject SupportRequestReturn(Req r)
		{
			ClearSupport(r, r.Account);
			return SupportReply(r, 1);
		}

		/// <summary>Sends own free ships to a friend who asks: -11 no request (or not a friend), -12 another friend helped,
		/// 0 not enough free ships.</summary>
		static JsonObject SupportFriend(Req r)
		{
			var a = r.Account;
			var b = AccountOf(r, "friendno");
			var s = b == null || !Has(r, a, b, "friends") ? null : SupportOf(r, b);
			int ship = (int?)s?["ship_id"] ?? 0;
			if (ship == 0) return SupportReply(r, -11);
			if (((int?)s["count"] ?? 0) > 0) return SupportReply(r, -12);
			var mine = Bases.UnitOf(a, ship);
			int need = Value(b, "support_population_max") / GameData.Population(ship);
			if (need <= 0 || mine.Count < need) return SupportReply(r, 0);
			Bases.UnitForChange(a, ship).Count -= need;
			Supply(r, b, a, ship, mine.SpecializationId, mine.Level);
			return SupportReply(r, 1);
		}
	}
}

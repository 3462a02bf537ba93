// Stand-in for the game's login server: the empire orders (PopupEmpireChat, PopupEmpireManage, MemberClickPanel).
// The server-wide empire list (empires with their members, applicants, ministers, mark and chat messages) is kept on
// the Rival's Areas["Empire"]; it starts with the Rival's empire "Nebula". A member's Account.Empireno follows it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Orders
	{
		static readonly bool Empire = Add(new Dictionary<string, Func<Req, JsonObject>>
		{
			["get_empire_info"] = r => EmpireInfo(r, EmpireOf(r, EmpireBookOf(r))),
			["create_empire"] = CreateEmpire,
			["set_empire_notice"] = SetEmpireNotice,
			["get_empire_list_info"] = GetEmpireListInfo,
			["send_empire_message"] = r => SendEmpireMessage(r, 0),
			["send_empire_report"] = r => SendEmpireMessage(r, long.TryParse(r.Str("warsimno"), out long no) ? no : 0),
			["empire_join_request"] = EmpireJoinRequest,
			["get_empire_info_detail"] = GetEmpireInfoDetail,
			["set_empire_intro"] = SetEmpireIntro,
			["set_empire_mark"] = SetEmpireMark,
			["empire_withdraw"] = EmpireWithdraw,
			["empire_join_accept"] = r => EmpireMemberOrder(r, false),
			["empire_join_deny"] = r => EmpireMemberOrder(r, false),
			["empire_emperor_yield"] = r => EmpireMemberOrder(r, true),
			["empire_minister_appoint"] = r => EmpireMemberOrder(r, true),
			["empire_minister_fire"] = r => EmpireMemberOrder(r, true),
			["empire_member_fire"] = r => EmpireMemberOrder(r, false),
		});

		public class EmpireBook { public long NextEmpireno = 1, NextMessageno = 1; public List<EmpireRow> Empires = new List<EmpireRow>(); }
		public class EmpireRow
		{
			public long Empireno, Emperor;
			public string Name, Intro = "", Notice = "";
			public int Shape, ShapeColor, Pattern, PatternColor;
			public List<long> Ministers = new List<long>();
			public List<EmpireMember> Members = new List<EmpireMember>();
			public List<EmpireMessage> Messages = new List<EmpireMessage>();
			public JsonObject Reports = new JsonObject();
		}
		public class EmpireMember { public long Accountno; public int IsMember; public string Requestmsg = ""; }
		public class EmpireMessage { public long Messageno, Accountno, Warsimno; public string Message = ""; public int Regdate; }

		static readonly JsonSerializerOptions EmpireJson = new JsonSerializerOptions { IncludeFields = true };

		/// <summary>The empire list; the first time, the Rival's own empire.</summary>
		static EmpireBook EmpireBookOf(Req r)
		{
			var rival = r.State.Rival;
			if (rival.Areas["Empire"] is JsonNode node) return node.Deserialize<EmpireBook>(EmpireJson);
			var book = new EmpireBook();
			var nebula = NewEmpire(book, rival, "Nebula", "변방 성계를 지키는 제국입니다.", 1, 0x2e4daa, 3, 0xffd03c);
			nebula.Notice = "매일 토벌전에 참여해 주세요.";
			AddEmpireMessage(book, nebula, rival.Accountno, 0, "어서 오세요, 통치자님!", r.Now);
			SaveEmpireBook(r, book);
			return book;
		}

		static void SaveEmpireBook(Req r, EmpireBook book)
		{
			r.State.Rival.Areas["Empire"] = JsonSerializer.SerializeToNode(book, EmpireJson);
			r.Changed = true;
		}

		static EmpireRow NewEmpire(EmpireBook book, Account emperor, string name, string intro, int shape, int shapeColor, int pattern, int patternColor)
		{
			var e = new EmpireRow { Empireno = book.NextEmpireno++, Emperor = emperor.Accountno, Name = name, Intro = intro,
				Shape = shape, ShapeColor = shapeColor, Pattern = pattern, PatternColor = patternColor };
			book.Empires.Add(e);
			JoinEmpire(book, e, emperor, "");
			return e;
		}

		static void AddEmpireMessage(EmpireBook book, EmpireRow e, long accountno, long warsimno, string message, int now)
		{
			e.Messages.Add(new EmpireMessage { Messageno = book.NextMessageno++, Accountno = accountno, Warsimno = warsimno, Message = message, Regdate = now });
			if (e.Messages.Count > 100) e.Messages.RemoveAt(0);
		}

		/// <summary>Makes the account a member (its applications elsewhere are dropped).</summary>
		static void JoinEmpire(EmpireBook book, EmpireRow e, Account a, string requestmsg)
		{
			foreach (var other in book.Empires) other.Members.RemoveAll(m => m.Accountno == a.Accountno);
			e.Members.Add(new EmpireMember { Accountno = a.Accountno, IsMember = 1, Requestmsg = requestmsg });
			a.Empireno = e.Empireno;
		}

		static void LeaveEmpire(EmpireBook book, EmpireRow e, Account a)
		{
			e.Members.RemoveAll(m => m.Accountno == a.Accountno);
			e.Ministers.Remove(a.Accountno);
			if (a.Empireno == e.Empireno) a.Empireno = 0;
			var rest = e.Members.Where(m => m.IsMember == 1).ToList();
			if (rest.Count == 0) book.Empires.Remove(e); // its applicants go with it
			else if (e.Emperor == a.Accountno)
			{
				// the throne passes to the first minister, else to the longest member
				e.Emperor = e.Ministers.Count > 0 ? e.Ministers[0] : rest[0].Accountno;
				e.Ministers.Remove(e.Emperor);
			}
		}

		/// <summary>The empire the account is a member of, or null.</summary>
		static EmpireRow EmpireOf(Req r, EmpireBook book)
		{
			return book.Empires.FirstOrDefault(e => e.Members.Any(m => m.Accountno == r.Account.Accountno && m.IsMember == 1));
		}

		static bool RulesEmpire(EmpireRow e, long accountno) { return e.Emperor == accountno || e.Ministers.Contains(accountno); }

		static int EmpireScore(Req r, EmpireRow e)
		{
			return e.Members.Where(m => m.IsMember == 1).Sum(m => r.State.FindNo(m.Accountno)?.Values.GetValueOrDefault("ranking_point") ?? 0);
		}

		static void EmpireMark(JsonObject o, EmpireRow e)
		{
			o["mark_shape"] = e.Shape;
			o["mark_shape_color"] = e.ShapeColor;
			o["mark_pattern"] = e.Pattern;
			o["mark_pattern_color"] = e.PatternColor;
		}

		/// <summary>get_empire_info / create_empire / set_empire_notice: the player's empire (ret 0 = in none) with its subjugation.</summary>
		static JsonObject EmpireInfo(Req r, EmpireRow e)
		{
			if (e == null) return Ok(r, 0);
			var o = Ok(r);
			o["empireno"] = e.Empireno;
			o["empirename"] = e.Name;
			o["membercount"] = e.Members.Count(m => m.IsMember == 1);
			EmpireMark(o, e);
			o["empirenotice"] = e.Notice;
			var explore = EmpireExploreReply(r); // OrdersMissions.cs: the empire's subjugation
			foreach (string f in new[] { "explore_state", "explore_endtime", "explore_stagecount", "explore_stageclearcount" }) o[f] = explore[f]?.DeepClone() ?? 0;
			r.Account.Areas["empire_seen"] = new JsonObject { ["time"] = r.Now, ["members"] = o["membercount"].DeepClone() }; // the chat is open: its news seen
			r.Changed = true;
			o["ministers"] = Replies.List(e.Ministers);
			o["emperor"] = e.Emperor;
			return o;
		}

		/// <summary>get_empire_status (DefenseScript, PopupEmpireChat) and the chat orders: empireno, notify_* (members, others'
		/// messages and a subjugation started since the chat was last open), the chat messages after last_messageno and the
		/// war reports they share.</summary>
		static JsonObject EmpireStatus(Req r)
		{
			var e = EmpireOf(r, EmpireBookOf(r));
			var o = Ok(r);
			o["empireno"] = e?.Empireno ?? 0;
			var seen = r.Account.Areas["empire_seen"] ?? new JsonObject { ["time"] = 0, ["members"] = 1 }; // when the chat was last open (the member herself is no news)
			// the open chat polls every 5 s from get_empire_info on (the home base every 60 s, never while the chat is open): what it shows is seen
			if (r.Now - (int)seen["time"] <= 10) { seen["time"] = r.Now; r.Changed = true; }
			o["notify_newbie"] = Math.Max(0, (e?.Members.Count(m => m.IsMember == 1) ?? 0) - (int)seen["members"]);
			o["notify_applyer"] = e != null && RulesEmpire(e, r.Account.Accountno) ? e.Members.Count(m => m.IsMember == 0) : 0;
			o["notify_message"] = e?.Messages.Count(m => m.Regdate > (int)seen["time"] && m.Accountno != r.Account.Accountno) ?? 0;
			var run = EmpireRun(r);
			o["notify_explore"] = e != null && EmpireState(run, r.Now) == 1 && (int)run["starttime"] > (int)seen["time"] ? 1 : 0;
			var messages = new JsonArray();
			var reports = new JsonArray();
			long after = long.TryParse(r.Str("last_messageno"), out long n) ? n : 0;
			foreach (var m in e?.Messages.Where(m => m.Messageno > after) ?? Enumerable.Empty<EmpireMessage>())
			{
				messages.Add(new JsonObject
				{
					["messageno"] = m.Messageno, ["accountno"] = m.Accountno, ["warsimno"] = m.Warsimno,
					["nickname"] = r.State.FindNo(m.Accountno)?.Nickname ?? "", ["message"] = m.Message, ["regdate"] = m.Regdate,
				});
				if (m.Warsimno > 0 && e.Reports[m.Warsimno.ToString()] is JsonNode report) reports.Add(report.DeepClone());
			}
			o["messages"] = messages;
			o["warreports"] = reports;
			return o;
		}

		static JsonObject CreateEmpire(Req r)
		{
			var book = EmpireBookOf(r);
			if (EmpireOf(r, book) != null) return Ok(r, -1);
			string name = r.Str("empirename").Trim();
			if (name == "") return Ok(r, 0);
			if (book.Empires.Any(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase))) return Ok(r, -3);
			var made = NewEmpire(book, r.Account, name, r.Str("empireintro"), r.Int("mark_shape"), r.Int("mark_shape_color"),
				r.Int("mark_pattern"), r.Int("mark_pattern_color"));
			SaveEmpireBook(r, book);
			return EmpireInfo(r, made);
		}

		static JsonObject SetEmpireNotice(Req r)
		{
			var book = EmpireBookOf(r);
			var e = EmpireOf(r, book);
			if (e == null) return Ok(r, 0);
			if (!RulesEmpire(e, r.Account.Accountno)) return Ok(r, -112);
			e.Notice = r.Str("empirenotice");
			SaveEmpireBook(r, book);
			return EmpireInfo(r, e);
		}

		/// <summary>All empires, or those whose name holds the searched text.</summary>
		static JsonObject GetEmpireListInfo(Req r)
		{
			string search = r.Str("empirename").Trim();
			var list = new JsonArray();
			foreach (var e in EmpireBookOf(r).Empires.Where(e => search == "" || e.Name.Contains(search, StringComparison.OrdinalIgnoreCase)).Take(20))
			{
				var o = new JsonObject
				{
					["empireno"] = e.Empireno, ["empirename"] = e.Name, ["empireintro"] = e.Intro,
					["membercount"] = e.Members.Count(m => m.IsMember == 1), ["score"] = EmpireScore(r, e),
				};
				EmpireMark(o, e);
				list.Add(o);
			}
			var reply = Ok(r);
			reply["empirelistdata"] = list;
			return reply;
		}

		/// <summary>A chat line, or a shared war report (the report that the battle orders keep in the account's areas,
		/// found by its warsimno; else only what the request names).</summary>
		static JsonObject SendEmpireMessage(Req r, long warsimno)
		{
			var book = EmpireBookOf(r);
			var e = EmpireOf(r, book);
			if (e == null) return Ok(r, 0);
			if (warsimno > 0)
			{
				var report = (EmpireReportIn(r.Account.Areas, warsimno)?.DeepClone() as JsonObject) ?? new JsonObject();
				report["accountno"] = r.Account.Accountno;
				report["warsimno"] = warsimno;
				report["warserver"] ??= r.ServerUri;
				e.Reports[warsimno.ToString()] = report;
			}
			AddEmpireMessage(book, e, r.Account.Accountno, warsimno, warsimno > 0 ? "" : r.Str("message"), r.Now);
			SaveEmpireBook(r, book);
			return EmpireStatus(r);
		}

		static JsonObject EmpireReportIn(JsonNode node, long warsimno)
		{
			if (node is JsonObject o)
			{
				if (o["warsimno"] is JsonValue v && v.ToString() == warsimno.ToString()) return o;
				foreach (var kv in o) if (EmpireReportIn(kv.Value, warsimno) is JsonObject found) return found;
			}
			else if (node is JsonArray a)
				foreach (var item in a) if (EmpireReportIn(item, warsimno) is JsonObject found) return found;
			return null;
		}

		/// <summary>ret -1 already in an empire, -101 already requested, -102 too many applicants.</summary>
		static JsonObject EmpireJoinRequest(Req r)
		{
			var book = EmpireBookOf(r);
			var e = book.Empires.FirstOrDefault(x => x.Empireno.ToString() == r.Str("empireno"));
			if (e == null) return Ok(r, 0);
			if (EmpireOf(r, book) != null) return Ok(r, -1);
			if (e.Members.Any(m => m.Accountno == r.Account.Accountno)) return Ok(r, -101);
			if (e.Members.Count(m => m.IsMember == 0) >= 20) return Ok(r, -102);
			e.Members.Add(new EmpireMember { Accountno = r.Account.Accountno, IsMember = 0, Requestmsg = r.Str("message") });
			SaveEmpireBook(r, book);
			return Ok(r);
		}

		static JsonObject GetEmpireInfoDetail(Req r)
		{
			var book = EmpireBookOf(r);
			var e = book.Empires.FirstOrDefault(x => x.Empireno.ToString() == r.Str("empireno"));
			return e == null ? Ok(r, 0) : EmpireDetail(r, book, e, Ok(r));
		}

		/// <summary>empireinfo{} and empiremembers[] by ranking points (applicants only for the empire's own members).</summary>
		static JsonObject EmpireDetail(Req r, EmpireBook book, EmpireRow e, JsonObject o)
		{
			var info = new JsonObject
			{
				["empirename"] = e.Name, ["empireintro"] = e.Intro, ["emperor"] = e.Emperor, ["ministers"] = Replies.List(e.Ministers),
				["rank"] = book.Empires.Count(x => EmpireScore(r, x) > EmpireScore(r, e)) + 1, ["score"] = EmpireScore(r, e),
				["membercount"] = e.Members.Count(m => m.IsMember == 1),
			};
			EmpireMark(info, e);
			bool inside = EmpireOf(r, book) == e;
			var members = new JsonArray();
			foreach (var (m, a) in e.Members.Where(m => m.IsMember == 1 || inside).Select(m => (m, r.State.FindNo(m.Accountno)))
				.Where(x => x.Item2 != null).OrderByDescending(x => x.Item2.Values.GetValueOrDefault("ranking_point")))
			{
				members.Add(new JsonObject
				{
					["accountno"] = a.Accountno, ["gameserverid"] = 1, ["nickname"] = a.Nickname,
					["userlevel"] = a.Values.GetValueOrDefault("userlevel"), ["ranking_point"] = a.Values.GetValueOrDefault("ranking_point"),
					["rank"] = RankOf(r, a), ["defense_power"] = a.Values.GetValueOrDefault("defense_power"),
					["is_member"] = m.IsMember, ["lastlogin"] = a.ResourceTime, ["requestmsg"] = m.Requestmsg,
				});
			}
			o["empireinfo"] = info;
			o["empiremembers"] = members;
			return o;
		}

		static JsonObject SetEmpireIntro(Req r)
		{
			var book = EmpireBookOf(r);
			var e = EmpireOf(r, book);
			if (e == null) return Ok(r, 0);
			if (!RulesEmpire(e, r.Account.Accountno)) return Ok(r, -112);
			e.Intro = r.Str("empireintro");
			SaveEmpireBook(r, book);
			var o = Ok(r);
			o["empireintro"] = e.Intro;
			return o;
		}

		static JsonObject SetEmpireMark(Req r)
		{
			var book = EmpireBookOf(r);
			var e = EmpireOf(r, book);
			if (e == null) return Ok(r, 0);
			if (!RulesEmpire(e, r.Account.Accountno)) return Ok(r, -112);
			e.Shape = r.Int("mark_shape"); e.ShapeColor = r.Int("mark_shape_color");
			e.Pattern = r.Int("mark_pattern"); e.PatternColor = r.Int("mark_pattern_color");
			SaveEmpireBook(r, book);
			var o = Ok(r);
			EmpireMark(o, e);
			return o;
		}

		/// <summary>Leaving: an emperor's throne passes on; the last member's leaving ends the empire.</summary>
		static JsonObject EmpireWithdraw(Req r)
		{
			var book = EmpireBookOf(r);
			var e = EmpireOf(r, book);
			if (e == null || e.Empireno.ToString() != r.Str("empireno")) return Ok(r, 0);
			LeaveEmpire(book, e, r.Account);
			SaveEmpireBook(r, book);
			return Ok(r);
		}

		/// <summary>An emperor's or minister's order on one member or applicant (accountno). emperorOnly: yield and the
		/// minister orders. ret -110 empire full, -111 two ministers already, -112 no authority; then empireinfo, empiremembers.</summary>
		static JsonObject EmpireMemberOrder(Req r, bool emperorOnly)
		{
			var book = EmpireBookOf(r);
			var e = EmpireOf(r, book);
			long me = r.Account.Accountno;
			if (e == null || e.Empireno.ToString() != r.Str("empireno")) return Ok(r, 0);
			var target = e.Members.FirstOrDefault(m => m.Accountno.ToString() == r.Str("accountno"));
			var account = target == null ? null : r.State.FindNo(target.Accountno);
			if (account == null || account.Accountno == me) return Ok(r, 0);
			if (emperorOnly ? e.Emperor != me : !RulesEmpire(e, me)) return Ok(r, -112);
			bool applicant = target.IsMember == 0;
			switch (r.Order)
			{
				case "empire_join_accept":
					if (!applicant) return Ok(r, 0);
					if (e.Members.Count(m => m.IsMember == 1) >= 20) return Ok(r, -110);
					if (book.Empires.Any(x => x != e && x.Members.Any(m => m.Accountno == account.Accountno && m.IsMember == 1)))
					{
						e.Members.Remove(target);
						SaveEmpireBook(r, book);
						return Ok(r, -1);
					}
					JoinEmpire(book, e, account, target.Requestmsg);
					break;
				case "empire_join_deny":
					if (!applicant) return Ok(r, 0);
					e.Members.Remove(target);
					break;
				case "empire_emperor_yield":
					if (applicant) return Ok(r, 0);
					e.Ministers.Remove(account.Accountno);
					e.Emperor = account.Accountno;
					break;
				case "empire_minister_appoint":
					if (applicant) return Ok(r, 0);
					if (e.Ministers.Count >= 2) return Ok(r, -111);
					if (!e.Ministers.Contains(account.Accountno)) e.Ministers.Add(account.Accountno);
					break;
				case "empire_minister_fire":
					e.Ministers.Remove(account.Accountno);
					break;
				case "empire_member_fire":
					if (applicant || e.Emperor == account.Accountno || (e.Emperor != me && e.Ministers.Contains(account.Accountno))) return Ok(r, -112);
					LeaveEmpire(book, e, account);
					break;
			}
			SaveEmpireBook(r, book);
			return EmpireDetail(r, book, e, Ok(r));
		}
	}
}

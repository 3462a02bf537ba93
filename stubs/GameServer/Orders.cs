// Stand-in for the game's servers: the orders. Each order is one method in the table below; it gets the decrypted
// request and returns the "result" object of {"error":0,"result":{...}} with the fields the client reads for it
// (notes/ORDERS.md and the handlers in src/). An order that is not in the table is answered {"error":99}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GameServer
{
	/// <summary>One decrypted request.</summary>
	public class Req
	{
		public string Order, Uuid, Host, Path;
		public Dictionary<string, string> Form;
		public ServerState State;
		public int Now;
		/// <summary>Set by a handler that changed the state, so that it is saved.</summary>
		public bool Changed;

		Account account;
		/// <summary>The account of the request's uuid (created when the uuid is new).</summary>
		public Account Account
		{
			get
			{
				if (account == null)
				{
					int before = State.Accounts.Count;
					account = State.GetOrCreate(Uuid, Now);
					if (State.Accounts.Count != before) Changed = true;
					account.Values["rank"] = Orders.RankOf(this, account); // userdata's rank: its place in the ranking (OrdersSocial.cs)
				}
				return account;
			}
		}

		/// <summary>This server's own address as the client reached it: http://&lt;Host header&gt;/.</summary>
		public string ServerUri { get { return "http://" + Host + "/"; } }

		public string Str(string name, string fallback = "") { return Form.TryGetValue(name, out var v) ? v : fallback; }
		public int Int(string name, int fallback = 0) { return int.TryParse(Str(name), out int i) ? i : fallback; }
	}

	// The table is filled by each area's file: static readonly bool x = Add(new Dictionary<...> { ... });
	public static partial class Orders
	{
		static Dictionary<string, Func<Req, JsonObject>> table;
		public static Dictionary<string, Func<Req, JsonObject>> Table { get { return table ??= new Dictionary<string, Func<Req, JsonObject>>(); } }

		static bool Add(Dictionary<string, Func<Req, JsonObject>> orders)
		{
			foreach (var kv in orders) Table[kv.Key] = kv.Value;
			return true;
		}

		static readonly bool start = Add(new Dictionary<string, Func<Req, JsonObject>>
		{
			["get_app_info"] = GetAppInfo,
			["get_account"] = GetAccount,
			["check_account"] = CheckAccount,
			["set_nickname"] = SetNickname,
			["get_random_warserver"] = GetRandomWarserver,
			["get_defense_data"] = GetDefenseData,
			["get_shield_status"] = GetShieldStatus,
			["get_empire_status"] = GetEmpireStatus,
			["get_starcredit"] = GetStarcredit,
		});

		public const int AppVersion = 38; // AppInfo.appVersion of the client

		// Every bundle the client loads (notes/JOBS.md §4.3): permanent ones, on-demand ones and the atlas bundles.
		public static readonly string[] Bundles =
		{
			"maps", "soundbgm", "soundeffect", "soundui", "soundvoice", "stardusts", "xml", "adjutant", "playeremblem", "fullbg",
			"openingimage", "adjutantskillcard", "researchicon", "explore", "event", "shipyardskill",
			"adjutantconversationtip", "attackentryskill", "defenseunititem", "empiremark", "formation", "missionpicture",
			"shipyardicon", "shipyardimage", "shopitem", "tutorial",
		};

		static JsonObject Ok(Req r, int ret = 1)
		{
			return new JsonObject { ["ret"] = ret, ["time"] = r.Now };
		}

		/// <summary>Spends star credits, the gifted ones first; false, with nothing spent, when there are not enough.</summary>
		static bool SpendStarcredit(Account a, int cost)
		{
			if (a.Starcredit + a.StarcreditGift < cost) return false;
			int gift = Math.Min(a.StarcreditGift, cost);
			a.StarcreditGift -= gift;
			a.Starcredit -= cost - gift;
			return true;
		}

		// ---------------------------------------------------------------- launch / account

		/// <summary>ResourceManager: appversion, maintainance, notice_ids/notice_contexts, the bundle catalogue
		/// (filenames/fileversions/downloadurls; each bundle at http://&lt;Host&gt;/bundles/&lt;name&gt;, version 1).</summary>
		static JsonObject GetAppInfo(Req r)
		{
			var names = Bundles.Concat(GameData.ExistingBundles().Where(n => !Bundles.Contains(n))).ToList();
			return new JsonObject
			{
				["ret"] = 1,
				["time"] = r.Now,
				["appversion"] = int.TryParse(Environment.GetEnvironmentVariable("GAMESERVER_APPVERSION"), out int version) ? version : AppVersion,
				["maintainance"] = int.TryParse(Environment.GetEnvironmentVariable("GAMESERVER_MAINTENANCE"), out int maintenance) ? maintenance : 0,
				["notice_ids"] = Replies.List(new[] { 1 }),
				// the client splits the list at commas and turns a written \n into a line break
				["notice_contexts"] = Replies.List(new[] { "은하 전쟁에 오신 것을 환영합니다!\\n이 서버는 개발용 대역입니다." }),
				["filenames"] = Replies.List(names),
				["fileversions"] = Replies.List(names.Select(n => 1)),
				["downloadurls"] = Replies.List(names.Select(n => r.ServerUri + "bundles/" + n)),
			};
		}

		/// <summary>LoadingScript: the account of the uuid (a new one for a new uuid); gameserver = this server.</summary>
		static JsonObject GetAccount(Req r)
		{
			var a = r.Account;
			var o = Ok(r);
			o["gameserver"] = r.ServerUri;
			o["accountno"] = a.Accountno;
			o["nickname"] = a.Nickname ?? "";
			o["galaxy_id"] = a.GalaxyId;
			o["solarsystem_id"] = a.SolarsystemId;
			o["starcredit"] = a.Starcredit;
			o["starcredit_gift"] = a.StarcreditGift;
			o["empireno"] = a.Empireno;
			o["is_warsim"] = a.IsWarsim;
			o["is_gm"] = a.IsGm;
			o["new_friend_request"] = NewFriendRequests(r, a);
			o["new_support_request"] = NewSupportRequests(r, a);
			o["shieldtime"] = a.Shieldtime;
			o["support_remain_time"] = a.SupportRemainTime;
			return o;
		}

		/// <summary>Google sign-in: idtoken (Aes-encrypted). ret 1 = linked to this account (now or before);
		/// ret 2 = another account is linked to that token → new_uuid (Aes-encrypted) to merge into; ret 0 = bad token;
		/// ret -1 = this account is linked to another Google user.</summary>
		static JsonObject CheckAccount(Req r)
		{
			string token = Crypto.Decrypt(r.Str("idtoken"));
			if (string.IsNullOrEmpty(token)) return Ok(r, 0);
			var me = r.Account;
			var linked = r.State.Accounts.FirstOrDefault(x => x.GoogleToken == token);
			if (linked == null && me.GoogleToken != null && me.GoogleToken != token) return Ok(r, -1);
			if (linked == null)
			{
				me.GoogleToken = token;
				me.Email = EmailOf(token);
				r.Changed = true;
				linked = me;
			}
			var o = Ok(r, linked == me ? 1 : 2);
			o["email"] = linked.Email ?? EmailOf(token);
			if (linked != me) o["new_uuid"] = Aes.EncryptString(linked.Uuid);
			return o;
		}

		static string EmailOf(string token)
		{
			if (token.Contains('@')) return token;
			string name = Regex.Replace(token, "[^A-Za-z0-9._-]", "");
			if (name.Length > 32) name = name.Substring(0, 32);
			return (name == "" ? "player" : name) + "@google.example";
		}

		/// <summary>IntroScript: ret 1 and the nickname saved; -1 taken by another account; -2 already has one (→ Defense);
		/// -3 not usable (empty, too long, or "null").</summary>
		static JsonObject SetNickname(Req r)
		{
			var a = r.Account;
			string nick = r.Str("nickname").Trim();
			JsonObject o;
			if (!string.IsNullOrEmpty(a.Nickname)) { o = Ok(r, -2); nick = a.Nickname; }
			else if (nick == "" || nick.Length > 16 || nick == "null") o = Ok(r, -3);
			else if (r.State.Accounts.Any(x => x != a && string.Equals(x.Nickname, nick, StringComparison.OrdinalIgnoreCase))) o = Ok(r, -1);
			else
			{
				a.Nickname = nick;
				r.Changed = true;
				o = Ok(r);
			}
			o["nickname"] = nick;
			return o;
		}

		/// <summary>IntroScript: the warsim server for the tutorial replay = this server.</summary>
		static JsonObject GetRandomWarserver(Req r)
		{
			var o = Ok(r);
			o["warserver"] = r.ServerUri;
			return o;
		}

		// ---------------------------------------------------------------- home base

		/// <summary>GameManager: userdata, unitdata, unitspecializationdata, defensedata; changescene echoed (&gt;0 → load Defense).</summary>
		static JsonObject GetDefenseData(Req r)
		{
			var a = r.Account;
			if (r.Int("changescene") > 0) HbArrive(r); // OrdersHomeBase.cs: arrival notices
			OpeningRaid(r, a); // OrdersBattle.cs: the raid before the player came (once)
			var o = Ok(r);
			o["userdata"] = Replies.UserData(a, r.Now);
			o["unitdata"] = Replies.UnitData(a);
			o["unitspecializationdata"] = Replies.UnitSpecializationData(a);
			o["defensedata"] = Replies.DefenseData(a);
			foreach (var d in a.Defense) d.Destroyed = 0; // what it was shown destroyed, the client repairs (DefenseScript)
			o["changescene"] = r.Int("changescene");
			r.Changed = true; // resources/energy brought up to now
			return o;
		}

		/// <summary>DefenseScript: shieldtime (server time; 0 = no shield).</summary>
		static JsonObject GetShieldStatus(Req r)
		{
			var a = r.Account;
			Bases.Accrue(a, r.Now);
			var o = Ok(r);
			o["shieldtime"] = a.Shieldtime;
			return o;
		}

		/// <summary>DefenseScript / PopupEmpireChat: empireno, notify_*, messages[], warreports[] (empireno 0 = no empire).</summary>
		static JsonObject GetEmpireStatus(Req r)
		{
			return EmpireStatus(r); // OrdersEmpire.cs: from the empire list
		}

		/// <summary>GameManager: starcredit, starcredit_gift.</summary>
		static JsonObject GetStarcredit(Req r)
		{
			var a = r.Account;
			var o = Ok(r);
			o["starcredit"] = a.Starcredit;
			o["starcredit_gift"] = a.StarcreditGift;
			return o;
		}
	}
}

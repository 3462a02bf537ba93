// Stand-in for the game's servers: the small account file it keeps (JSON, System.Text.Json). One account per uuid that
// logs in, plus the other player "Rival" (with a base) to visit, befriend and attack.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	public class DefenseUnit
	{
		public int Unitno, Unitid, Unitlevel, Unitcount, X, Y, PatrolX, PatrolY;
		public double Crystal, Gas, Antimatter;
		public int Destroyed, UpgradeCompleteTime;
	}

	/// <summary>A unit kind the account has changed from its default (level, free ships, specialization, limits).</summary>
	public class UnitState
	{
		public int Unitid, Level, Count, SpecializationId, Maxcount;
		public Dictionary<int, int> SpecLevels = new Dictionary<int, int>();
	}

	/// <summary>A hired adjutant (its extra slots are the cards equipped on it).</summary>
	public class AdjutantState
	{
		public int Adjutantid, Levelno = 1, Exp, Expmax = 100, ActionCompleteTime, ActionState;
	}

	public class Skillcard
	{
		public int Skillcardno, Skillcardid, Skillcardclass, Regtime, EquippedAdjutantid, EquippedAdjutantslot;
	}

	public class Account
	{
		public string Uuid;
		public long Accountno;
		public string Nickname = "";
		public string GalaxyId = "1", SolarsystemId = "1";
		public int Starcredit, StarcreditGift;
		public long Empireno;
		public int Shieldtime, SupportRemainTime, IsGm, IsWarsim;
		public string GoogleToken, Email;
		public double Crystal, Gas, Antimatter;
		public int ResourceTime;
		public int Energy, EnergyTime;
		/// <summary>The integer fields of userdata that are kept as they are (userlevel, queues, maxima, populations, ...).</summary>
		public Dictionary<string, int> Values = new Dictionary<string, int>();
		/// <summary>The float fields of userdata (reduce_*/increase_*); missing ones are 0.</summary>
		public Dictionary<string, double> Floats = new Dictionary<string, double>();
		public List<UnitState> Units = new List<UnitState>();
		public List<DefenseUnit> Defense = new List<DefenseUnit>();
		public int NextUnitno = 1;
		public List<AdjutantState> Adjutants = new List<AdjutantState>();
		public List<Skillcard> Skillcards = new List<Skillcard>();
		public int NextSkillcardno = 1;
		/// <summary>What the orders of each area keep beyond the above (research, ships, messages, friends, ...), by key.</summary>
		public System.Text.Json.Nodes.JsonObject Areas = new System.Text.Json.Nodes.JsonObject();
	}

	public class ServerState
	{
		public long NextAccountno = 1;
		public List<Account> Accounts = new List<Account>();

		public const string RivalUuid = "rival";
		public const string RivalNickname = "Rival";

		static readonly JsonSerializerOptions Options = new JsonSerializerOptions
		{
			IncludeFields = true,
			WriteIndented = true,
			PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
			DictionaryKeyPolicy = null,
		};

		[System.Text.Json.Serialization.JsonIgnore] public string Path;

		public static ServerState Load(string path)
		{
			ServerState s = null;
			if (File.Exists(path)) s = JsonSerializer.Deserialize<ServerState>(File.ReadAllText(path), Options);
			if (s == null) s = new ServerState();
			s.Path = path;
			if (s.Find(RivalUuid) == null)
			{
				var rival = s.Create(RivalUuid, RivalNickname);
				Bases.FillRival(rival, Server.Now());
			}
			s.Save();
			return s;
		}

		public void Save()
		{
			string tmp = Path + ".tmp";
			File.WriteAllText(tmp, JsonSerializer.Serialize(this, Options));
			File.Move(tmp, Path, true);
		}

		public Account Find(string uuid) { return Accounts.FirstOrDefault(a => a.Uuid == uuid); }
		public Account FindNo(long accountno) { return Accounts.FirstOrDefault(a => a.Accountno == accountno); }

		[System.Text.Json.Serialization.JsonIgnore] public Account Rival { get { return Find(RivalUuid); } }

		/// <summary>The account of a uuid; a fresh uuid gets a new account (nickname from GAMESERVER_NICKNAME, else empty;
		/// level from GAMESERVER_USERLEVEL, else 1).</summary>
		public Account GetOrCreate(string uuid, int now)
		{
			var a = Find(uuid);
			if (a != null) return a;
			string nick = Environment.GetEnvironmentVariable("GAMESERVER_NICKNAME") ?? "";
			if (nick != "" && Accounts.Any(x => x.Nickname == nick)) nick = "";
			a = Create(uuid, nick);
			Bases.FillNewPlayer(a, now);
			if (int.TryParse(Environment.GetEnvironmentVariable("GAMESERVER_USERLEVEL"), out int level)) while (a.Values["userlevel"] < level) Bases.LevelUp(a);
			if (nick != "") Bases.FillReturningPlayer(a, now);
			return a;
		}

		Account Create(string uuid, string nickname)
		{
			var a = new Account { Uuid = uuid, Accountno = NextAccountno++, Nickname = nickname };
			a.SolarsystemId = a.Accountno.ToString();
			Accounts.Add(a);
			return a;
		}
	}
}

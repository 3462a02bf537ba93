// Stand-in for the game's servers: the tutorial gifts (get_first_reward, get_first_skillcard, get_congratulation_reward:
// each once per account, sent as a message.xml row to the inbox, OrdersShop.cs) and the account's deletion (delete_account).
// Kept in Account.Areas["Settings"]: given [order names]. (check_account, with the merge of a linked account, is in Orders.cs.)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Orders
	{
		static readonly bool Settings = Add(new Dictionary<string, Func<Req, JsonObject>>
		{
			["get_first_reward"] = r => TutorialGift(r, 98, a => a.Crystal <= 1000 || a.Gas <= 1000),
			["get_first_skillcard"] = r => TutorialGift(r, 99, a => true),
			["get_congratulation_reward"] = r => TutorialGift(r, 97, a => a.Values.GetValueOrDefault("userlevel") >= 5),
			["delete_account"] = DeleteAccount,
		});

		/// <summary>A tutorial's gift: the message of that type once, while the account is as the tutorial says (short of
		/// crystal or gas, level 5); ret 1 and userdata, else ret 0 (the client then closes the tutorial).</summary>
		static JsonObject TutorialGift(Req r, int messageType, Func<Account, bool> due)
		{
			var a = r.Account;
			Bases.Accrue(a, r.Now);
			if (a.Areas["Settings"] is not JsonObject s) a.Areas["Settings"] = s = new JsonObject { ["given"] = new JsonArray() };
			var given = (JsonArray)s["given"];
			if (given.Any(g => (string)g == r.Order) || !due(a)) return Ok(r, 0);
			given.Add(r.Order);
			AddMessage(a, r.Now, messageType);
			r.Changed = true;
			var o = Ok(r);
			o["userdata"] = Replies.UserData(a, r.Now);
			return o;
		}

		/// <summary>SettingPopup: auth 1 = signed in to the linked Google account. A linked account is kept (ret 0) unless
		/// auth is 1; otherwise the account is removed (ret 1).</summary>
		static JsonObject DeleteAccount(Req r)
		{
			var a = r.Account;
			if (a.GoogleToken != null && r.Int("auth") != 1) return Ok(r, 0);
			r.State.Accounts.Remove(a);
			r.Changed = true;
			return Ok(r);
		}
	}
}

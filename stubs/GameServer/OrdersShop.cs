// Stand-in for the game's servers: the shop (get_shop_data, buy_item from shop_item.xml rows), star-credit billing
// (buy_cash_prepare/result/check: only a payload this server issued, sent back with its sku, is credited), quests
// (quest.xml), messages and reports (message.xml; mission reports kept by the missions area), coupons and the
// recommender event. Kept in Account.Areas["shop"].
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace GameServer
{
	public static partial class Orders
	{
		static readonly bool Shop = Add(new Dictionary<string, Func<Req, JsonObject>>
		{
			["get_shop_data"] = GetShopData,
			["buy_item"] = BuyItem,
			["buy_cash_prepare"] = BuyCashPrepare,
			["buy_cash_result"] = BuyCashResult,
			["buy_cash_check"] = BuyCashCheck,
			["get_quest"] = GetQuest,
			["get_quest_reward"] = GetQuest,
			["get_messages"] = GetMessages,
			["get_message_reward"] = GetMessages,
			["input_coupon"] = InputCoupon,
			["get_event_recommender"] = GetEventRecommender,
			["set_event_recommender"] = SetEventRecommender,
		});

		/// <summary>The coupon codes this server accepts (each once per account; the reward is message type 3).</summary>
		static readonly string[] Coupons = { "GALAXY2015", "WELCOME100" };

		/// <summary>Areas["shop"]: messages (a new player's welcome gift, message type 1: Bases.FillNewPlayer), rewarded
		/// quests, used coupons, payments, recommender.</summary>
		static JsonObject ShopArea(Account a)
		{
			if (a.Areas["shop"] is JsonObject s) return s;
			a.Areas["shop"] = s = new JsonObject
			{
				["next_messageno"] = 1, ["messages"] = new JsonArray(), ["rewarded_quests"] = new JsonArray(), ["coupons"] = new JsonArray(), ["payments"] = new JsonObject(),
			};
			return s;
		}

		/// <summary>A message of a message.xml type (its title, text and reward come from the row) to the account's inbox.</summary>
		public static void AddMessage(Account a, int now, int type)
		{
			var shop = ShopArea(a);
			int no = (int)shop["next_messageno"];
			shop["next_messageno"] = no + 1;
			((JsonArray)shop["messages"]).Add(new JsonObject { ["messageno"] = no, ["message_type"] = type, ["regdate"] = now, ["rewarded"] = 0 });
			a.Values["unread_message_count"] = a.Values.GetValueOrDefault("unread_message_count") + 1;
		}

		static XElement ShopRow(int itemId)
		{
			return GameData.Xml("shop_item")?.Root?.Elements().FirstOrDefault(e => GameData.Int(e, "item_id") == itemId);
		}

		/// <summary>userdata, marked so that the client asks for its star credits again.</summary>
		static JsonObject UserDataCredits(Req r)
		{
			var u = Replies.UserData(r.Account, r.Now);
			u["starcredit_changed"] = 1;
			return u;
		}

		/// <summary>Gives one skill card of a class (3 B, 4 A): a card of adjutant_skillcard.xml not fixed to an adjutant that has that class.</summary>
		static XElement GiveSkillcard(Req r, int cardClass)
		{
			var cards = GameData.Xml("adjutant_skillcard")?.Root?.Elements()
				.Where(c => GameData.Int(c, "fixed_adjutant") == 0 && c.Elements().Any(k => GameData.Int(k, "class") == cardClass)).ToList();
			if (cards == null || cards.Count == 0) return null;
			var card = cards[r.Account.Skillcards.Count % cards.Count];
			Bases.AddSkillcard(r.Account, GameData.Int(card, "skillcard_id"), cardClass, r.Now);
			return card;
		}

		/// <summary>Gives what a shop_item row holds (its price is paid by the caller): buy_item's ret, 1 given (skill cards:
		/// 1 storage extended, 2 cards given, with the card fields put into o), or the refusal (-2 max, -3 card storage full, -4 storage max).</summary>
		static int GiveShopItem(Req r, XElement row, JsonObject o)
		{
			var a = r.Account;
			string cate = (string)row.Attribute("item_cate"), sub = (string)row.Attribute("item_sub_cate");
			int amount = GameData.Int(row, "amount_num");
			if (cate == "resource")
			{
				if (sub == "energy")
				{
					if (a.Energy >= a.Values.GetValueOrDefault("userenergymax")) return -2;
					a.Energy += amount;
					return 1;
				}
				int max = a.Values.GetValueOrDefault(sub + "_max");
				double have = sub == "crystal" ? a.Crystal : sub == "gas" ? a.Gas : a.Antimatter;
				if (have >= max) return -2;
				have = Math.Min(max, have + amount);
				if (sub == "crystal") a.Crystal = have; else if (sub == "gas") a.Gas = have; else a.Antimatter = have;
				return 1;
			}
			if (cate == "adjutant")
			{
				int id = int.Parse(sub);
				if (a.Adjutants.Any(x => x.Adjutantid == id)) return -2;
				Bases.AddAdjutant(a, id);
				o["adjutantdata"] = Replies.AdjutantData(a);
				return 1;
			}
			if (cate == "skillcard")
			{
				int max = a.Values.GetValueOrDefault("max_skillcard_count");
				if (sub == "cardmax")
				{
					if (max >= 100) return -4;
					a.Values["max_skillcard_count"] = max + amount;
					o["adjutantskillcarddata"] = Replies.SkillcardData(a);
					return 1;
				}
				if (a.Skillcards.Count + amount > max) return -3;
				int cardClass = sub == "premium" ? 4 : 3;
				var given = new List<int>();
				string role = " ";
				for (int i = 0; i < amount; i++)
				{
					var card = GiveSkillcard(r, cardClass);
					if (card == null) break;
					given.Add(GameData.Int(card, "skillcard_id"));
					role = (string)card.Attribute("role_type") ?? " ";
				}
				o["adjutantskillcarddata"] = Replies.SkillcardData(a);
				o["skillcardclass"] = cardClass.ToString();
				o["skillcardrole"] = role;
				o["skillcards"] = given.Count > 0 ? Replies.List(given) : "null";
				return 2;
			}
			if (cate == "etc")
			{
				if (sub == "shield")
				{
					a.Shieldtime = Math.Max(a.Shieldtime, r.Now) + amount * 3600;
					return 1;
				}
				string key = sub == "shipyardmax" ? "starport_population_max" : sub == "storagemax" ? "storage_population_max" : null;
				if (key == null) return 0;
				if (a.Values.GetValueOrDefault(key + "_add") >= (sub == "shipyardmax" ? 1000 : 300)) return -2;
				a.Values[key + "_add"] = a.Values.GetValueOrDefault(key + "_add") + amount;
				a.Values[key] = a.Values.GetValueOrDefault(key) + amount;
				return 1;
			}
			return 0;
		}

		// ---------------------------------------------------------------- shop

		/// <summary>PopupShop: userdata, adjutantdata.</summary>
		static JsonObject GetShopData(Req r)
		{
			var o = Ok(r);
			o["userdata"] = Replies.UserData(r.Account, r.Now);
			o["adjutantdata"] = Replies.AdjutantData(r.Account);
			return o;
		}

		/// <summary>PopupShop: item, cate, subcate of a shop_item row; its price in star credits (gift credits first) or a
		/// resource (ret -1 star credit, -5 resources); the capacity items cost more as they grow (as the client shows).</summary>
		static JsonObject BuyItem(Req r)
		{
			var a = r.Account;
			var row = ShopRow(r.Int("item"));
			if (row == null || (string)row.Attribute("item_cate") != r.Str("cate") || (string)row.Attribute("item_cate") == "starcredit") return Ok(r, 0);
			Bases.Accrue(a, r.Now);
			string sub = (string)row.Attribute("item_sub_cate"), type = (string)row.Attribute("price_type");
			int price = GameData.Int(row, "price");
			if (sub == "shipyardmax") price = Math.Min(1100, price + a.Values.GetValueOrDefault("starport_population_max_add"));
			else if (sub == "storagemax") price = Math.Min(500, price + 2 * a.Values.GetValueOrDefault("storage_population_max_add"));
			if (type == "starcredit" && a.Starcredit + a.StarcreditGift < price) return Ok(r, -1);
			double have = type == "crystal" ? a.Crystal : type == "gas" ? a.Gas : type == "antimatter" ? a.Antimatter : double.MaxValue;
			if (have < price) return Ok(r, -5);

			var o = Ok(r);
			int ret = GiveShopItem(r, row, o);
			if (ret <= 0) return Ok(r, ret);
			if (type == "starcredit") SpendStarcredit(a, price);
			else if (type == "crystal") a.Crystal -= price;
			else if (type == "gas") a.Gas -= price;
			else if (type == "antimatter") a.Antimatter -= price;
			r.Changed = true;
			o["ret"] = ret;
			o["userdata"] = type == "starcredit" ? UserDataCredits(r) : Replies.UserData(a, r.Now);
			o["cate"] = (string)row.Attribute("item_cate");
			o["subcate"] = sub;
			o["item"] = GameData.Int(row, "item_id");
			return o;
		}

		// ---------------------------------------------------------------- star credits for money (Google Play billing)

		/// <summary>GameManager → AndroidManager.BuyItem(item, payload): the sku (the item id of a "starcredit" row) and a new payload.</summary>
		static JsonObject BuyCashPrepare(Req r)
		{
			var row = ShopRow(r.Int("item"));
			if (row == null || (string)row.Attribute("item_cate") != "starcredit") return Ok(r, 0);
			string payload = Guid.NewGuid().ToString("N");
			((JsonObject)ShopArea(r.Account)["payments"])[payload] = new JsonObject { ["sku"] = GameData.Int(row, "item_id"), ["state"] = "prepared" };
			r.Changed = true;
			var o = Ok(r);
			o["item"] = GameData.Int(row, "item_id").ToString();
			o["payload"] = payload;
			return o;
		}

		/// <summary>The Java side's purchase (consume 0) or consume (consume 1) result: verified only for a payload this server
		/// issued with its own sku. A purchase is recorded; the consume credits it (the 30-day pass, sku 999, gives its star
		/// credits by message). ret -1 = unknown or used payload.</summary>
		static JsonObject BuyCashResult(Req r)
		{
			var payments = (JsonObject)ShopArea(r.Account)["payments"];
			var p = payments[r.Str("payload")] as JsonObject;
			if (p == null || (string)p["state"] == "done" || (int)p["sku"] != r.Int("sku")) return Ok(r, -1);
			int consume = r.Int("consume");
			p["orderid"] = r.Str("orderid");
			var o = consume == 1 ? CreditPayment(r, p) : Ok(r);
			if (consume != 1)
			{
				p["state"] = "paid";
				o["purchase_verified"] = 1; o["starcredit"] = r.Account.Starcredit; o["sku"] = (int)p["sku"]; o["amount"] = 0;
			}
			r.Changed = true;
			o["consume"] = consume;
			o["event_002_msg"] = "";
			return o;
		}

		static JsonObject CreditPayment(Req r, JsonObject p)
		{
			var a = r.Account;
			int sku = (int)p["sku"];
			int amount = GameData.Int(ShopRow(sku), "amount_num");
			if (sku == 999) { a.Values["daily_starcredit_remain"] = 30; AddMessage(r.Account, r.Now, 5); }
			else a.Starcredit += amount;
			p["state"] = "done";
			var o = Ok(r);
			o["purchase_verified"] = 1;
			o["starcredit"] = a.Starcredit;
			o["sku"] = sku;
			o["amount"] = amount;
			return o;
		}

		/// <summary>PopupShop (star-credit tab): credits purchases that were paid but never consumed.</summary>
		static JsonObject BuyCashCheck(Req r)
		{
			JsonObject o = null;
			foreach (var kv in ((JsonObject)ShopArea(r.Account)["payments"]).ToList())
				if ((string)kv.Value["state"] == "paid") o = CreditPayment(r, (JsonObject)kv.Value);
			if (o == null) { o = Ok(r); o["purchase_verified"] = 0; o["starcredit"] = r.Account.Starcredit; o["sku"] = 0; o["amount"] = 0; }
			else r.Changed = true;
			return o;
		}

		// ---------------------------------------------------------------- quests

		/// <summary>The progress of a quest: 1 core level, 2 ships held, 3 attacks won, 4 satellites placed, 1001 attacks today,
		/// 1002 debris gathered today.</summary>
		static int QuestValue(Account a, int questno)
		{
			if (questno == 1) return a.Defense.Where(d => d.Unitid == 1001).Select(d => d.Unitlevel).DefaultIfEmpty(0).Max();
			if (questno == 2)
				return Bases.UnitIds(a).Where(id => id > 100 && id < 200).Sum(id => Bases.UnitOf(a, id).Count) + a.Defense.Where(d => d.Unitid > 100 && d.Unitid < 200).Sum(d => d.Unitcount);
			if (questno == 4) return a.Defense.Count(d => d.Unitid > 200 && d.Unitid < 300);
			if (questno == 1002) return (HbArea(a)["gathers"] as JsonArray)?.Count(t => (int)t / 86400 == Server.Now() / 86400) ?? 0;
			var attacks = Reports(a).Where(x => (int)x["i_am_attacker"] == 1).ToList(); // the war reports of OrdersBattle.cs
			if (questno == 3) return attacks.Count(x => (int)x["winner"] == 1);
			if (questno == 1001) return attacks.Count(x => (int)x["regdate"] / 86400 == Server.Now() / 86400);
			return 0;
		}

		/// <summary>QuestPopup: questdata of every quest.xml row (questno ≥ 1000 daily; rewards to take first); get_quest_reward
		/// (questno) pays a completed quest's reward once (resources up to the storage maximum, star credits as gift credits).</summary>
		static JsonObject GetQuest(Req r)
		{
			var a = r.Account;
			var rewarded = (JsonArray)ShopArea(r.Account)["rewarded_quests"];
			var rows = GameData.Xml("quest")?.Root?.Elements().ToList() ?? new List<XElement>();
			bool credits = false;
			if (r.Order == "get_quest_reward")
			{
				int no = r.Int("questno");
				var q = rows.FirstOrDefault(e => GameData.Int(e, "questno") == no);
				if (q == null || rewarded.Any(x => (int)x == no) || QuestValue(a, no) < GameData.Int(q, "required_condition")) return Ok(r, -1);
				Bases.Accrue(a, r.Now);
				a.Crystal = Math.Min(Math.Max(a.Crystal, a.Values.GetValueOrDefault("crystal_max")), a.Crystal + GameData.Int(q, "reward_crystal"));
				a.Gas = Math.Min(Math.Max(a.Gas, a.Values.GetValueOrDefault("gas_max")), a.Gas + GameData.Int(q, "reward_gas"));
				a.Antimatter = Math.Min(Math.Max(a.Antimatter, a.Values.GetValueOrDefault("antimatter_max")), a.Antimatter + GameData.Int(q, "reward_antimatter"));
				a.StarcreditGift += GameData.Int(q, "reward_starcredit");
				credits = GameData.Int(q, "reward_starcredit") > 0;
				rewarded.Add(no);
			}
			var list = new JsonArray();
			foreach (var q in rows)
			{
				int no = GameData.Int(q, "questno"), value = Math.Min(QuestValue(a, no), GameData.Int(q, "required_condition"));
				list.Add(new JsonObject
				{
					["questno"] = no, ["condition_value"] = value, ["condition_completed"] = value >= GameData.Int(q, "required_condition") ? 1 : 0,
					["rewarded"] = rewarded.Any(x => (int)x == no) ? 1 : 0, ["daily"] = no >= 1000 ? 1 : 0,
				});
			}
			// rewards to take first, then the quests in progress, then those done
			list = new JsonArray(list.OrderBy(x => (int)x["rewarded"] * 2 + 1 - (int)x["condition_completed"]).Select(x => x.DeepClone()).ToArray());
			a.Values["unread_quest_count"] = 0;
			r.Changed = true;
			var o = Ok(r);
			o["userdata"] = credits ? UserDataCredits(r) : Replies.UserData(a, r.Now);
			o["questdata"] = list;
			return o;
		}

		// ---------------------------------------------------------------- messages and reports

		/// <summary>MessagePopup: get_messages (minwarsimno, minreportno: the newest already shown) → adjutantdata, the newer
		/// war reports (OrdersBattle.cs) and mission reports (Areas["missions"]["reports"]), every message;
		/// get_message_reward (messageno) pays a message's reward once (star credits as gift credits, or its shop item)
		/// → userdata, messagedata, skillcards/skillcardclass/skillcardrole/adjutantskillcarddata (ret -3 card storage full).</summary>
		static JsonObject GetMessages(Req r)
		{
			var a = r.Account;
			var shop = ShopArea(r.Account);
			var messages = (JsonArray)shop["messages"];
			var o = Ok(r);
			o["skillcards"] = "null";
			bool reward = r.Order == "get_message_reward";
			if (reward)
			{
				var m = messages.FirstOrDefault(x => ShopNum(x["messageno"]) == ShopNum(r.Str("messageno"))) as JsonObject;
				if (m == null || ShopNum(m["rewarded"]) != 0) return Ok(r, 0);
				var info = GameData.Xml("message")?.Root?.Elements().FirstOrDefault(e => GameData.Int(e, "message_type") == ShopNum(m["message_type"]));
				var row = ShopRow(GameData.Int(info, "reward_shop_item"));
				if (row != null)
				{
					int ret = GiveShopItem(r, row, o);
					if (ret == -3) return Ok(r, -3);
				}
				a.StarcreditGift += GameData.Int(info, "reward_starcredit");
				m["rewarded"] = 1;
				o["userdata"] = GameData.Int(info, "reward_starcredit") > 0 ? UserDataCredits(r) : Replies.UserData(a, r.Now);
			}
			else o["adjutantdata"] = Replies.AdjutantData(a);
			long minWarsim = reward ? long.MaxValue : ShopNum(r.Str("minwarsimno"));
			long minReport = reward ? long.MaxValue : ShopNum(r.Str("minreportno"));
			o["reportdata"] = new JsonArray(WarReports(a).Where(x => ShopNum(x["warsimno"]) > minWarsim).Select(x => x.DeepClone()).ToArray());
			var missionReports = (a.Areas["missions"]?["reports"] as JsonArray) ?? new JsonArray();
			o["missionreportdata"] = new JsonArray(missionReports.Where(x => ShopNum(x["reportno"]) > minReport).OrderByDescending(x => ShopNum(x["regdate"])).Select(x => x.DeepClone()).ToArray());
			o["messagedata"] = new JsonArray(messages.OrderByDescending(x => ShopNum(x["messageno"])).Select(x => x.DeepClone()).ToArray());
			foreach (string k in new[] { "unread_attack_report_count", "unread_defense_report_count", "unread_message_count", "unread_mission_report_count" })
				a.Values[k] = 0;
			r.Changed = true;
			return o;
		}

		/// <summary>A number from a JSON value or a form field (0 if none).</summary>
		static long ShopNum(object n)
		{
			var invariant = System.Globalization.CultureInfo.InvariantCulture;
			return double.TryParse(n?.ToString(), System.Globalization.NumberStyles.Float, invariant, out double d) ? (long)d : 0;
		}

		// ---------------------------------------------------------------- coupon, recommender event

		/// <summary>SettingPopup: coupon → a reward message (type 3); ret 0 unknown code, -1 already received.</summary>
		static JsonObject InputCoupon(Req r)
		{
			var shop = ShopArea(r.Account);
			string code = r.Str("coupon").Trim().ToUpperInvariant();
			if (!Coupons.Contains(code)) return Ok(r, 0);
			var used = (JsonArray)shop["coupons"];
			if (used.Any(x => (string)x == code)) return Ok(r, -1);
			used.Add(code);
			AddMessage(r.Account, r.Now, 3);
			r.Changed = true;
			var o = Ok(r);
			o["userdata"] = Replies.UserData(r.Account, r.Now);
			return o;
		}

		/// <summary>DefenseScript: ret 1 while the account has named no recommender, else -1 (the event is over for it).</summary>
		static JsonObject GetEventRecommender(Req r)
		{
			return Ok(r, ShopArea(r.Account)["recommender"] == null ? 1 : -1);
		}

		/// <summary>DefenseScript: nickname of another player; ret -11 empty, -1 already set, -3 own nickname, -2 no such player.</summary>
		static JsonObject SetEventRecommender(Req r)
		{
			var shop = ShopArea(r.Account);
			string nick = r.Str("nickname").Trim();
			if (nick == "") return Ok(r, -11);
			if (shop["recommender"] != null) return Ok(r, -1);
			if (string.Equals(nick, r.Account.Nickname, StringComparison.OrdinalIgnoreCase)) return Ok(r, -3);
			var other = r.State.Accounts.FirstOrDefault(x => string.Equals(x.Nickname, nick, StringComparison.OrdinalIgnoreCase));
			if (other == null) return Ok(r, -2);
			shop["recommender"] = other.Accountno;
			r.Changed = true;
			return Ok(r);
		}
	}
}

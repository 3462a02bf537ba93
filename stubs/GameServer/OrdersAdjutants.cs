// Stand-in for the game's servers: the adjutant and skill-card orders. Adjutants and cards are kept in
// Account.Adjutants / Account.Skillcards; card rows, slot roles and required levels follow adjutant.xml and
// adjutant_skillcard.xml. Enhancing always succeeds and combining gives a fixed card: the odds are not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace GameServer
{
	public static partial class Orders
	{
		static readonly bool Adjutants = Add(new Dictionary<string, Func<Req, JsonObject>>
		{
			["set_first_adjutant"] = SetFirstAdjutant,
			["get_adjutant_data"] = GetAdjutantData,
			["set_main_adjutant"] = SetMainAdjutant,
			["get_adjutant_skillcard_data"] = GetAdjutantSkillcardData,
			["equip_skillcard"] = EquipSkillcard,
			["unequip_skillcard"] = UnequipSkillcard,
			["sell_skillcard"] = SellSkillcard,
			["enhance_skillcard"] = EnhanceSkillcard,
			["composite_skillcard"] = CompositeSkillcard,
		});

		// gas per card by class (1..5), as the client's list popup shows it
		static readonly int[] EnhanceGas = { 0, 500, 2500, 5000, 25000, 50000 };
		static readonly int[] CompositeGas = { 0, 1000, 2000, 5000, 10000, 50000 };
		// what a sold card gives by class: crystal, gas, antimatter (the client's sell question)
		static readonly int[,] SellPrice = { { 0, 0, 0 }, { 200, 200, 0 }, { 500, 500, 0 }, { 1000, 1000, 0 }, { 5000, 5000, 50 }, { 10000, 10000, 100 } };

		/// <summary>SelectAdjutantPopup: adjutantid 1-3 becomes the first (main) adjutant; -1 if one is chosen already.</summary>
		static JsonObject SetFirstAdjutant(Req r)
		{
			var a = r.Account;
			int id = r.Int("adjutantid");
			if (a.Values.GetValueOrDefault("main_adjutant_id") != 0 || id < 1 || id > 3) return Ok(r, -1);
			Bases.AddAdjutant(a, id);
			a.Values["main_adjutant_id"] = id;
			r.Changed = true;
			return AdjutantReply(r, false);
		}

		static JsonObject GetAdjutantData(Req r)
		{
			var o = Ok(r);
			o["userdata"] = Replies.UserData(r.Account, r.Now);
			o["adjutantdata"] = Replies.AdjutantData(r.Account);
			return o;
		}

		/// <summary>PopupAdjutant: a hired adjutant becomes the main one; -1 if not hired.</summary>
		static JsonObject SetMainAdjutant(Req r)
		{
			var a = r.Account;
			int id = r.Int("adjutantid");
			if (!a.Adjutants.Any(x => x.Adjutantid == id)) return Ok(r, -1);
			a.Values["main_adjutant_id"] = id;
			r.Changed = true;
			return AdjutantReply(r, false);
		}

		static JsonObject GetAdjutantSkillcardData(Req r)
		{
			var o = Ok(r);
			o["adjutantskillcarddata"] = Replies.SkillcardData(r.Account);
			o["enhance_skillcard_no"] = r.Int("enhance_skillcard_no");
			return o;
		}

		/// <summary>A card not equipped goes into a free, open slot of a hired adjutant whose slot role and level fit
		/// (slot 2 opens at level 5, slot 3 at 10); -1 otherwise.</summary>
		static JsonObject EquipSkillcard(Req r)
		{
			var a = r.Account;
			var c = Card(a, r.Int("skillcardno"));
			int slot = r.Int("adjutantslot");
			var j = a.Adjutants.FirstOrDefault(x => x.Adjutantid == r.Int("adjutantid"));
			var row = CardRow(c?.Skillcardid ?? 0);
			var adj = GameData.Xml("adjutant")?.Root?.Elements().FirstOrDefault(x => GameData.Int(x, "id") == j?.Adjutantid);
			if (c == null || j == null || row == null || adj == null || c.EquippedAdjutantid != 0 || slot < 1 || slot > 3
				|| j.Levelno < new[] { 0, 0, 5, 10 }[slot] || j.Levelno < GameData.Int(row, "adjutant_required_level")
				|| (string)adj.Attribute("additional_skillcard_role" + slot) != (string)row.Attribute("role_type")
				|| a.Skillcards.Any(x => x.EquippedAdjutantid == j.Adjutantid && x.EquippedAdjutantslot == slot))
				return Ok(r, -1);
			c.EquippedAdjutantid = j.Adjutantid;
			c.EquippedAdjutantslot = slot;
			r.Changed = true;
			return AdjutantReply(r, true);
		}

		/// <summary>Takes an equipped card off for 5 star credits (gift credits first); -10002 without them.</summary>
		static JsonObject UnequipSkillcard(Req r)
		{
			var a = r.Account;
			var c = Card(a, r.Int("skillcardno"));
			if (c == null || c.EquippedAdjutantid == 0) return Ok(r, -1);
			if (!SpendStarcredit(a, 5)) return Ok(r, -10002);
			c.EquippedAdjutantid = c.EquippedAdjutantslot = 0;
			r.Changed = true;
			var o = AdjutantReply(r, true);
			o["userdata"]["starcredit_changed"] = 1; // the client then asks get_starcredit
			return o;
		}

		/// <summary>A card not equipped is sold for resources by its class (up to the maxima).</summary>
		static JsonObject SellSkillcard(Req r)
		{
			var a = r.Account;
			var c = Card(a, r.Int("skillcardno"));
			if (c == null || c.EquippedAdjutantid != 0) return Ok(r, -1);
			Bases.Accrue(a, r.Now);
			int k = Math.Clamp(c.Skillcardclass, 1, 5);
			a.Crystal = Math.Max(a.Crystal, Math.Min(a.Crystal + SellPrice[k, 0], a.Values.GetValueOrDefault("crystal_max")));
			a.Gas = Math.Max(a.Gas, Math.Min(a.Gas + SellPrice[k, 1], a.Values.GetValueOrDefault("gas_max")));
			a.Antimatter = Math.Max(a.Antimatter, Math.Min(a.Antimatter + SellPrice[k, 2], a.Values.GetValueOrDefault("antimatter_max")));
			a.Skillcards.Remove(c);
			r.Changed = true;
			return AdjutantReply(r, true);
		}

		/// <summary>Two cards of skillid/skillclass (card0 may be equipped) and gas: card0 goes up a class, card1 is used up.
		/// ret = card0's number; -101 top class, -102 no higher class row, -103 not enough gas.</summary>
		static JsonObject EnhanceSkillcard(Req r)
		{
			var a = r.Account;
			int id = r.Int("skillid"), cls = r.Int("skillclass");
			var c0 = Card(a, r.Int("card0"));
			var c1 = Card(a, r.Int("card1"));
			if (c0 == null || c1 == null || c0 == c1 || c1.EquippedAdjutantid != 0
				|| new[] { c0, c1 }.Any(c => c.Skillcardid != id || c.Skillcardclass != cls)) return Ok(r, -1);
			if (cls >= 5) return Ok(r, -101);
			if (!CardRow(id).Elements().Any(x => GameData.Int(x, "class") == cls + 1)) return Ok(r, -102);
			if (!PayGas(r, 2 * EnhanceGas[Math.Clamp(cls, 1, 5)])) return Ok(r, -103);
			c0.Skillcardclass = cls + 1;
			a.Skillcards.Remove(c1);
			var o = AdjutantReply(r, true, c0.Skillcardno);
			o["skillid"] = id;
			o["skillclass"] = cls;
			return o;
		}

		/// <summary>Two to six cards not equipped and gas → one new card of their highest class: the next card row (id 100
		/// and up) after the first card's that has that class. ret = the new card's number; -103 not enough gas.</summary>
		static JsonObject CompositeSkillcard(Req r)
		{
			var a = r.Account;
			var cards = Enumerable.Range(0, 6).Select(i => r.Int("card" + i)).Where(n => n > 0).Distinct().Select(n => Card(a, n)).ToList();
			if (cards.Count < 2 || cards.Any(c => c == null || c.EquippedAdjutantid != 0)) return Ok(r, -1);
			int cls = cards.Max(c => c.Skillcardclass);
			var ids = GameData.Xml("adjutant_skillcard").Root.Elements()
				.Where(x => GameData.Int(x, "skillcard_id") >= 100 && x.Elements().Any(k => GameData.Int(k, "class") == cls))
				.Select(x => GameData.Int(x, "skillcard_id")).ToList();
			if (ids.Count == 0) return Ok(r, -1);
			if (!PayGas(r, cards.Sum(c => CompositeGas[Math.Clamp(c.Skillcardclass, 1, 5)]))) return Ok(r, -103);
			foreach (var c in cards) a.Skillcards.Remove(c);
			int next = ids.FirstOrDefault(x => x > cards[0].Skillcardid, ids[0]);
			var made = Bases.AddSkillcard(a, next, cls, r.Now);
			var o = AdjutantReply(r, true, made.Skillcardno);
			o["skillid"] = 0;
			o["skillclass"] = 0;
			return o;
		}

		static Skillcard Card(Account a, int no) { return a.Skillcards.FirstOrDefault(c => c.Skillcardno == no); }

		static XElement CardRow(int id)
		{
			return GameData.Xml("adjutant_skillcard")?.Root?.Elements().FirstOrDefault(x => GameData.Int(x, "skillcard_id") == id);
		}

		static bool PayGas(Req r, int gas)
		{
			Bases.Accrue(r.Account, r.Now);
			if (r.Account.Gas < gas) return false;
			r.Account.Gas -= gas;
			r.Changed = true;
			return true;
		}

		/// <summary>ret, time, userdata and (for the card orders) adjutantdata and adjutantskillcarddata.</summary>
		static JsonObject AdjutantReply(Req r, bool cards, int ret = 1)
		{
			var o = Ok(r, ret);
			o["userdata"] = Replies.UserData(r.Account, r.Now);
			if (cards)
			{
				o["adjutantdata"] = Replies.AdjutantData(r.Account);
				o["adjutantskillcarddata"] = Replies.SkillcardData(r.Account);
			}
			return o;
		}
	}
}

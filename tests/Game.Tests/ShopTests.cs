using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The shop, star credits for money, quests, messages, coupons and the recommender event, from the home base.
public class ShopTests
{
	const string Shop = "UI Root/InstantPanel/PopupShop";
	const string Message = "UI Root/InstantPanel/InstantMessage/msgLabel";
	const string OkCancel = "UI Root/InstantPanel/OKCancelPopup";
	/// <summary>
	/// Reads the singleton on every access, so each assertion sees the state left by the latest
	/// server reply.
	/// </summary>
	static UserInfo User { get { return GenericSingleton<UserInfo>.Instance; } }

	// A tap on one of a list's rows (they share one name): the row the user picks by what it shows.
	static void Tap<T>(GameSession game, string list, Func<T, bool> which, string method) where T : Component
	{
		// First throws when no row matches, so a renamed or missing item fails here instead of
		// tapping another row. The short wait lets the tap's popup or message appear before the
		// next step reads it.
		GameObject.Find(list).GetComponentsInChildren<T>().First(which).gameObject.SendMessage(method);
		game.Do("wait 0.05");
	}

	static void OpenShop(GameSession game, string button)
	{
		game.Do("send UI Root/UI " + button);
		// A confirmation popup can come up before the shop opens; it is accepted so the wait below
		// can end.
		if (game.Shows(OkCancel)) game.Do("send " + OkCancel + " OnClickOk");
		// Waits for at least one item row, since Tap needs the rows to exist.
		game.WaitFor(() => game.Shows(Shop + "/svScrollView/ShopItem(Clone)"));
	}

	// The shield button opens the shop's "etc" tab; the 1-day shield takes the player's 100 star credits.
	[Fact]
	public void AShieldIsBoughtWithStarCreditsAndTheNextIsRefusedWithoutThem()
	{
		using (var game = GameSession.AtHomeBase())
		{
			OpenShop(game, "OnClickShield");
			Tap<ShopItem>(game, Shop, i => i.lbName.text == "행성 쉴드 1일", "OnClickBuyBtn");
			// The price quoted is the player's whole balance of 100, so the bar reads 0 after the
			// purchase.
			Assert.Equal("[ff0079][b]100[/b] 스타크레딧[-]을 소모하여 [00ffff]행성 쉴드[-]를 구매합니다.", game.Label(OkCancel + "/label"));
			game.Do("send " + OkCancel + " OnClickOk");
			game.WaitFor(() => game.Label(Message) == "쉴드가 시작 되었습니다.");
			game.WaitFor(() => game.Label(Shop + "/topResourceBar/lbStarCreditNumber") == "0");
			// 23 * 3600 = 82800 seconds past now, an hour short of a full day.
			Assert.True(User.shieldtime > GameUtils.GetCurrentTimestamp() + 23 * 3600);

			Tap<ShopItem>(game, Shop, i => i.lbName.text == "행성 쉴드 3일", "OnClickBuyBtn");
			// The refusal is read right after the tap with no OK sent, so with a balance of 0 no
			// confirmation is shown.
			Assert.Equal("스타크레딧이 부족합니다.", game.Label(Message));
		}
	}

	// The store (billing stand-in) answers unpaid; the test's own purchase and consume callbacks, with the sku and
	// payload that buy_cash_prepare issued, credit the star credits, which then hire an adjutant.
	[Fact]
	public void StarCreditsBoughtWithMoneyHireAnAdjutant()
	{
		using (var game = GameSession.AtHomeBase())
		{
			string[] purchase = Pay(game, 1002);
			// The purchase callback goes before the consume callback, both carrying the sku and
			// payload that Pay returned.
			foreach (string callback in new[] { "JavaPurchaseResultFunc", "JavaConsumeResultFunc" })
				Store(game, Callback(callback, purchase[0], purchase[1]));
			game.WaitFor(() => game.Shows("UI Root/InstantPanel/ConfirmPopup"));
			Assert.Equal("[ff0079]550스타크레딧[-]을 구매하였습니다.", game.Label("UI Root/InstantPanel/ConfirmPopup/label"));
			// Item 1002 adds 550 to the starting 100: 100 + 550 = 650.
			Assert.Equal(650, User.starcredit);

			game.Do("send " + Shop + " OnClickBackButton");
			game.Do("send " + Shop + "/objContextCatePage/Category_adjutant OnClickCategory");
			Tap<ShopItem>(game, Shop, i => i.lbName.text == "리즈", "OnClickBuyBtn");
			game.Do("send " + OkCancel + " OnClickOk");
			game.WaitFor(() => game.Label(Message) == "[00ff00]부관을 고용하였습니다.[-]");
			Assert.True(User.adjutantsData.ContainsKey(2));
			// Hiring costs 300 (650 - 300 = 350). The balance is waited on because it can change
			// after the message shows.
			game.WaitFor(() => User.starcredit == 350);
		}
	}

	// A payload the server did not issue is not credited; a purchase paid but never consumed is credited by the check
	// that opening the star-credit tab sends.
	[Fact]
	public void OnlyAnIssuedPaidPurchaseIsCreditedAndTheTabsCheckFindsAnUnconsumedOne()
	{
		using (var game = GameSession.AtHomeBase())
		{
			string[] purchase = Pay(game, 1001);
			// A consume carrying a payload other than the issued one, then a purchase with no
			// matching consume: neither may credit anything.
			Store(game, Callback("JavaConsumeResultFunc", purchase[0], "forged"));
			Store(game, Callback("JavaPurchaseResultFunc", purchase[0], purchase[1]));
			// A fixed wait, because the assertions check that nothing happens, and WaitFor cannot
			// wait for an absence.
			game.Do("wait 2");
			Assert.Equal(100, User.starcredit);
			Assert.False(game.Shows("UI Root/InstantPanel/ConfirmPopup"));

			game.Do("send " + Shop + " OnClickBackButton");
			// Reopening this tab sends the check that credits item 1001's 100: 100 + 100 = 200.
			game.Do("send " + Shop + "/objContextCatePage/Category_starcredit OnClickCategory");
			game.WaitFor(() => game.Shows("UI Root/InstantPanel/ConfirmPopup"));
			Assert.Equal("[ff0079]100스타크레딧[-]을 구매하였습니다.", game.Label("UI Root/InstantPanel/ConfirmPopup/label"));
			Assert.Equal(200, User.starcredit);
		}
	}

	// Opens the star-credit tab and taps an item's buy button: the store answers unpaid (nothing is credited); returns the
	// sku and payload the store was asked for.
	static string[] Pay(GameSession game, int item)
	{
		OpenShop(game, "OnClickResourceStarcredit");
		// The array is compared by reference below, so any new request counts, even one for the
		// same sku.
		string[] before = AndroidJavaObject.LastBuyItem;
		Tap<ShopItem>(game, Shop, i => i.item_id == item, "OnClickBuyBtn");
		game.WaitFor(() => AndroidJavaObject.LastBuyItem != before);
		game.Do("wait 0.5");
		// The unpaid answer from the store must leave the balance unchanged.
		Assert.Equal(100, User.starcredit);
		Assert.Equal(item.ToString(), AndroidJavaObject.LastBuyItem[0]);
		// Element 0 is the sku and element 1 the payload, in the order the callers pass them to
		// Callback.
		return AndroidJavaObject.LastBuyItem;
	}

	// The store's answer arrives from the Java side, not from a tap.
	static void Store(GameSession game, string callback)
	{
		GameObject.Find("AndroidManager").SendMessage("JavaCallback", callback);
		game.Do("wait 0.1");
	}

	static string Callback(string callback, string sku, string payload)
	{
		// Built by concatenation with no escaping, so the sku and payload must not contain quotes
		// or backslashes.
		return "{\"Callback\":\"" + callback + "\",\"Result\":0,\"OrderId\":\"GPA.0001\",\"Sku\":\"" + sku + "\",\"payload\":\"" + payload
			+ "\",\"purchaseData\":\"{}\",\"signature\":\"sig\"}";
	}

	// Skill cards for crystal, card storage for star credits; energy already at its maximum is refused by the server.
	[Fact]
	public void SkillCardsAndStorageAreBoughtAndFullEnergyIsRefused()
	{
		using (var game = GameSession.AtHomeBase())
		{
			OpenShop(game, "OnClickResourceSkillcard");
			int cards = User.current_skillcard_count, crystal = User.crystal;
			Tap<ShopItem>(game, Shop, i => i.lbName.text == "일반 스킬카드", "OnClickBuyBtn");
			game.Do("send " + OkCancel + " OnClickOk");
			game.WaitFor(() => game.Shows("UI Root/InstantPanel/AdjutantAcquireSkillcardPopup"));
			// The card data count must equal the counter taken before the purchase, plus one.
			Assert.Equal(cards + 1, User.adjutantSkillcardsData.Count);
			Assert.True(User.crystal < crystal - 1900);
			// Storage holds 20 before the extension and 30 after it, so one extension adds 10.
			Assert.Equal((cards + 1) + " / 20", game.Label(Shop + "/topResourceBar/lbSkillCardNumber"));
			Tap<ShopItem>(game, Shop, i => i.lbName.text == "보관함 확장", "OnClickBuyBtn");
			game.Do("send " + OkCancel + " OnClickOk");
			game.WaitFor(() => game.Label(Message) == "보관함을 확장하였습니다.");
			Assert.Equal((cards + 1) + " / 30", game.Label(Shop + "/topResourceBar/lbSkillCardNumber"));

			game.Do("send " + Shop + " OnClickBackButton");
			game.Do("send " + Shop + "/objContextCatePage/Category_resource OnClickCategory");
			Tap<ShopItem>(game, Shop, i => i.lbName.text == "에너지 충전", "OnClickBuyBtn");
			game.Do("send " + OkCancel + " OnClickOk");
			game.WaitFor(() => game.Label(Message) == "최대량을 초과합니다.");
		}
	}

	// The satellite quest is done at the start; its reward is paid once and the quest leaves the "doing" list.
	[Fact]
	public void ACompletedQuestPaysItsReward()
	{
		using (var game = GameSession.AtHomeBase())
		{
			string list = "UI Root/InstantPanel/QuestPopup";
			game.Do("send UI Root/UI OnClickQuest");
			// Waits until the quests are loaded before the count is read.
			game.WaitFor(() => User.questsData.Count > 0);
			Assert.Equal("4 / 6", game.Label(list + "/lbTitleQuestCount"));
			int crystal = User.crystal;
			Tap<QuestPopupQuestPanel>(game, list, p => p.lbTitle.text == "방어 위성 배치", "OnClickRewardBtn");
			game.WaitFor(() => User.questsData.Single(q => q.questno == 4).rewarded == 1);
			// A quest whose reward has been paid leaves the count: 4 / 6 becomes 3 / 6.
			Assert.Equal("3 / 6", game.Label(list + "/lbTitleQuestCount"));
			// Passing true includes inactive panels, and only active ones must lack the title,
			// since a panel can stay in place while hidden.
			Assert.DoesNotContain(GameObject.Find(list).GetComponentsInChildren<QuestPopupQuestPanel>(true),
				p => p.gameObject.activeInHierarchy && p.lbTitle.text == "방어 위성 배치");
			Assert.True(User.crystal >= crystal + 300);
		}
	}

	// The inbox holds the defence report of the raid on the base (its attacker and ships; the nickname opens the
	// player menu), the day's attendance reward and the welcome message, whose star credits are received once.
	[Fact]
	public void TheInboxShowsTheRaidsReportAndPaysAMessagesReward()
	{
		using (var game = GameSession.AtHomeBase())
		{
			string popup = "UI Root/InstantPanel/MessagePopup";
			string report = popup + "/objTabPage1/svDefenseReportScrollView/MessagePopupReportPanel(Clone)";
			string row = popup + "/objTabPage3/svMessageScrollView/MessagePopupMessagePanel(Clone)";
			game.Do("send UI Root/UI OnClickMail");
			// While the popup is missing, ?. gives null and null > 0 is false, so the wait goes on
			// instead of throwing.
			game.WaitFor(() => GameObject.Find(popup)?.GetComponent<MessagePopup>().message_count > 0);
			game.Do("send " + popup + " SelectTabButton 1");
			Assert.True(game.Shows(popup + "/objTabPage1"));
			Assert.Equal("Rival", game.Label(report + "/lbNickname"));
			Assert.True(game.Shows(report + "/AttackerShips/MessagePopupReportPanelShip(Clone)/lbShipCount"));
			game.Do("send " + report + " OnClickNickname");
			Assert.True(game.Shows("UI Root/InstantPanel/NicknameClickPanel"));

			game.Do("send " + popup + " SelectTabButton 3");
			Assert.Equal("출석 보상", game.Label(row + "/lbTitle"));
			row += "#2";
			Assert.Equal("운영팀 선물", game.Label(row + "/lbTitle"));
			Assert.Equal("[ff0079]100스타크레딧[-]", game.Label(row + "/lbReward"));
			game.Do("send " + row + " OnClickReward");
			game.WaitFor(() => game.Label(Message) == "보상을 지급받았습니다.");
			game.WaitFor(() => User.starcredit_gift == 100);
			Assert.True(game.Shows(row + "/objRewarded"));
			Assert.False(game.Shows(row + "/objRewardBtn"));
		}
	}

	// A coupon from the settings gives a reward message once; the same code again is refused.
	[Fact]
	public void ACouponGivesAMessageOnce()
	{
		using (var game = GameSession.AtHomeBase())
		{
			string coupon = "UI Root/InstantPanel/CouponPopup";
			game.Do("send UI Root/UI OnClickSetting");
			game.Do("send UI Root/InstantPanel/SettingPopup OnClickCoupon");
			game.Do("input " + coupon + "/inputLabel/mInput GALAXY2015");
			game.Do("send " + coupon + " OnClickOk");
			game.WaitFor(() => game.Label(Message) == "쿠폰 보상을 수령하였습니다.\n메세지를 확인해 주세요.");
			Assert.Equal(3, User.unread_message_count); // the welcome and attendance messages, and the coupon's
			Assert.False(game.Shows(coupon));
			game.Do("send UI Root/InstantPanel/SettingPopup OnClickCoupon");
			game.Do("input " + coupon + "/inputLabel/mInput GALAXY2015");
			game.Do("send " + coupon + " OnClickOk");
			game.WaitFor(() => game.Label(Message) == "이미 보상을 수령하였습니다.");
		}
	}

	// The check_recommend tutorial (the notices and advice before it dismissed) asks for a recommender; an unknown
	// nickname is refused, another player's is taken.
	[Fact]
	public void ARecommenderIsNamedOnce()
	{
		using (var game = new GameSession("Commander", GameSession.ReturningDevice("check_recommend")))
		{
			string popup = "UI Root/InstantPanel/RecommenderInputPopup";
			// Each poll closes whichever of these popups is showing, until the recommender popup
			// is up.
			game.WaitFor(() => {
				if (game.Shows("UI Root/InstantPanel/NoticeEventPopup")) game.Do("send UI Root/InstantPanel/NoticeEventPopup OnClickClose");
				if (game.Shows("UI Root/InstantPanel/DailyRewardPopup")) game.Do("send UI Root/InstantPanel/DailyRewardPopup OnClickBg");
				if (game.Shows("UI Root/InstantPanel/AdviceFullscreenPopup")) game.Do("send UI Root/InstantPanel/AdviceFullscreenPopup OnClickBg");
				if (game.Shows("UI Root/InstantPanel/AdviceWindowBottom")) game.Do("send UI Root/InstantPanel/AdviceWindowBottom OnClickWindow");
				return game.Shows(popup);
			}, 40);
			game.Do("input " + popup + "/inputLabel/mInput Nobody");
			game.Do("send " + popup + " OnClickOk");
			game.WaitFor(() => game.Label(Message) == "추천인을 찾을 수 없습니다. 닉네임을 다시 입력하세요.");
			game.Do("input " + popup + "/inputLabel/mInput Rival");
			game.Do("send " + popup + " OnClickOk");
			game.WaitFor(() => game.Label(Message) == "추천인을 입력하였습니다.");
			Assert.False(game.Shows(popup));
			// The tutorial is marked done only after a recommender is accepted.
			Assert.Equal(1, PlayerPrefs.GetInt("Tutorial_check_recommend"));
		}
	}
}

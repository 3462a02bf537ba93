/*
 * Drives the game's adjutant screens through a GameSession and checks both the labels shown and
 * the UserInfo singleton the client keeps up to date. Each test opens its own session, so the
 * player and its cards start fresh. OpenAdjutants and OpenSlot1 are the shared entry paths. The
 * object paths below are built from P, so each popup is found by its full path under the instant
 * panel. WaitFor covers the server's answers, while a plain Do followed by an assertion relies on
 * the client acting at once.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Adjutants, skill cards and the Test bench. The returning player "Commander" has adjutant 1 (나츠, level 3)
// as its main adjutant and five class-1 cards: 304, 101, 101, 201, 302 (newest last).
public class AdjutantsTests
{
	const string P = "UI Root/InstantPanel/";
	const string Item = P + "PopupAdjutant/trContext/ManagePage/ScrollView/PopupAdjutantItem(Clone)";
	const string List = P + "AdjutantSkillcardListPopup";
	const string Card = List + "/objFullScrollBg/svFullScrollView/AdjutantSkillcardListPopupItem(Clone)";
	const string CardInfo = P + "AdjutantSkillcardInfoPopup";

	/// <summary>
	/// The client-side copy of the player's data; the tests read it to check what the server's
	/// answer changed.
	/// </summary>
	static UserInfo User { get { return GenericSingleton<UserInfo>.Instance; } }

	static void OpenAdjutants(GameSession game)
	{
		game.Do("send UI Root/UI OnClickAdjutant");
		// The adjutant item only exists once the adjutant list has been filled, so later sends to
		// Item need this wait.
		game.WaitFor(() => game.Shows(Item));
	}

	// The adjutant's card, then its first slot's list of active cards not equipped.
	static void OpenSlot1(GameSession game)
	{
		OpenAdjutants(game);
		game.Do("send " + Item + " OnClickAdjutantPanel");
		game.Do("send " + P + "AdjutantInfoPopup OnClickAddSkill1");
		// The list opens only after the OK/Cancel prompt is accepted, and Card matches the first
		// item in it.
		game.Do("send " + P + "OKCancelPopup OnClickOk");
		game.WaitFor(() => game.Shows(Card));
	}

	// A new commander: nickname, the scripted attack, then the home base where only the control centre's tutorial is
	// left; its last page leads to the SelectAdjutant scene.
	[Fact]
	public void ANewCommanderChoosesTheFirstAdjutant()
	{
		// A returning device whose only open tutorial is the control centre's, so the opening runs
		// up to the home base and stops there.
		using (var game = new GameSession("", GameSession.ReturningDevice("controlcenter")))
		{
			string input = P + "IntroNicknamePopup/inputLabel";
			// Nickname entry, scene loads and the tutorial's first page may each take a while,
			// hence the longer limits.
			game.WaitFor(() => game.Shows(input), 40);
			game.Do("input " + input + "/mInput Newcomer");
			game.Do("send " + input + " ClickOK");
			game.WaitFor(() => Application.loadedLevelName == "Defense" && game.Shows("UI Root/UI"), 60);
			string page = P + "TutorialFullscreenPopup";
			game.WaitFor(() => game.Shows(page + "/printingLabel"));
			game.Do("wait 1");
			game.Do("send " + page + " OnClickBg");
			game.Do("wait 1");
			// the tap on the control centre (its object's name is shared by the other core buildings)
			GameObject.Find("UI Root/Space").GetComponentsInChildren<DefenseSpaceObject>().First(o => o.unitid == 1008).SendMessage("OnClick");
			game.Do("wait 1");
			game.Do("send UI Root/UI/bottomButtons OnClickMission");
			// The mission button leads to two more tutorial pages; each gets a pause so its text
			// can print before the tap.
			for (int i = 0; i < 2; i++)
			{
				game.Do("wait 1.5");
				game.Do("send " + page + " OnClickBg");
			}
			string popup = P + "SelectAdjutantPopup";
			game.WaitFor(() => Application.loadedLevelName == "SelectAdjutant" && game.Shows(popup));
			Assert.Equal("나츠", game.Label(popup + "/lbAdjutantName"));
			// The selector cycles through the adjutants in a fixed order: three steps right from
			// 나츠 reach 클로이, and one step left lands on 리즈.
			game.Do("send " + popup + " OnClickRight");
			game.Do("send " + popup + " OnClickRight");
			game.Do("send " + popup + " OnClickRight");
			Assert.Equal("클로이", game.Label(popup + "/lbAdjutantName"));
			game.Do("send " + popup + " OnClickLeft");
			Assert.Equal("리즈", game.Label(popup + "/lbAdjutantName"));
			Assert.Equal("[a2c3e2]리즈의 행정[-]", game.Label(popup + "/adjutantSkillcard/lbName"));
			game.Do("send " + popup + " OnClickConfirm");
			game.Do("send " + P + "OKCancelPopup OnClickOk");
			game.WaitFor(() => Application.loadedLevelName == "Defense" && game.Shows("UI Root/UI"));
			// Choosing 리즈 makes adjutant 2 the main one once the server has answered and the
			// Defense scene is back.
			Assert.Equal(2, User.main_adjutant_id);
		}
	}

	[Fact]
	public void AnAdjutantTalksShowsItsStoryAndIsAppointedMain()
	{
		using (var game = GameSession.AtHomeBase())
		{
			OpenAdjutants(game);
			Assert.Equal("나츠 [60e5f5]Lv.3[-]", game.Label(Item + "/lbName"));
			// a header picked at random; the one that leads on is followed by its text
			string talk = P + "PopupAdjutant/lbPictureLabel";
			// At most 30 reopenings; if the wanted header never comes, the title assertion that
			// follows fails instead of the test hanging.
			for (int i = 0; i < 30 && game.Label(talk) != "[bccfcd]사령관님, 잠깐 이야기 좀 할까요?[-]"; i++)
			{
				game.Do("send " + P + "PopupAdjutant OnClickBackButton");
				game.Do("send " + Item + " OnClickConversation");
			}
			Assert.Equal("부관과의 대화 : [00ff00]나츠[-]", game.Label(P + "PopupAdjutant/lbConversationAdjutantTitle"));
			game.Do("send " + P + "PopupAdjutant OnClickNextConversation");
			Assert.Equal("[bccfcd]저는 나츠(이)라고 해요. 잘 부탁드려요.[-]", game.Label(talk));
			game.Do("send " + P + "PopupAdjutant OnClickAppointMainAdjutant");
			game.WaitFor(() => game.Label(P + "InstantMessage/msgLabel") == "메인 비서로 임명하였습니다.");
			// The player already had adjutant 1 as main, so this checks that the appointment keeps
			// that value once the message confirms it.
			Assert.Equal(1, User.main_adjutant_id);
			game.Do("send " + P + "PopupAdjutant OnClickBackButton");
			game.Do("send " + Item + " OnClickAdjutantPanel");
			Assert.Equal("[869fa3]직업:[-] [bebebe]전투 지휘관[-]", game.Label(P + "AdjutantInfoPopup/lbProfessionLabel"));
			// At level 3 the main effect reads 4% ship attack; with no card equipped, the
			// description has only this line.
			Assert.Equal("[7f7f7f]함선 공격력 +[7ba3ac]4[-]%[-]\n", game.Label(P + "AdjutantInfoPopup/lbEffectDesc"));
		}
	}

	[Fact]
	public void ASkillcardIsEquippedOnAnAdjutantAndTakenOffForStarCredits()
	{
		using (var game = GameSession.AtHomeBase())
		{
			OpenSlot1(game);
			Assert.Equal("장착할 카드 선택", game.Label(List + "/lbTitle"));
			game.Do("send " + Card + " OnClick");
			Assert.Equal("레이더 교란", game.Label(CardInfo + "/lbNameBig"));
			Assert.Equal("장착", game.Label(CardInfo + "/btn1/lbBtn1"));
			game.Do("send " + CardInfo + " OnClickBtn1");
			// Equipping goes through the server, so the test waits for the slot's card id rather
			// than for the popup.
			game.WaitFor(() => User.adjutantsData[1].additional_skillcardid1 == 302);
			Assert.Equal("card_302", GameObject.Find(P + "AdjutantInfoPopup/addSkillcard1/spImage").GetComponent<UISprite>().spriteName);
			// An equipped card adds its own line after the adjutant's own effect, so line index 1
			// is the card's.
			Assert.Equal("[7f7f7f]레이더 교란 [7ba3ac]9[-]초[-]", game.Label(P + "AdjutantInfoPopup/lbEffectDesc").Split('\n')[1]);

			// Noted before removal so that the fee can be checked: 5 star credits less once slot 1
			// is back at 0.
			int credits = User.starcredit;
			game.Do("send " + P + "AdjutantInfoPopup OnClickAddSkill1");
			game.Do("send " + CardInfo + " OnClickBtn2");
			game.Do("send " + P + "OKCancelPopup OnClickOk");
			game.WaitFor(() => User.adjutantsData[1].additional_skillcardid1 == 0 && User.starcredit == credits - 5);
			// The removed card is free again: its equipped adjutant id returns to 0.
			Assert.Equal(0, User.adjutantSkillcardsData.Values.First(c => c.skillcardid == 302).equipped_adjutantid);
		}
	}

	[Fact]
	public void TheTestBenchRevealsAnAcquiredCard()
	{
		using (var game = GameSession.AtHomeBase())
		{
			// Once TestScript exists, the Test scene has loaded and the bench's buttons on UI Root
			// will answer.
			Application.LoadLevel("Test");
			game.WaitFor(() => Object.FindObjectOfType(typeof(TestScript)) != null);
			game.Do("send UI Root OnClickBuySClass");
			game.Do("send UI Root OnClickResultSClass");
			game.Do("send UI Root OnClickPopup");
			string popup = P + "AdjutantAcquireSkillcardPopup";
			// The popup plays in stages: the back of the card first, then the title and the
			// S-class ending.
			game.WaitFor(() => game.Shows(popup + "/objStartBuy"), 5);
			Assert.Equal("skillcard_ef6", GameObject.Find(popup + "/spStartBuySkillcardBack").GetComponent<UISprite>().spriteName);
			game.WaitFor(() => game.Shows(popup + "/lbTitle") && game.Shows(popup + "/objEndSClass"), 5);
			Assert.Equal("[73cce7]S등급[-] 스킬카드를 획득하였습니다!", game.Label(popup + "/lbTitle"));
			Assert.Equal("[f5e280]공격 전술[-]", game.Label(popup + "/akillcard/lbName"));
			game.Do("send " + popup + " OnClickBg");
			// A tap on the background closes the popup completely.
			Assert.False(game.Shows(popup));
		}
	}

	// Slot 2 opens at adjutant level 5; card 304 needs level 5 (302 needs 3): the client refuses both itself.
	[Fact]
	public void ALockedSlotAndACardAboveTheAdjutantsLevelAreRefused()
	{
		using (var game = GameSession.AtHomeBase())
		{
			OpenAdjutants(game);
			game.Do("send " + Item + " OnClickAdjutantPanel");
			game.Do("send " + P + "AdjutantInfoPopup OnClickAddSkill2");
			// The locked slot shows a confirm popup; it has to be dismissed before slot 1 can be
			// opened.
			Assert.Equal("부관 레벨[b]5[/b]에서 개방됩니다.", game.Label(P + "ConfirmPopup/label"));
			game.Do("send " + P + "ConfirmPopup OnClickOk");
			game.Do("send " + P + "AdjutantInfoPopup OnClickAddSkill1");
			game.Do("send " + P + "OKCancelPopup OnClickOk");
			game.WaitFor(() => game.Shows(Card));
			// Sorting by class puts 긴급 쉴드 first in the list, the card that needs a higher adjutant
			// level.
			game.Do("send " + List + "/sortOrderBox/item02 OnClick");
			Assert.Equal("등급순", game.Label(List + "/sortOrderBox/spCurrentLabel"));
			game.Do("send " + Card + " OnClick");
			Assert.Equal("긴급 쉴드", game.Label(CardInfo + "/lbNameBig"));
			game.Do("send " + CardInfo + " OnClickBtn1");
			Assert.Equal("부관의 레벨이 요구조건에 미달합니다.", game.Label(P + "InstantMessage/msgLabel"));
			// A short pause so that any late answer would have shown up before the slot is
			// checked.
			game.Do("wait 0.5");
			Assert.Equal(0, User.adjutantsData[1].additional_skillcardid1);
		}
	}

	// Selling pays resources by class; two equal cards enhance one a class up; two or more cards combine into a new one
	// when there is gas enough for them (the client counts it first).
	[Fact]
	public void CardsAreSoldEnhancedAndCombined()
	{
		using (var game = GameSession.AtHomeBase())
		{
			OpenAdjutants(game);
			game.Do("send " + P + "PopupAdjutant OnClickManageSkill");
			game.WaitFor(() => game.Shows(Card));
			// Five cards against a limit of 20; the count label is what the sale is checked
			// against.
			Assert.Equal("5 / 20", game.Label(List + "/lbTitleCount"));
			int crystal = User.crystal;
			game.Do("send " + Card + " OnClick");
			Assert.Equal("판매", game.Label(CardInfo + "/btn1/lbBtn1"));
			game.Do("send " + CardInfo + " OnClickBtn1");
			game.Do("send " + P + "OKCancelPopup OnClickOk");
			game.WaitFor(() => game.Label(List + "/lbTitleCount") == "4 / 20");
			// Only a lower bound is checked, because 200 crystal is the least the sold card pays.
			Assert.True(User.crystal >= crystal + 200);

			string acquired = P + "AdjutantAcquireSkillcardPopup/lbTitle";
			game.Do("send " + List + "/Tabs/Tab2 OnClickTabButton");
			for (int i = 0; i < 2; i++)
			{
				// Tab 2 is enhancement; both picks take the first listed card, one of the two
				// class-1 101 cards each time.
				game.Do("send " + List + "/objRightScrollBg/svRightScrollView/AdjutantSkillcardListPopupItem(Clone) OnClick");
				Assert.Equal("공격 전술", game.Label(CardInfo + "/lbNameBig"));
				game.Do("send " + CardInfo + " OnClickBtn1");
			}
			Assert.Equal("1,000", game.Label(List + "/lbBtnUpgradeCost"));
			game.Do("send " + List + " OnClickUpgrade");
			game.Do("send " + P + "OKCancelPopup OnClickOk");
			game.WaitFor(() => game.Shows(acquired), 5);
			Assert.Equal("[73cce7]C등급[-] 스킬카드를 획득하였습니다.", game.Label(acquired));
			// The two 101 cards have become one class-2 card: the count goes from 4 to 3.
			Assert.Equal(2, User.adjutantSkillcardsData.Values.Single(c => c.skillcardid == 101).skillcardclass);

			game.Do("send " + List + "/Tabs/Tab3 OnClickTabButton");
			for (int i = 0; i < 3; i++)
			{
				game.Do("send " + List + "/objRightScrollBg/svRightScrollView/AdjutantSkillcardListPopupItem(Clone) OnClick");
				game.Do("send " + CardInfo + " OnClickBtn1");
			}
			// Three cards picked for combining cost more gas than the player has, so the client
			// refuses before asking the server.
			game.Do("send " + List + " OnClickUpgrade");
			Assert.Equal("가스가 부족합니다.", game.Label(P + "InstantMessage/msgLabel"));
			// Taking the card out of Slot1 leaves two cards, which the player's gas covers.
			game.Do("send " + List + "/objCompositeBg/Slot1 OnClick");
			game.Do("send " + List + " OnClickUpgrade");
			game.Do("send " + P + "OKCancelPopup OnClickOk");
			// Combining the two cards into one brings the count from 3 to 2.
			game.WaitFor(() => User.adjutantSkillcardsData.Count == 2 && game.Shows(acquired) && game.Label(acquired).StartsWith("[73cce7]D등급"), 5);
			Assert.Equal(new[] { 101, 302 }, User.adjutantSkillcardsData.Values.Select(c => c.skillcardid).OrderBy(x => x));
		}
	}
}

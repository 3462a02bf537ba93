/*
 * Runs a fullscreen ranking popup with five tabs: cumulative player ranking, weekly player
 * ranking, league rewards for attack wins, weekly rank rewards and empire ranking. Each of the
 * three ranking lists keeps its own window of row objects keyed by rank and draws rows from a pool
 * of hidden rows before creating new prefabs. It fetches 20-rank pages from the login server as
 * the user scrolls near either end, and trims the window back to 30 ranks. Server replies arrive
 * in ProcessNetworkMessage, which fills rows and calls Refresh to bring tabs, labels and scroll
 * positions back in line with the current tab. Init must run first: it resets all state, shows the
 * popup and then requests the player's cumulative rank, whose reply loads the top of that list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RankPopup : PopupFullscreen
{
	public GameObject objTabPage1;
	public GameObject objTabPage2;
	public GameObject objTabPage3;
	public GameObject objTabPage4;
	public GameObject objTabPage5;
	public UIScrollView svRankAccumScrollView;
	public UIScrollView svRankScrollView;
	public UIScrollView svRewardScrollView;
	public UIScrollView svEmpireRankScrollView;
	public GameObject objNewTab3;
	public GameObject objNewTab4;
	public UILabel lbNewTab3;
	public UILabel lbNewTab4;
	public UILabel lbTitle;
	public UILabel lbSubTitle;
	public UILabel lbSubTitleDesc;
	public UIButton btnShowRanker;
	public UILabel lbShowRankerLabel;
	public UILabel lbShowEmpireRankerLabel;
	public RankPopupLeaqueItem leaqueItem01;
	public RankPopupLeaqueItem leaqueItem02;
	public RankPopupLeaqueItem leaqueItem03;
	public RankPopupLeaqueItem leaqueItem04;
	public RankPopupLeaqueItem leaqueItem05;
	public RankPopupLeaqueItem leaqueItem06;
	public UISprite spSelectedLeagueEmblem;
	public UILabel lbSelectedLeague;
	public UILabel lbSelectedLeagueScore;
	public UILabel lbSelectedLeagueReward;
	public UILabel lbSelectedLeagueRewardCrystal;
	public UILabel lbSelectedLeagueRewardGas;
	public UILabel lbSelectedLeagueRewardAntimatter;

	/// <summary>
	/// Key of the active tab, read by Refresh and OnClickShowRanker. The values used are
	/// "rankaccum", "rank", "attack", "weekly" and "empire". With any other value Refresh selects
	/// no tab button and changes no page.
	/// </summary>
	private string cate = "rankaccum";

	// for rank_accum
	public int accum_my_rank = 0;
	/// <summary>
	/// Total number of ranked entries, taken from the server's "rank_last". Page requests are
	/// clamped against it so they do not start past the end of the list.
	/// </summary>
	public int accum_all_rankcount = 0;
	/// <summary>
	/// Lowest cumulative rank held in accum_rankItems. A value of 0 means the window is empty, and
	/// the list handler then takes the first row's rank as the new bound.
	/// </summary>
	public int accum_min_rankno = 0;
	/// <summary>
	/// Highest cumulative rank held in accum_rankItems. Together with accum_min_rankno it decides
	/// when UpdateCallback requests more rows and when the list handler trims rows.
	/// </summary>
	public int accum_max_rankno = 0;
	/// <summary>
	/// Set by the first successful cumulative-rank reply. SelectTabButton sends the initial request
	/// only while this is false, so the rank is fetched once per Init.
	/// </summary>
	private bool accum_rank_init = false;
	/// <summary>
	/// Starts false, so the cumulative tab opens on the top ranks. The weekly and empire lists
	/// start at the player's own position. OnClickShowRanker toggles this flag, and Refresh uses it
	/// to pick the button label.
	/// </summary>
	private bool accum_show_my_rank = false;
	/// <summary>
	/// Rank whose row sits at y = -70. Every row is placed at -70 + 70 * (origin - rank), so each
	/// lower rank sits 70 units further down. For example, with origin 1, rank 5 lands at y = -350.
	/// </summary>
	private int accum_origin_rankno = 0;
	/// <summary>
	/// One-shot request, consumed and cleared by the next Refresh, to spring the scroll panel back
	/// toward its origin after a view switch.
	/// </summary>
	private bool accum_focus_origin = false;
	/// <summary>
	/// Rows currently shown, keyed by rank_accum rather than weekly rank. A rank that arrives again
	/// reuses its existing row instead of adding a second one.
	/// </summary>
	private Dictionary<int, RankPopupPlayerItem> accum_rankItems = new Dictionary<int, RankPopupPlayerItem>();
	/// <summary>
	/// Hidden rows waiting for reuse. They are taken from index 0 and added back at the end when
	/// trimmed.
	/// </summary>
	private List<RankPopupPlayerItem> accum_rankItemsDeactivated = new List<RankPopupPlayerItem>();

	// for rank
	public int my_rank = 0;
	public int all_rankcount = 0;
	public int min_rankno = 0;
	public int max_rankno = 0;
	private bool rank_init = false;
	/// <summary>
	/// Starts true, so opening the weekly tab loads the 20 ranks around the player's own weekly
	/// rank.
	/// </summary>
	private bool show_my_rank = true;
	private int origin_rankno = 0;
	private bool focus_origin = false;
	/// <summary>
	/// Weekly rows keyed by weekly rank. The windowing rules are the same as for the cumulative
	/// list.
	/// </summary>
	private Dictionary<int, RankPopupPlayerItem> rankItems = new Dictionary<int, RankPopupPlayerItem>();
	private List<RankPopupPlayerItem> rankItemsDeactivated = new List<RankPopupPlayerItem>();

	// for empire rank
	public int empire_my_rank = 0;
	public int empire_all_rankcount = 0;
	public int empire_min_rankno = 0;
	public int empire_max_rankno = 0;
	private bool empire_rank_init = false;
	private bool empire_show_my_rank = true;
	private int empire_origin_rankno = 0;
	private bool empire_focus_origin = false;
	/// <summary>
	/// Empire rows keyed by empire rank. They hold RankPopupEmpireItem components, so they have
	/// their own pool, separate from the player rows.
	/// </summary>
	private Dictionary<int, RankPopupEmpireItem> empire_rankItems = new Dictionary<int, RankPopupEmpireItem>();
	private List<RankPopupEmpireItem> empire_rankItemsDeactivated = new List<RankPopupEmpireItem>();

	// for rank reward
	private bool rank_reward_init = false;

	/// <summary>
	/// League shown on the attack tab. SelectLeague and the next/previous tier buttons change it,
	/// and ShowLeagueReward reads it.
	/// </summary>
	private int current_league = 1;
	/// <summary>
	/// Tier within current_league. It is used as a key into that league's leagueTierInfos.
	/// </summary>
	private int current_league_tier = 1;

	private static Dictionary<string, int> openCount = null;

	/// <summary>
	/// Resets every list, hides existing rows and sets the NEW markers on tabs 3 and 4. It then
	/// draws the cumulative tab, shows the popup if it is hidden and starts the delayed first
	/// request. Because cate is reset here, the popup opens on the cumulative tab on every Init.
	/// </summary>
	public void Init(bool showNewMark)
	{
		this.InitPopup();

		this.cate = "rankaccum";

		this.accum_my_rank = 0;
		this.accum_all_rankcount = 0;
		this.accum_min_rankno = 0;
		this.accum_max_rankno = 0;
		this.accum_rank_init = false;
		this.accum_show_my_rank = false;
		this.accum_origin_rankno = 0;
		this.accum_focus_origin = false;
		// The map and pool are emptied before collecting rows. Without this, a row left in the
		// pool from an earlier session would be listed twice.
		this.accum_rankItems.Clear();
		this.accum_rankItemsDeactivated.Clear();

		// Passing true includes inactive children, so rows hidden earlier are collected as well.
		// Every existing row starts in the pool, hidden.
		RankPopupPlayerItem[] accumItemComponents = this.svRankAccumScrollView.GetComponentsInChildren<RankPopupPlayerItem>(true);
		for (var i = 0; i < accumItemComponents.Length; ++i)
		{
			accumItemComponents[i].gameObject.SetActive(false);
			this.accum_rankItemsDeactivated.Add(accumItemComponents[i]);
		}

		this.my_rank = 0;
		this.all_rankcount = 0;
		this.min_rankno = 0;
		this.max_rankno = 0;
		this.rank_init = false;
		this.show_my_rank = true;
		this.origin_rankno = 0;
		this.focus_origin = false;
		this.rankItems.Clear();
		this.rankItemsDeactivated.Clear();

		RankPopupPlayerItem[] itemComponents = this.svRankScrollView.GetComponentsInChildren<RankPopupPlayerItem>(true);
		for (var i = 0; i < itemComponents.Length; ++i)
		{
			itemComponents[i].gameObject.SetActive(false);
			this.rankItemsDeactivated.Add(itemComponents[i]);
		}

		this.empire_my_rank = 0;
		this.empire_all_rankcount = 0;
		this.empire_min_rankno = 0;
		this.empire_max_rankno = 0;
		this.empire_rank_init = false;
		this.empire_show_my_rank = true;
		this.empire_origin_rankno = 0;
		this.empire_focus_origin = false;
		this.empire_rankItems.Clear();
		this.empire_rankItemsDeactivated.Clear();

		RankPopupEmpireItem[] empireItemComponents = this.svEmpireRankScrollView.GetComponentsInChildren<RankPopupEmpireItem>(true);
		for (var i = 0; i < empireItemComponents.Length; ++i)
		{
			empireItemComponents[i].gameObject.SetActive(false);
			this.empire_rankItemsDeactivated.Add(empireItemComponents[i]);
		}

		this.rank_reward_init = false;

		this.lbTitle.text = "랭킹";

		this.lbNewTab3.text = "NEW";
		this.lbNewTab4.text = "NEW";
		// The NEW markers are shown or hidden only here. Later visits to tabs 3 and 4 in Refresh
		// hide each marker for the rest of the session.
		if (showNewMark)
		{
			this.objNewTab3.gameObject.SetActive(true);
			this.objNewTab4.gameObject.SetActive(true);
		}
		else
		{
			this.objNewTab3.gameObject.SetActive(false);
			this.objNewTab4.gameObject.SetActive(false);
		}

		// Draws the tab layout before any data arrives. The reset position puts the empty
		// cumulative list at its start.
		this.Refresh(true, true);

		if (this.IsShow() == false)
			this.Show();

		// The first request is sent from a coroutine rather than inline, which gives the
		// 0.2-second delay inside NetworkInit.
		StartCoroutine(this.NetworkInit());
	}

	/// <summary>
	/// After 0.2 seconds it asks for the player's cumulative rank. The reply is handled under
	/// "get_player_accum_ranking_one". Setting network_waiting afterwards stops UpdateCallback from
	/// sending list pages before that reply arrives.
	/// </summary>
	private IEnumerator NetworkInit()
	{
		yield return new WaitForSeconds(0.2f);

		NetworkManager.Instance.SendPacketToLoginServer(this, "get_player_accum_ranking_one");
		this.network_waiting = true;
	}

	/// <summary>
	/// Brings the popup's visible state in line with cate: tab selection, page visibility, subtitle
	/// text, the toggle button and scroll position. It then applies any pending focus flags.
	/// Passing true for resetPosition snaps the list to its start. Passing false, as the network
	/// replies do, calls UpdatePositionForce instead, which keeps the user's place after rows are
	/// added.
	/// </summary>
	public void Refresh(bool showEmpty, bool resetPosition)
	{
		// Each TabButton is re-initialised and selected only when its eventid matches cate. Ids 1
		// to 5 map to the tabs in the same order that SelectTabButton uses.
		TabButton[] tabButtons = base.GetComponentsInChildren<TabButton>(true);
		for (int i = 0; i < tabButtons.Length; ++i)
		{
			tabButtons[i].Init();
			if (this.cate == "rankaccum" && tabButtons[i].eventid == 1)
				tabButtons[i].SetSelected(true);
			else if (this.cate == "rank" && tabButtons[i].eventid == 2)
				tabButtons[i].SetSelected(true);
			else if (this.cate == "attack" && tabButtons[i].eventid == 3)
				tabButtons[i].SetSelected(true);
			else if (this.cate == "weekly" && tabButtons[i].eventid == 4)
				tabButtons[i].SetSelected(true);
			else if (this.cate == "empire" && tabButtons[i].eventid == 5)
				tabButtons[i].SetSelected(true);
			else
				tabButtons[i].SetSelected(false);
		}

		if (this.cate == "rankaccum")
		{
			this.objTabPage1.SetActive(true);
			this.objTabPage2.SetActive(false);
			this.objTabPage3.SetActive(false);
			this.objTabPage4.SetActive(false);
			this.objTabPage5.SetActive(false);

			this.lbSubTitle.text = "누적 랭킹 순위";
			this.lbSubTitleDesc.text = "- 순위는 한시간마다 갱신되며 20위 내의 플레이어는 소개말을 작성할 수 있습니다.";

			this.btnShowRanker.gameObject.SetActive(true);
			// The label names the view the button switches to, so it reads as the opposite of what
			// is currently shown.
			if (this.accum_show_my_rank == true)
				this.lbShowRankerLabel.text = "상위 랭킹";
			else
				this.lbShowRankerLabel.text = "내 랭킹";

			if (resetPosition == true)
			{
				this.svRankAccumScrollView.gameObject.SetActive(false);
				this.svRankAccumScrollView.gameObject.SetActive(true);
				this.svRankAccumScrollView.ResetPosition();
			}
			else
			{
				// NOTE : ResetPosition() 대신
				this.svRankAccumScrollView.UpdatePositionForce();
			}
		}
		else if (this.cate == "rank")
		{
			this.objTabPage1.SetActive(false);
			this.objTabPage2.SetActive(true);
			this.objTabPage3.SetActive(false);
			this.objTabPage4.SetActive(false);
			this.objTabPage5.SetActive(false);

			this.lbSubTitle.text = "주간 랭킹 순위";
			this.lbSubTitleDesc.text = "- 순위는 한시간마다 갱신되며 주간 최종 순위에 따라 보상이 지급됩니다. (매주 수요일 11시에 초기화)";

			this.btnShowRanker.gameObject.SetActive(true);
			if (this.show_my_rank == true)
				this.lbShowRankerLabel.text = "상위 랭킹";
			else
				this.lbShowRankerLabel.text = "내 랭킹";

			if (resetPosition == true)
			{
				this.svRankScrollView.gameObject.SetActive(false);
				this.svRankScrollView.gameObject.SetActive(true);
				this.svRankScrollView.ResetPosition();
			}
			else
			{
				// NOTE : ResetPosition() 대신
				this.svRankScrollView.UpdatePositionForce();
			}
		}
		else if (this.cate == "attack")
		{
			this.objTabPage1.SetActive(false);
			this.objTabPage2.SetActive(false);
			this.objTabPage3.SetActive(true);
			this.objTabPage4.SetActive(false);
			this.objTabPage5.SetActive(false);

			// Visiting the attack tab clears its NEW marker. Only Init can show it again.
			this.objNewTab3.gameObject.SetActive(false);

			this.lbSubTitle.text = "승리 보상";
			this.lbSubTitleDesc.text = "- 공격하여 승리할 때마다 소속된 리그에 따라 추가적인 보상을 받게 됩니다. (리그는 누적 랭킹 점수로 결정)";

			this.btnShowRanker.gameObject.SetActive(false);

			this.lbSelectedLeagueReward.text = "공격 성공 시 추가보상";

			// Works out the player's league and tier from ranking_point using integer division.
			// Below 500 it gives league 1, tier 0. Below 1000, 750 gives (250 / 100) + 1 = tier 3
			// of league 1. Below 5000, 2500 gives 1500 / 200 = 7, so league 7 / 5 + 2 = 3 and tier
			// 7 % 5 + 1 = 3, while 4999 gives league 5, tier 5. From 5000 upward it gives league
			// 6, tier 1.
			int myLeague = 1;
			int myLeagueTier = 1;
			if (GenericSingleton<UserInfo>.Instance.ranking_point < 500)
			{
				myLeague = 1;
				myLeagueTier = 0;
			}
			else if (GenericSingleton<UserInfo>.Instance.ranking_point < 1000)
			{
				myLeague = 1;
				myLeagueTier = (GenericSingleton<UserInfo>.Instance.ranking_point - 500) / 100 + 1;
			}
			else if (GenericSingleton<UserInfo>.Instance.ranking_point < 5000)
			{
				var tempLeague = (GenericSingleton<UserInfo>.Instance.ranking_point - 1000) / 200;
				myLeague = tempLeague / 5 + 2;
				myLeagueTier = tempLeague % 5 + 1;
			}
			else
			{
				myLeague = 6;
				myLeagueTier = 1;
			}

			// Each of the six league items is told whether it is the player's own league.
			// SelectLeague then marks which one is selected.
			this.leaqueItem01.Init(this, (myLeague == 1));
			this.leaqueItem02.Init(this, (myLeague == 2));
			this.leaqueItem03.Init(this, (myLeague == 3));
			this.leaqueItem04.Init(this, (myLeague == 4));
			this.leaqueItem05.Init(this, (myLeague == 5));
			this.leaqueItem06.Init(this, (myLeague == 6));

			// Starts the browser on the player's own league and tier. The next/previous buttons
			// move away from it from there.
			this.SelectLeague(myLeague, myLeagueTier);
		}
		else if (this.cate == "weekly")
		{
			this.objTabPage1.SetActive(false);
			this.objTabPage2.SetActive(false);
			this.objTabPage3.SetActive(false);
			this.objTabPage4.SetActive(true);
			this.objTabPage5.SetActive(false);

			this.objNewTab4.gameObject.SetActive(false);

			this.lbSubTitle.text = "랭킹 보상";
			this.lbSubTitleDesc.text = "- 매주 수요일 오전 11시에 주간 랭킹 순위에 따라 보상을 지급하고 있습니다.";

			this.btnShowRanker.gameObject.SetActive(false);

			// Only the scroll view is reset here. The reward rows themselves are built by the
			// "get_player_rank_reward" reply.
			this.svRewardScrollView.gameObject.SetActive(false);
			this.svRewardScrollView.gameObject.SetActive(true);
			this.svRewardScrollView.ResetPosition();
		}
		else if (this.cate == "empire")
		{
			this.objTabPage1.SetActive(false);
			this.objTabPage2.SetActive(false);
			this.objTabPage3.SetActive(false);
			this.objTabPage4.SetActive(false);
			this.objTabPage5.SetActive(true);

			this.lbSubTitle.text = "제국 랭킹";
			this.lbSubTitleDesc.text = "- 제국원의 점수가 합산된 랭킹입니다. 특별한 보상은 없습니다.";

			// The empire tab hides the shared ranker button. Its toggle goes through
			// OnClickShowEmpireRanker, whose label is kept here.
			this.btnShowRanker.gameObject.SetActive(false);
			if (this.empire_show_my_rank == true)
				this.lbShowEmpireRankerLabel.text = "상위 제국";
			else
				this.lbShowEmpireRankerLabel.text = "내 제국";

			if (resetPosition == true)
			{
				this.svEmpireRankScrollView.gameObject.SetActive(false);
				this.svEmpireRankScrollView.gameObject.SetActive(true);
				this.svEmpireRankScrollView.ResetPosition();
			}
			else
			{
				// NOTE : ResetPosition() 대신
				this.svEmpireRankScrollView.UpdatePositionForce();
			}
		}

		// Each focus flag is cleared before use, so a spring happens once per request. The target
		// starts from the panel's own origin, mapped into world space and back into the panel's
		// space. CalculateConstrainOffset then adds what is needed to keep the content bounds
		// inside the clip. Axes the scroll view cannot move keep their current position, and
		// SpringPanel animates there at strength 6. The flag is checked whatever tab is active.
		if (this.focus_origin == true)
		{
			this.focus_origin = false;
			var tempPanel = this.svRankScrollView.GetComponent<UIPanel>();
			if (tempPanel != null)
			{
				Vector3 worldCenter = new Vector3(0f, 0f, 0f);
				Vector3 offset = tempPanel.transform.localToWorldMatrix.MultiplyPoint3x4(worldCenter);
				offset = -tempPanel.cachedTransform.InverseTransformPoint(offset);
				Bounds b = this.svRankScrollView.bounds;
				Vector3 constraint = offset - tempPanel.cachedTransform.localPosition;
				Vector3 co = tempPanel.CalculateConstrainOffset(b.min + constraint, b.max + constraint);

				offset += co;

				if (!this.svRankScrollView.canMoveHorizontally) offset.x = tempPanel.cachedTransform.localPosition.x;
				if (!this.svRankScrollView.canMoveVertically) offset.y = tempPanel.cachedTransform.localPosition.y;

				SpringPanel.Begin(tempPanel.cachedGameObject, offset, 6f);
			}
		}
		// This is the same spring-to-origin step, applied to the cumulative list's panel and
		// bounds.
		if (this.accum_focus_origin == true)
		{
			this.accum_focus_origin = false;
			var tempPanel = this.svRankAccumScrollView.GetComponent<UIPanel>();
			if (tempPanel != null)
			{
				Vector3 worldCenter = new Vector3(0f, 0f, 0f);
				Vector3 offset = tempPanel.transform.localToWorldMatrix.MultiplyPoint3x4(worldCenter);
				offset = -tempPanel.cachedTransform.InverseTransformPoint(offset);
				Bounds b = this.svRankAccumScrollView.bounds;
				Vector3 constraint = offset - tempPanel.cachedTransform.localPosition;
				Vector3 co = tempPanel.CalculateConstrainOffset(b.min + constraint, b.max + constraint);

				offset += co;

				if (!this.svRankAccumScrollView.canMoveHorizontally) offset.x = tempPanel.cachedTransform.localPosition.x;
				if (!this.svRankAccumScrollView.canMoveVertically) offset.y = tempPanel.cachedTransform.localPosition.y;

				SpringPanel.Begin(tempPanel.cachedGameObject, offset, 6f);
			}
		}
		// This is the same spring-to-origin step, applied to the empire list's panel and bounds.
		if (this.empire_focus_origin == true)
		{
			this.empire_focus_origin = false;
			var tempPanel = this.svEmpireRankScrollView.GetComponent<UIPanel>();
			if (tempPanel != null)
			{
				Vector3 worldCenter = new Vector3(0f, 0f, 0f);
				Vector3 offset = tempPanel.transform.localToWorldMatrix.MultiplyPoint3x4(worldCenter);
				offset = -tempPanel.cachedTransform.InverseTransformPoint(offset);
				Bounds b = this.svEmpireRankScrollView.bounds;
				Vector3 constraint = offset - tempPanel.cachedTransform.localPosition;
				Vector3 co = tempPanel.CalculateConstrainOffset(b.min + constraint, b.max + constraint);

				offset += co;

				if (!this.svEmpireRankScrollView.canMoveHorizontally) offset.x = tempPanel.cachedTransform.localPosition.x;
				if (!this.svEmpireRankScrollView.canMoveVertically) offset.y = tempPanel.cachedTransform.localPosition.y;

				SpringPanel.Begin(tempPanel.cachedGameObject, offset, 6f);
			}
		}
	}

	/// <summary>
	/// Dispatches server replies by order name, treating ret &gt; 0 as success. Success paths clear
	/// network_waiting and usually end in Refresh(false, false). Failure paths only clear
	/// network_waiting, except for the intro reply. Unknown orders go to the base class.
	/// </summary>
	public override void ProcessNetworkMessage(string order, SimpleJSON.JSONNode data)
	{
		switch (order)
		{
			// Records the player's weekly rank and the total count, then loads the window around
			// that rank. Rank 0 or a low rank is clamped to start at 1 inside ShowMyRank.
			case "get_player_ranking_one":
				{
					if (data["ret"].AsInt > 0)
					{
						this.network_waiting = false;
						this.rank_init = true;

						this.my_rank = data["rank"].AsInt;
						this.all_rankcount = data["rank_last"].AsInt;

						this.ShowMyRank();
					}
					else
					{
						this.network_waiting = false;
					}
				}
				break;
			// Inserts or updates each row under its weekly rank and places it from origin_rankno.
			// The min/max window is then widened, with a flag set for whichever end grew. If the
			// span goes over 30, rows are trimmed from the opposite end. For example, with a
			// window of 1 to 40 after loading 21 to 40 (bottom growth), ranks 1 to 10 are hidden
			// and pooled and min becomes 11, leaving 30 ranks.
			case "get_player_ranking_list":
				{
					if (data["ret"].AsInt > 0)
					{
						this.network_waiting = false;

						bool flag_removed_top = false;
						bool flag_removed_bottom = false;
						SimpleJSON.JSONNode rankdata = data["rankdata"];

						// When "rankdata" is null, no row is touched and neither flag is set.
						// Nothing is trimmed, but Refresh still runs.
						if (rankdata != null)
						{
							var rankdatas = rankdata.AsArray;
							for (int i = 0; i < rankdatas.Count; ++i)
							{
								SimpleJSON.JSONNode rankdataOne = rankdatas[i];
								long accountno = rankdataOne["accountno"].AsLong;
								string nickname = rankdataOne["nickname"].Value;
								int userlevel = rankdataOne["userlevel"].AsInt;
								int ranking_point = rankdataOne["ranking_point"].AsInt;
								int rank = rankdataOne["rank"].AsInt;
								int rank_accum = rankdataOne["rank_accum"].AsInt;
								int ranking_point_accum = rankdataOne["ranking_point_accum"].AsInt;

								// An overlapping page, such as a request clamped near the list's
								// end, arrives here for ranks already shown. Those rows are
								// re-initialised in place.
								if (this.rankItems.ContainsKey(rank))
								{
									this.rankItems[rank].Init(this, accountno, nickname, userlevel, ranking_point, rank, this.all_rankcount, (this.my_rank == rank), false, rank_accum, ranking_point_accum, null);
									this.rankItems[rank].transform.localPosition = new Vector3(0f, -70 + 70 * (this.origin_rankno - rank), 0);
								}
								else
								{
									// A row is reused from the pool before any new one is created.
									// A reused row is reactivated before Init so it is visible
									// with the new data.
									if (this.rankItemsDeactivated.Count > 0)
									{
										this.rankItemsDeactivated[0].gameObject.SetActive(true);
										this.rankItemsDeactivated[0].Init(this, accountno, nickname, userlevel, ranking_point, rank, this.all_rankcount, (this.my_rank == rank), false, rank_accum, ranking_point_accum, null);
										this.rankItemsDeactivated[0].transform.localPosition = new Vector3(0f, -70 + 70 * (this.origin_rankno - rank), 0);
										this.rankItems.Add(rank, this.rankItemsDeactivated[0]);
										this.rankItemsDeactivated.RemoveAt(0);
									}
									else
									{
										// New rows are created only when the pool is empty. They
										// join the pool later only if trimming removes them.
										GameObject itemObject = ResourceManager.Instance.CreateObject("UI", "RankPopupPlayerItem", this.svRankScrollView.gameObject);
										itemObject.transform.localPosition = new Vector3(0f, -70 + 70 * (this.origin_rankno - rank), 0);
										RankPopupPlayerItem rankItem = itemObject.GetComponent<RankPopupPlayerItem>();
										rankItem.Init(this, accountno, nickname, userlevel, ranking_point, rank, this.all_rankcount, (this.my_rank == rank), false, rank_accum, ranking_point_accum, null);
										this.rankItems.Add(rank, rankItem);
									}
								}

								// A window value of 0 counts as empty, so the first row of a fresh
								// window sets both min and max.
								if (this.min_rankno == 0 || this.min_rankno > rank)
								{
									this.min_rankno = rank;
									flag_removed_top = true;
								}
								if (this.max_rankno == 0 || this.max_rankno < rank)
								{
									this.max_rankno = rank;
									flag_removed_bottom = true;
								}
							}
						}

						if (flag_removed_top == true || flag_removed_bottom == true)
						{
							// The check is strictly greater than 30, so the trim runs only when
							// the window spans 32 or more ranks. Afterwards it spans exactly 30.
							if ((this.max_rankno - this.min_rankno) > 30)
							{
								int removeMin = 0;
								int removeMax = 0;
								// If both ends grew in one reply, the bottom branch wins and the
								// top of the window is dropped.
								if (flag_removed_bottom == true)
								{
									removeMin = this.min_rankno;
									removeMax = this.max_rankno - 30;
									this.min_rankno = this.max_rankno - 30 + 1;
								}
								else if (flag_removed_top == true)
								{
									// When the top grew, ranks from min + 30 up to max are
									// dropped. For example, a window of 11 to 50 becomes 11 to 40.
									removeMin = this.min_rankno + 30;
									removeMax = this.max_rankno;
									this.max_rankno = this.min_rankno + 30 - 1;
								}

								for (int i = removeMin; i <= removeMax; i++)
								{
									if (this.rankItems.ContainsKey(i))
									{
										this.rankItems[i].gameObject.SetActive(false);
										this.rankItemsDeactivated.Add(this.rankItems[i]);
										this.rankItems.Remove(i);
									}
								}
							}
						}

						// Using false keeps the user's scroll offset while the bounds change. The
						// call also triggers any pending spring set by OnClickShowRanker, so the
						// spring runs after the new rows are placed.
						this.Refresh(false, false);
					}
					else
					{
						this.network_waiting = false;
					}
				}
				break;
			// Unlike the weekly tab, the first cumulative reply loads the top 20 ranks. This
			// matches accum_show_my_rank starting false.
			case "get_player_accum_ranking_one":
				{
					if (data["ret"].AsInt > 0)
					{
						this.network_waiting = false;
						this.accum_rank_init = true;

						this.accum_my_rank = data["rank"].AsInt;
						this.accum_all_rankcount = data["rank_last"].AsInt;

						this.ShowTopRankAccum();
					}
					else
					{
						this.network_waiting = false;
					}
				}
				break;
			// Works like the weekly list, except rows are keyed, positioned and windowed by
			// rank_accum, and each row also carries intro text. The mine flag compares the
			// cumulative rank with accum_my_rank.
			case "get_player_accum_ranking_list":
				{
					if (data["ret"].AsInt > 0)
					{
						this.network_waiting = false;

						bool flag_removed_top = false;
						bool flag_removed_bottom = false;
						SimpleJSON.JSONNode rankdata = data["rankdata"];

						if (rankdata != null)
						{
							var rankdatas = rankdata.AsArray;
							for (int i = 0; i < rankdatas.Count; ++i)
							{
								SimpleJSON.JSONNode rankdataOne = rankdatas[i];
								long accountno = rankdataOne["accountno"].AsLong;
								string nickname = rankdataOne["nickname"].Value;
								int userlevel = rankdataOne["userlevel"].AsInt;
								int ranking_point = rankdataOne["ranking_point"].AsInt;
								int rank = rankdataOne["rank"].AsInt;
								int rank_accum = rankdataOne["rank_accum"].AsInt;
								int ranking_point_accum = rankdataOne["ranking_point_accum"].AsInt;

								// The intro stays empty when the field is missing or empty, or
								// when it holds the literal text "null".
								string intro = string.Empty;
								if (rankdataOne["intro"].Value != null && rankdataOne["intro"].Value != string.Empty && rankdataOne["intro"].Value != "null")
								{
									intro = rankdataOne["intro"].Value;
								}

								if (this.accum_rankItems.ContainsKey(rank_accum))
								{
									this.accum_rankItems[rank_accum].Init(this, accountno, nickname, userlevel, ranking_point, rank, this.accum_all_rankcount, (this.accum_my_rank == rank_accum), true, rank_accum, ranking_point_accum, intro);
									this.accum_rankItems[rank_accum].transform.localPosition = new Vector3(0f, -70 + 70 * (this.accum_origin_rankno - rank_accum), 0);
								}
								else
								{
									if (this.accum_rankItemsDeactivated.Count > 0)
									{
										this.accum_rankItemsDeactivated[0].gameObject.SetActive(true);
										this.accum_rankItemsDeactivated[0].Init(this, accountno, nickname, userlevel, ranking_point, rank, this.accum_all_rankcount, (this.accum_my_rank == rank_accum), true, rank_accum, ranking_point_accum, intro);
										this.accum_rankItemsDeactivated[0].transform.localPosition = new Vector3(0f, -70 + 70 * (this.accum_origin_rankno - rank_accum), 0);
										this.accum_rankItems.Add(rank_accum, this.accum_rankItemsDeactivated[0]);
										this.accum_rankItemsDeactivated.RemoveAt(0);
									}
									else
									{
										// This creates the accumulated-row prefab but reads its
										// RankPopupPlayerItem component, so the cumulative map and
										// pool hold the same component type as the weekly ones.
										GameObject itemObject = ResourceManager.Instance.CreateObject("UI", "RankPopupPlayerAccumItem", this.svRankAccumScrollView.gameObject);
										itemObject.transform.localPosition = new Vector3(0f, -70 + 70 * (this.accum_origin_rankno - rank_accum), 0);
										RankPopupPlayerItem rankItem = itemObject.GetComponent<RankPopupPlayerItem>();
										rankItem.Init(this, accountno, nickname, userlevel, ranking_point, rank, this.accum_all_rankcount, (this.accum_my_rank == rank_accum), true, rank_accum, ranking_point_accum, intro);
										this.accum_rankItems.Add(rank_accum, rankItem);
									}
								}

								if (this.accum_min_rankno == 0 || this.accum_min_rankno > rank_accum)
								{
									this.accum_min_rankno = rank_accum;
									flag_removed_top = true;
								}
								if (this.accum_max_rankno == 0 || this.accum_max_rankno < rank_accum)
								{
									this.accum_max_rankno = rank_accum;
									flag_removed_bottom = true;
								}
							}
						}

						if (flag_removed_top == true || flag_removed_bottom == true)
						{
							if ((this.accum_max_rankno - this.accum_min_rankno) > 30)
							{
								int removeMin = 0;
								int removeMax = 0;
								if (flag_removed_bottom == true)
								{
									removeMin = this.accum_min_rankno;
									removeMax = this.accum_max_rankno - 30;
									this.accum_min_rankno = this.accum_max_rankno - 30 + 1;
								}
								else if (flag_removed_top == true)
								{
									removeMin = this.accum_min_rankno + 30;
									removeMax = this.accum_max_rankno;
									this.accum_max_rankno = this.accum_min_rankno + 30 - 1;
								}

								for (int i = removeMin; i <= removeMax; i++)
								{
									if (this.accum_rankItems.ContainsKey(i))
									{
										this.accum_rankItems[i].gameObject.SetActive(false);
										this.accum_rankItemsDeactivated.Add(this.accum_rankItems[i]);
										this.accum_rankItems.Remove(i);
									}
								}
							}
						}

						this.Refresh(false, false);
					}
					else
					{
						this.network_waiting = false;
					}
				}
				break;
			// Records the empire rank and total count, then loads the window around the player's
			// empire.
			case "get_empire_ranking_one":
				{
					if (data["ret"].AsInt > 0)
					{
						this.network_waiting = false;
						this.empire_rank_init = true;

						this.empire_my_rank = data["rank"].AsInt;
						this.empire_all_rankcount = data["rank_last"].AsInt;

						this.ShowMyEmpireRank();
					}
					else
					{
						this.network_waiting = false;
					}
				}
				break;
			// Applies the same windowing as the player lists to empire rows, which carry an empire
			// id, name, score and four emblem mark values.
			case "get_empire_ranking_list":
				{
					if (data["ret"].AsInt > 0)
					{
						this.network_waiting = false;

						bool flag_removed_top = false;
						bool flag_removed_bottom = false;
						SimpleJSON.JSONNode rankdata = data["rankdata"];

						if (rankdata != null)
						{
							var rankdatas = rankdata.AsArray;
							for (int i = 0; i < rankdatas.Count; ++i)
							{
								SimpleJSON.JSONNode rankdataOne = rankdatas[i];
								long empireno = rankdataOne["empireno"].AsLong;
								string empirename = rankdataOne["empirename"].Value;
								int score = rankdataOne["score"].AsInt;
								int rank = rankdataOne["rank"].AsInt;
								int mark_shape = rankdataOne["mark_shape"].AsInt;
								int mark_shape_color = rankdataOne["mark_shape_color"].AsInt;
								int mark_pattern = rankdataOne["mark_pattern"].AsInt;
								int mark_pattern_color = rankdataOne["mark_pattern_color"].AsInt;

								if (this.empire_rankItems.ContainsKey(rank))
								{
									this.empire_rankItems[rank].Init(this, empireno, empirename, mark_shape, mark_shape_color, mark_pattern, mark_pattern_color, score, rank, this.empire_all_rankcount);
									this.empire_rankItems[rank].transform.localPosition = new Vector3(0f, -70 + 70 * (this.empire_origin_rankno - rank), 0);
								}
								else
								{
									if (this.empire_rankItemsDeactivated.Count > 0)
									{
										this.empire_rankItemsDeactivated[0].gameObject.SetActive(true);
										this.empire_rankItemsDeactivated[0].Init(this, empireno, empirename, mark_shape, mark_shape_color, mark_pattern, mark_pattern_color, score, rank, this.empire_all_rankcount);
										this.empire_rankItemsDeactivated[0].transform.localPosition = new Vector3(0f, -70 + 70 * (this.empire_origin_rankno - rank), 0);
										this.empire_rankItems.Add(rank, this.empire_rankItemsDeactivated[0]);
										this.empire_rankItemsDeactivated.RemoveAt(0);
									}
									else
									{
										GameObject itemObject = ResourceManager.Instance.CreateObject("UI", "RankPopupEmpireItem", this.svEmpireRankScrollView.gameObject);
										itemObject.transform.localPosition = new Vector3(0f, -70 + 70 * (this.empire_origin_rankno - rank), 0);
										RankPopupEmpireItem rankItem = itemObject.GetComponent<RankPopupEmpireItem>();
										rankItem.Init(this, empireno, empirename, mark_shape, mark_shape_color, mark_pattern, mark_pattern_color, score, rank, this.empire_all_rankcount);
										this.empire_rankItems.Add(rank, rankItem);
									}
								}

								if (this.empire_min_rankno == 0 || this.empire_min_rankno > rank)
								{
									this.empire_min_rankno = rank;
									flag_removed_top = true;
								}
								if (this.empire_max_rankno == 0 || this.empire_max_rankno < rank)
								{
									this.empire_max_rankno = rank;
									flag_removed_bottom = true;
								}
							}
						}

						if (flag_removed_top == true || flag_removed_bottom == true)
						{
							if ((this.empire_max_rankno - this.empire_min_rankno) > 30)
							{
								int removeMin = 0;
								int removeMax = 0;
								if (flag_removed_bottom == true)
								{
									removeMin = this.empire_min_rankno;
									removeMax = this.empire_max_rankno - 30;
									this.empire_min_rankno = this.empire_max_rankno - 30 + 1;
								}
								else if (flag_removed_top == true)
								{
									removeMin = this.empire_min_rankno + 30;
									removeMax = this.empire_max_rankno;
									this.empire_max_rankno = this.empire_min_rankno + 30 - 1;
								}

								for (int i = removeMin; i <= removeMax; i++)
								{
									if (this.empire_rankItems.ContainsKey(i))
									{
										this.empire_rankItems[i].gameObject.SetActive(false);
										this.empire_rankItemsDeactivated.Add(this.empire_rankItems[i]);
										this.empire_rankItems.Remove(i);
									}
								}
							}
						}

						this.Refresh(false, false);
					}
					else
					{
						this.network_waiting = false;
					}
				}
				break;
			// Hides every existing reward row, then walks GameManager.rankRewardInfos in
			// enumeration order. Rows are reused by index and new ones are created once the
			// existing rows run out. Row i is placed at y = 70 * i, so index 3 lands at 210. Rows
			// created here join the GetComponentsInChildren result on the next reply.
			case "get_player_rank_reward":
				{
					if (data["ret"].AsInt > 0)
					{
						this.network_waiting = false;
						this.rank_reward_init = true;

						int myRank = data["rank"].AsInt;
						int myLastRank = data["rank_last"].AsInt;

						RankPopupRankRewardItem[] itemComponents = this.svRewardScrollView.GetComponentsInChildren<RankPopupRankRewardItem>(true);
						for (var i = 0; i < itemComponents.Length; ++i)
						{
							itemComponents[i].gameObject.SetActive(false);
						}

						int i2 = 0;
						foreach (var kv in GameManager.Instance.rankRewardInfos)
						{
							if (i2 < itemComponents.Length)
							{
								itemComponents[i2].gameObject.SetActive(true);
								itemComponents[i2].Init(kv.Value.rank_reward_id, myRank, myLastRank);
								itemComponents[i2].transform.localPosition = new Vector3(0f, 70 * i2, 0f);
							}
							else
							{								
								var obj = ResourceManager.Instance.CreateObject("UI", "RankPopupRankRewardItem", this.svRewardScrollView.gameObject);
								var item = obj.GetComponent<RankPopupRankRewardItem>();
								item.Init(kv.Value.rank_reward_id, myRank, myLastRank);
								obj.transform.localPosition = new Vector3(0f, 70 * i2, 0f);
							}
							i2++;
						}

						this.Refresh(false, false);
					}
					else
					{
						this.network_waiting = false;
					}
				}
				break;
			// On success this reloads the cumulative window around the player's own rank and sets
			// a focus, so the list reply's Refresh springs back to it. Failure with ret -1 shows a
			// message. Other failures show nothing and leave network_waiting as it was.
			case "set_player_intro":
				{	
					if (data["ret"].AsInt > 0)
					{
						this.ShowMyRankAccum();
						this.accum_focus_origin = true;
						UIManager.Instance.ShowInstantMessage(string.Format("소개말을 변경하였습니다.", order), 2);
					}
					else
					{
						var result = data["ret"].AsInt;

						if (result == -1)
						{
							UIManager.Instance.ShowInstantMessage(string.Format("소개말에 비속어를 사용하면 제재를 받을 수 있습니다.", order), 2);
						}
					}										
				}
				break;	
			default:
				base.ProcessNetworkMessage(order, data);
				break;
		}
	}

	// select tabButton Event
	public void SelectTabButton(int _tabId)
	{
		// Maps tab ids 1 to 5 onto cate. Tabs 1, 2, 4 and 5 send their first request only once per
		// Init. The attack tab reads only local user and league data, so it sends nothing. An
		// unknown id keeps the current cate but still refreshes, resetting the scroll position.
		if (_tabId == 1)
		{
			this.cate = "rankaccum";
			if (this.accum_rank_init == false)
			{
				NetworkManager.Instance.SendPacketToLoginServer(this, "get_player_accum_ranking_one");
				this.network_waiting = true;
			}
		}
		else if (_tabId == 2)
		{
			this.cate = "rank";
			if (this.rank_init == false)
			{
				NetworkManager.Instance.SendPacketToLoginServer(this, "get_player_ranking_one");
				this.network_waiting = true;
			}
		}
		else if (_tabId == 3)
		{
			this.cate = "attack";
		}
		else if (_tabId == 4)
		{
			this.cate = "weekly";
			if (this.rank_reward_init == false)
			{
				NetworkManager.Instance.SendPacketToLoginServer(this, "get_player_rank_reward");
				this.network_waiting = true;
			}
		}
		else if (_tabId == 5)
		{
			this.cate = "empire";
			if (this.empire_rank_init == false)
			{
				NetworkManager.Instance.SendPacketToLoginServer(this, "get_empire_ranking_one");
				this.network_waiting = true;
			}
		}

		this.Refresh(false, true);
	}

	// Update
	public override void UpdateCallback()
	{
		// Polled as the popup's update. A visible weekly list that is still moving hides the
		// NicknameClickPanel. When no request is pending, a page is requested once the clip offset
		// nears the top or bottom of the loaded window.
		if (this.svRankScrollView != null && this.svRankScrollView.gameObject.activeInHierarchy == true)
		{
			if(this.svRankScrollView.currentMomentum != Vector3.zero)
			{
				var tempPopObject = UIManager.Instance.GetInstantPanelPopup("UI", "NicknameClickPanel", false);
				if (tempPopObject != null && tempPopObject.activeSelf == true)
				{
					tempPopObject.SetActive(false);
				}
			}	
			if (this.network_waiting == false)
			{
				// 현재의 "min rank" 근처까지 스크롤을 하면
				// min rank 이상 랭크를 우선적으로 요청함.
				if (this.svRankScrollView.panel.clipOffset.y > -70 + 70 * (this.origin_rankno - this.min_rankno) - 280)
				{
					if (this.min_rankno > 1)
					{
						// Asks for the 20 ranks ending just above min, clamped to start between 1
						// and all - 19. With min 15, the start of -5 becomes 1, so ranks 1 to 20
						// return and overlapping rows are re-initialised in place.
						int tr = this.min_rankno - 20;
						int tr_count = 20;
						if (tr > this.all_rankcount - tr_count)
						{
							tr = this.all_rankcount - tr_count + 1;
						}
						if (tr < 1)
						{
							tr = 1;
						}
						WWWForm form = new WWWForm();
						form.AddField("rank", tr);
						form.AddField("count", tr_count);
						NetworkManager.Instance.SendPacketToLoginServer(this, "get_player_ranking_list", form);
						this.network_waiting = true;
					}
				}
				// 현재의 "max rank" 근처까지 스크롤을 하면
				// max rank 이하 랭크를 우선적으로 요청함.
				else if (this.svRankScrollView.panel.clipOffset.y < -70 + 70 * (this.origin_rankno - this.max_rankno) + 280)
				{
					// Nothing is requested once max has reached the last rank, so scrolling past
					// the end sends no further pages.
					if (this.max_rankno < this.all_rankcount)
					{
						// Starts right after max but is clamped so the page ends at the last rank.
						// With max 95 and 100 ranks, the start of 96 becomes 81. With fewer than
						// 20 ranks in total, the start falls to 1.
						int tr = this.max_rankno + 1;
						int tr_count = 20;
						if (tr > this.all_rankcount - tr_count)
						{
							tr = this.all_rankcount - tr_count + 1;
						}
						if (tr < 1)
						{
							tr = 1;
						}
						WWWForm form = new WWWForm();
						form.AddField("rank", tr);
						form.AddField("count", tr_count);
						NetworkManager.Instance.SendPacketToLoginServer(this, "get_player_ranking_list", form);
						this.network_waiting = true;
					}
				}
			}
		}

		// Applies the same polling to the cumulative list, using its own window, origin and total.
		if (this.svRankAccumScrollView != null && this.svRankAccumScrollView.gameObject.activeInHierarchy == true)
		{
			if(this.svRankAccumScrollView.currentMomentum != Vector3.zero)
			{
				var tempPopObject = UIManager.Instance.GetInstantPanelPopup("UI", "NicknameClickPanel", false);
				if (tempPopObject != null && tempPopObject.activeSelf == true)
				{
					tempPopObject.SetActive(false);
				}
			}
			if (this.network_waiting == false)
			{
				// 현재의 "min rank" 근처까지 스크롤을 하면
				// min rank 이상 랭크를 우선적으로 요청함.
				if (this.svRankAccumScrollView.panel.clipOffset.y > -70 + 70 * (this.accum_origin_rankno - this.accum_min_rankno) - 280)
				{
					if (this.accum_min_rankno > 1)
					{
						int tr = this.accum_min_rankno - 20;
						int tr_count = 20;
						if (tr > this.accum_all_rankcount - tr_count)
						{
							tr = this.accum_all_rankcount - tr_count + 1;
						}
						if (tr < 1)
						{
							tr = 1;
						}
						WWWForm form = new WWWForm();
						form.AddField("rank", tr);
						form.AddField("count", tr_count);
						NetworkManager.Instance.SendPacketToLoginServer(this, "get_player_accum_ranking_list", form);
						this.network_waiting = true;
					}
				}
				// 현재의 "max rank" 근처까지 스크롤을 하면
				// max rank 이하 랭크를 우선적으로 요청함.
				else if (this.svRankAccumScrollView.panel.clipOffset.y < -70 + 70 * (this.accum_origin_rankno - this.accum_max_rankno) + 280)
				{
					if (this.accum_max_rankno < this.accum_all_rankcount)
					{
						int tr = this.accum_max_rankno + 1;
						int tr_count = 20;
						if (tr > this.accum_all_rankcount - tr_count)
						{
							tr = this.accum_all_rankcount - tr_count + 1;
						}
						if (tr < 1)
						{
							tr = 1;
						}
						WWWForm form = new WWWForm();
						form.AddField("rank", tr);
						form.AddField("count", tr_count);
						NetworkManager.Instance.SendPacketToLoginServer(this, "get_player_accum_ranking_list", form);
						this.network_waiting = true;
					}
				}
			}
		}

		// The empire list has no moving-list check for the nickname panel. The pending-request
		// test is folded into the visibility check.
		if (this.svEmpireRankScrollView != null && this.svEmpireRankScrollView.gameObject.activeInHierarchy == true
			&& this.network_waiting == false)
		{
			// 현재의 "min rank" 근처까지 스크롤을 하면
			// min rank 이상 랭크를 우선적으로 요청함.
			if (this.svEmpireRankScrollView.panel.clipOffset.y > -70 + 70 * (this.empire_origin_rankno - this.empire_min_rankno) - 280)
			{
				if (this.empire_min_rankno > 1)
				{
					int tr = this.empire_min_rankno - 20;
					int tr_count = 20;
					if (tr > this.empire_all_rankcount - tr_count)
					{
						tr = this.empire_all_rankcount - tr_count + 1;
					}
					if (tr < 1)
					{
						tr = 1;
					}
					WWWForm form = new WWWForm();
					form.AddField("rank", tr);
					form.AddField("count", tr_count);
					NetworkManager.Instance.SendPacketToLoginServer(this, "get_empire_ranking_list", form);
					this.network_waiting = true;
				}
			}
			// 현재의 "max rank" 근처까지 스크롤을 하면
			// max rank 이하 랭크를 우선적으로 요청함.
			else if (this.svEmpireRankScrollView.panel.clipOffset.y < -70 + 70 * (this.empire_origin_rankno - this.empire_max_rankno) + 280)
			{
				if (this.empire_max_rankno < this.empire_all_rankcount)
				{
					int tr = this.empire_max_rankno + 1;
					int tr_count = 20;
					if (tr > this.empire_all_rankcount - tr_count)
					{
						tr = this.empire_all_rankcount - tr_count + 1;
					}
					if (tr < 1)
					{
						tr = 1;
					}
					WWWForm form = new WWWForm();
					form.AddField("rank", tr);
					form.AddField("count", tr_count);
					NetworkManager.Instance.SendPacketToLoginServer(this, "get_empire_ranking_list", form);
					this.network_waiting = true;
				}
			}
		}
	}

	// Profile Detail
	public void ShowProfileDetail(Transform trPos, long accountno)
	{
		// Passing true lets UIManager provide the shared NicknameClickPanel, which is then opened
		// at the clicked row's transform for that account. UpdateCallback hides this same panel
		// while a list scrolls.
		GameObject tempPopObject = UIManager.Instance.GetInstantPanelPopup("UI", "NicknameClickPanel", true);
		if (tempPopObject != null)
		{
			tempPopObject.SetActive(true);
			tempPopObject.GetComponent<NicknameClickPanel>().Init(204, trPos, accountno);
		}
	}

	// OnClick Show Ranker
	public void OnClickShowRanker()
	{
		// Switches the active player list between the player's own window and the top window.
		// Other tabs do nothing. The focus flag is set after the request is sent, and the spring
		// waits for the list reply's Refresh.
		if (this.cate == "rank")
		{
			this.show_my_rank = !this.show_my_rank;

			if (this.show_my_rank == true)	
			{
				this.ShowMyRank();
			}
			else
			{
				this.ShowTopRank();
			}
			this.focus_origin = true;
		}
		else if (this.cate == "rankaccum")
		{
			this.accum_show_my_rank = !this.accum_show_my_rank;

			if (this.accum_show_my_rank == true)	
			{
				this.ShowMyRankAccum();
			}
			else
			{
				this.ShowTopRankAccum();
			}
			this.accum_focus_origin = true;
		}
	}

	public void ShowMyRank()
	{
		// Rebuilds the window from nothing. Every row under the scroll view, whether active or
		// not, is hidden and pooled, and min/max are reset to 0 (empty).
		this.rankItems.Clear();
		this.rankItemsDeactivated.Clear();

		RankPopupPlayerItem[] itemComponents = this.svRankScrollView.GetComponentsInChildren<RankPopupPlayerItem>(true);
		for (var i = 0; i < itemComponents.Length; ++i)
		{
			itemComponents[i].gameObject.SetActive(false);
			this.rankItemsDeactivated.Add(itemComponents[i]);
		}

		this.min_rankno = 0;
		this.max_rankno = 0;

		// The player's own row becomes the origin at y = -70. The page starts 10 ranks above it,
		// clamped to between 1 and all - 19. For example, rank 5 starts at 1, and rank 995 of 1000
		// starts at 981.
		this.origin_rankno = this.my_rank;
		int start_rank = this.origin_rankno - 10;
		int tr_count = 20;
		if (start_rank > this.all_rankcount - tr_count)
		{
			start_rank = this.all_rankcount - tr_count + 1;
		}
		if (start_rank < 1)
		{
			start_rank = 1;
		}

		WWWForm form = new WWWForm();
		form.AddField("rank", start_rank);
		form.AddField("count", tr_count);
		NetworkManager.Instance.SendPacketToLoginServer(this, "get_player_ranking_list", form);

		this.network_waiting = true;
	}

	/// <summary>
	/// Resets the weekly window in the same way, but anchors it at rank 1 and requests ranks 1 to
	/// 20.
	/// </summary>
	public void ShowTopRank()
	{
		this.rankItems.Clear();
		this.rankItemsDeactivated.Clear();

		RankPopupPlayerItem[] itemComponents = this.svRankScrollView.GetComponentsInChildren<RankPopupPlayerItem>(true);
		for (var i = 0; i < itemComponents.Length; ++i)
		{
			itemComponents[i].gameObject.SetActive(false);
			this.rankItemsDeactivated.Add(itemComponents[i]);
		}

		this.min_rankno = 0;
		this.max_rankno = 0;

		this.origin_rankno = 1;

		WWWForm form = new WWWForm();
		form.AddField("rank", 1);
		form.AddField("count", 20);
		NetworkManager.Instance.SendPacketToLoginServer(this, "get_player_ranking_list", form);

		this.network_waiting = true;
	}

	/// <summary>
	/// This is the cumulative counterpart of ShowMyRank. It anchors on accum_my_rank and clamps
	/// against accum_all_rankcount.
	/// </summary>
	public void ShowMyRankAccum()
	{
		this.accum_rankItems.Clear();
		this.accum_rankItemsDeactivated.Clear();

		RankPopupPlayerItem[] itemComponents = this.svRankAccumScrollView.GetComponentsInChildren<RankPopupPlayerItem>(true);
		for (var i = 0; i < itemComponents.Length; ++i)
		{
			itemComponents[i].gameObject.SetActive(false);
			this.accum_rankItemsDeactivated.Add(itemComponents[i]);
		}

		this.accum_min_rankno = 0;
		this.accum_max_rankno = 0;

		this.accum_origin_rankno = this.accum_my_rank;
		int start_rank = this.accum_origin_rankno - 10;
		int tr_count = 20;
		if (start_rank > this.accum_all_rankcount - tr_count)
		{
			start_rank = this.accum_all_rankcount - tr_count + 1;
		}
		if (start_rank < 1)
		{
			start_rank = 1;
		}

		WWWForm form = new WWWForm();
		form.AddField("rank", start_rank);
		form.AddField("count", tr_count);
		NetworkManager.Instance.SendPacketToLoginServer(this, "get_player_accum_ranking_list", form);

		this.network_waiting = true;
	}

	/// <summary>
	/// This is the cumulative counterpart of ShowTopRank. It anchors on rank 1 and requests the
	/// first 20 cumulative ranks.
	/// </summary>
	public void ShowTopRankAccum()
	{
		this.accum_rankItems.Clear();
		this.accum_rankItemsDeactivated.Clear();

		RankPopupPlayerItem[] itemComponents = this.svRankAccumScrollView.GetComponentsInChildren<RankPopupPlayerItem>(true);
		for (var i = 0; i < itemComponents.Length; ++i)
		{
			itemComponents[i].gameObject.SetActive(false);
			this.accum_rankItemsDeactivated.Add(itemComponents[i]);
		}

		this.accum_min_rankno = 0;
		this.accum_max_rankno = 0;

		this.accum_origin_rankno = 1;

		WWWForm form = new WWWForm();
		form.AddField("rank", 1);
		form.AddField("count", 20);
		NetworkManager.Instance.SendPacketToLoginServer(this, "get_player_accum_ranking_list", form);

		this.network_waiting = true;
	}

	///////////////////////////////
	// 제국원 점수 기반의 랭킹 /////
	///////////////////////////////
	// OnClick Show Ranker
	public void OnClickShowEmpireRanker()
	{
		// Toggles between the player's empire and the top empires. It sets a one-shot focus that
		// the empire list reply's Refresh applies.
		this.empire_show_my_rank = !this.empire_show_my_rank;

		if (this.empire_show_my_rank == true)	
		{
			this.ShowMyEmpireRank();
		}
		else
		{
			this.ShowTopEmpireRank();
		}
		this.empire_focus_origin = true;
	}
	/// <summary>
	/// Resets the empire window, pools every empire row and requests the 20 ranks around the
	/// player's empire, clamped the same way as ShowMyRank.
	/// </summary>
	public void ShowMyEmpireRank()
	{
		this.empire_rankItems.Clear();
		this.empire_rankItemsDeactivated.Clear();

		RankPopupEmpireItem[] itemComponents = this.svEmpireRankScrollView.GetComponentsInChildren<RankPopupEmpireItem>(true);
		for (var i = 0; i < itemComponents.Length; ++i)
		{
			itemComponents[i].gameObject.SetActive(false);
			this.empire_rankItemsDeactivated.Add(itemComponents[i]);
		}

		this.empire_min_rankno = 0;
		this.empire_max_rankno = 0;

		this.empire_origin_rankno = this.empire_my_rank;
		int start_rank = this.empire_origin_rankno - 10;
		int tr_count = 20;
		if (start_rank > this.empire_all_rankcount - tr_count)
		{
			start_rank = this.empire_all_rankcount - tr_count + 1;
		}
		if (start_rank < 1)
		{
			start_rank = 1;
		}

		WWWForm form = new WWWForm();
		form.AddField("rank", start_rank);
		form.AddField("count", tr_count);
		NetworkManager.Instance.SendPacketToLoginServer(this, "get_empire_ranking_list", form);

		this.network_waiting = true;
	}
	/// <summary>
	/// Resets the empire window and requests empire ranks 1 to 20, anchored at rank 1.
	/// </summary>
	public void ShowTopEmpireRank()
	{
		this.empire_rankItems.Clear();
		this.empire_rankItemsDeactivated.Clear();

		RankPopupEmpireItem[] itemComponents = this.svEmpireRankScrollView.GetComponentsInChildren<RankPopupEmpireItem>(true);
		for (var i = 0; i < itemComponents.Length; ++i)
		{
			itemComponents[i].gameObject.SetActive(false);
			this.empire_rankItemsDeactivated.Add(itemComponents[i]);
		}

		this.empire_min_rankno = 0;
		this.empire_max_rankno = 0;

		this.empire_origin_rankno = 1;

		WWWForm form = new WWWForm();
		form.AddField("rank", 1);
		form.AddField("count", 20);
		NetworkManager.Instance.SendPacketToLoginServer(this, "get_empire_ranking_list", form);

		this.network_waiting = true;
	}

	///////////////////////////////
	//// 승급전- 승리 보상 ////////
	///////////////////////////////
	public void OnClickNextLeagueTier()
	{
		// Moves to the next tier if the league table has one. Otherwise it moves to tier 1 of the
		// next league. At the last tier of the last league, or for a league missing from the
		// table, the selection does not change.
		if (GameManager.Instance.leagueInfos.ContainsKey(this.current_league))
		{
			LeagueInfo leagueInfo = GameManager.Instance.leagueInfos[this.current_league];
			if (leagueInfo.leagueTierInfos.ContainsKey(this.current_league_tier + 1))
			{
				this.current_league_tier = this.current_league_tier + 1;
			}
			else
			{
				if (GameManager.Instance.leagueInfos.ContainsKey(this.current_league + 1))
				{
					this.current_league = this.current_league + 1;
					this.current_league_tier = 1;
				}
			}
		}

		// The league items and reward panel are refreshed even when the selection did not move.
		this.leaqueItem01.SetSelected(this.current_league == 1);
		this.leaqueItem02.SetSelected(this.current_league == 2);
		this.leaqueItem03.SetSelected(this.current_league == 3);
		this.leaqueItem04.SetSelected(this.current_league == 4);
		this.leaqueItem05.SetSelected(this.current_league == 5);
		this.leaqueItem06.SetSelected(this.current_league == 6);

		this.ShowLeagueReward();

		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
	}
	public void OnClickPrevLeagueTier()
	{
		// Moves back one tier within the league. At its first tier it lands on tier 5 of the
		// previous league, if that league exists.
		if (GameManager.Instance.leagueInfos.ContainsKey(this.current_league))
		{
			LeagueInfo leagueInfo = GameManager.Instance.leagueInfos[this.current_league];
			if (leagueInfo.leagueTierInfos.ContainsKey(this.current_league_tier - 1))
			{
				this.current_league_tier = this.current_league_tier - 1;
			}
			else
			{
				if (GameManager.Instance.leagueInfos.ContainsKey(this.current_league - 1))
				{
					this.current_league = this.current_league - 1;
					this.current_league_tier = 5;
				}
			}
		}

		this.leaqueItem01.SetSelected(this.current_league == 1);
		this.leaqueItem02.SetSelected(this.current_league == 2);
		this.leaqueItem03.SetSelected(this.current_league == 3);
		this.leaqueItem04.SetSelected(this.current_league == 4);
		this.leaqueItem05.SetSelected(this.current_league == 5);
		this.leaqueItem06.SetSelected(this.current_league == 6);

		this.ShowLeagueReward();

		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
	}

	public void SelectLeague(int _league, int _tier)
	{
		// Stores the selection without checking it against the league tables. ShowLeagueReward
		// skips whatever is not found.
		this.current_league = _league;
		this.current_league_tier = _tier;

		this.leaqueItem01.SetSelected(this.current_league == 1);
		this.leaqueItem02.SetSelected(this.current_league == 2);
		this.leaqueItem03.SetSelected(this.current_league == 3);
		this.leaqueItem04.SetSelected(this.current_league == 4);
		this.leaqueItem05.SetSelected(this.current_league == 5);
		this.leaqueItem06.SetSelected(this.current_league == 6);

		this.ShowLeagueReward();
	}

	// Show League Reward
	public void ShowLeagueReward()
	{
		// If the league is missing, nothing is updated. If only the tier is missing, the emblem
		// changes but the text keeps the previously shown tier. The emblem name uses a two-digit
		// league number, so league 3 gives "offense_03_l". The score label shows the minimum score
		// with a plus, such as "1200+", and reward amounts get thousands separators, such as 12500
		// becoming "12,500".
		if (GameManager.Instance.leagueInfos.ContainsKey(this.current_league))
		{
			LeagueInfo leagueInfo = GameManager.Instance.leagueInfos[this.current_league];

			this.spSelectedLeagueEmblem.spriteName = string.Format("offense_{0:00}_l", this.current_league);
			ResourceManager.Instance.SetSpriteAtlas("PlayerEmblemAtlas", this.spSelectedLeagueEmblem, false);

			if (leagueInfo.leagueTierInfos.ContainsKey(this.current_league_tier))
			{
				LeagueTierInfo leagueTierInfo = leagueInfo.leagueTierInfos[this.current_league_tier];

				this.lbSelectedLeague.text = leagueTierInfo.tier_name;
				this.lbSelectedLeagueScore.text = leagueTierInfo.min_score+"+";

				this.lbSelectedLeagueRewardCrystal.text = string.Format("{0:#,##0}", leagueTierInfo.attack_crystal);
				this.lbSelectedLeagueRewardGas.text = string.Format("{0:#,##0}", leagueTierInfo.attack_gas);
				this.lbSelectedLeagueRewardAntimatter.text = string.Format("{0:#,##0}", leagueTierInfo.attack_antimatter);

				// When antimatter is part of the reward, the three amounts sit at x = 100, 200 and
				// 300. Otherwise crystal and gas move to 150 and 250 to close the gap, and the
				// antimatter label is hidden.
				if (leagueTierInfo.attack_antimatter > 0)
				{
					this.lbSelectedLeagueRewardCrystal.transform.localPosition = new Vector3(100f, -167f, 0f);
					this.lbSelectedLeagueRewardGas.transform.localPosition = new Vector3(200f, -167f, 0f);
					this.lbSelectedLeagueRewardAntimatter.transform.localPosition = new Vector3(300f, -167f, 0f);
					this.lbSelectedLeagueRewardAntimatter.gameObject.SetActive(true);
				}
				else
				{				
					this.lbSelectedLeagueRewardCrystal.transform.localPosition = new Vector3(150f, -167f, 0f);
					this.lbSelectedLeagueRewardGas.transform.localPosition = new Vector3(250f, -167f, 0f);
					this.lbSelectedLeagueRewardAntimatter.gameObject.SetActive(false);
				}
			}
		}
	}
}

/*
 * Sets up the NGUI overlay of the attack screen, with one SetUIFor method per screen state. Each
 * of these methods shows or hides the same shared set of buttons, panels and labels. Init stores
 * the PlayScript that the click handlers forward to and that SetMenu asks about auto battle, so it
 * must run before any of those is used. Every value shown is read from the
 * GenericSingleton<PlayInfo> instance at call time, so calling a method again after PlayInfo
 * changes refreshes the display. SetPlayerInfo fills the attacker, defender and ranking-change
 * panels. The private menuOpen flag decides whether SetMenu draws the menu expanded or collapsed.
 */
using System;
using UnityEngine;

public class PlayUI : MonoBehaviour
{
	/// <summary>
	/// Resource counters for the acting player. SetPlayerInfo hides the energy counter and slides
	/// crystal, gas and antimatter left when energy is not wanted.
	/// </summary>
	public PlayUISkillPanel playUISkillPanel;
	public SpaceFloatingResourceLabel attackerEnergy;
	public SpaceFloatingResourceLabel attackerCrystal;
	public SpaceFloatingResourceLabel attackerGas;
	public SpaceFloatingResourceLabel attackerAntimatter;
	/// <summary>
	/// Loot counters for the defender, filled with a zero max and no extra flags.
	/// </summary>
	public SpaceFloatingResourceLabel defenderCrystal;
	public SpaceFloatingResourceLabel defenderGas;
	public SpaceFloatingResourceLabel defenderAntimatter;
	
	public GameObject objAttackerInfo;
	public GameObject objAttackerAdjutantBg;
	public UISprite spAttackerAdjutantImage;
	public UILabel lbAttackerNickname;
	public UILabel lbAttackerLevel;
	public UILabel lbAttackerRankLabel;
    public UISprite spAttackerRankEmblem;
	public GameObject objAttackerResources;
	
	public GameObject objDefenderInfo;
	public UILabel lbDefenderNickname;
	public UILabel lbDefenderLevel;
	public UILabel lbDefenderRankLabel;
    public UISprite spDefenderRankEmblem;
	public GameObject objDefenderDefense;
	public UILabel lbDefenderPoint;
	public UILabel lbDefenderDifficulty;
	public GameObject objDefenderResources;
	
	/// <summary>
	/// Panel that previews ranking points for a win and a loss. Its vertical position depends on
	/// whether the defender antimatter row is shown.
	/// </summary>
	public GameObject objRankChange;
	public UILabel lbRankChangeWinLabel;
	public UILabel lbRankChangeWinRankLabel;
    public UILabel lbRankChangeWinRankLabelBonus;
	public UISprite spRankChangeWinRankEmblem;
	public UILabel lbRankChangeLoseLabel;
	public UILabel lbRankChangeLoseRankLabel;
	public UISprite spRankChangeLoseRankEmblem;
	
	public PlayTimer playTimer;
	public GameObject objBattleStatus;
	public UILabel lbBattleStatusLabel;
	public UILabel lbBattleStatusPercent;
	public UISprite lbBattleStatusStar1;
	public UISprite lbBattleStatusStar2;
	public UISprite lbBattleStatusStar3;
	
	/// <summary>
	/// Anchor that the seeing-base state moves down 85 units during the first-attack tutorial and
	/// back to the origin otherwise.
	/// </summary>
	public Transform trFloor2Anchor;
	public GameObject objReadyBattleBtn;
	public UILabel lbReadyBattleBtn;
	public GameObject objNextBtn;
	public UILabel lbNextBtn;
	public UILabel lbNextBtnCostLabel;
	public GameObject objReturnBtn;
	public UILabel lbReturnBtn;
	
	public GameObject objMenu;
	public UISprite spMenu;
	public UIButton btnMenu;
	/// <summary>
	/// Expanded state of the in-battle menu. Only OnClickMenu flips it, and SetMenu reads it, so
	/// the menu starts collapsed.
	/// </summary>
	private bool menuOpen = false;
	public GameObject objMenuExpand;
    public UISprite spMenuExpandBg;
    public UILabel lbMenuExpandBg;
    public UILabel lbAutoBattle;
    public UIButton btnMenuAutoBattle;
    public UISprite spMenuAutoBattle;
    public UILabel lbMenuBtnAutoBattle;
	public UIButton btnMenuReturn;
	public UILabel lbMenuBtnReturn;
	
    /// <summary>
    /// Set only by Init. SetMenu and all click handlers dereference it.
    /// </summary>
    private PlayScript playScript;    
	
    public void Init(PlayScript _playScript)
    {
        playScript = _playScript;
    }

    /// <summary>
    /// Does nothing while the status panel is inactive, so calls made before SetUIForStartingBattle
    /// have no effect. Stars light up cumulatively: star_count 2 shows stars 1 and 2 and hides star
    /// 3, 0 or less hides all three, and 3 or more shows all three.
    /// </summary>
    public void SetBattleStatus(int destroy_percent, int star_count)
	{
		if(objBattleStatus.activeSelf)
		{
            lbBattleStatusPercent.text = destroy_percent + "%";
			if(star_count < 1)
                lbBattleStatusStar1.gameObject.SetActive(false);
			else
                lbBattleStatusStar1.gameObject.SetActive(true);
			if(star_count < 2)
                lbBattleStatusStar2.gameObject.SetActive(false);
			else
                lbBattleStatusStar2.gameObject.SetActive(true);
			if(star_count < 3)
                lbBattleStatusStar3.gameObject.SetActive(false);
			else
                lbBattleStatusStar3.gameObject.SetActive(true);
		}
	}

	
	
	
	/// <summary>
	/// Hides every action button, info panel, skill panel, the timer and the battle status. The
	/// only exception is the return button, which stays visible outside the first-attack tutorial
	/// unless PlayInfo.forceshow is set.
	/// </summary>
	public void SetUIForLoading()
	{
        objReadyBattleBtn.SetActive(false);
        objNextBtn.SetActive(false);
		objMenu.SetActive(false);
		if(GenericSingleton<PlayInfo>.Instance.is_tutorial_first_attack == true)
            objReturnBtn.SetActive(false);
		else
		{
            objReturnBtn.SetActive(!GenericSingleton<PlayInfo>.Instance.forceshow);
            lbReturnBtn.text = "퇴각";
		}
		
		playUISkillPanel.gameObject.SetActive(false);
        objAttackerInfo.SetActive(false);
        objAttackerAdjutantBg.SetActive(false);
        objAttackerResources.SetActive(false);
        objDefenderInfo.SetActive(false);
        objDefenderDefense.SetActive(false);
        objDefenderResources.SetActive(false);
        objRankChange.SetActive(false);
        objBattleStatus.SetActive(false);
        playTimer.gameObject.SetActive(false);
	}
	
	
    /// <summary>
    /// The tutorial first attack gets a stripped layout with only the ready button and no return,
    /// next or timer. Other attacks also show the return button, and the next-enemy button unless
    /// the fight is an exercise, a revenge or an explore mission.
    /// </summary>
    public void SetUIForSeeingDefenderBase()
    {
        if(GenericSingleton<PlayInfo>.Instance.is_tutorial_first_attack == true)
		{
            trFloor2Anchor.localPosition = new Vector3(0, -85, 0);
            objReadyBattleBtn.SetActive(true);
            lbReadyBattleBtn.text = "전투 준비!";
            objNextBtn.SetActive(false);
            objMenu.SetActive(false);
            objReturnBtn.SetActive(false);
		}
        else
		{
            trFloor2Anchor.localPosition = Vector3.zero;
            objReadyBattleBtn.SetActive(true);
            lbReadyBattleBtn.text = "전투 준비!";
            if(GenericSingleton<PlayInfo>.Instance.is_excersice == true
                || GenericSingleton<PlayInfo>.Instance.is_revenge == true
                || GenericSingleton<PlayInfo>.Instance.explore_mission == true)
            {
                objNextBtn.SetActive(false);
            }
            else
            {
                objNextBtn.SetActive(true);
                lbNextBtn.text = "다른 행성 검색";
                // The search costs 1 energy. When the attacker has less than that, the cost is
                // wrapped in an NGUI [ff0000]…[-] color tag so it renders red instead of blocking
                // the button.
                if(GenericSingleton<PlayInfo>.Instance.attacker_energy >= 1)
                    lbNextBtnCostLabel.text = "1";
                else
                    lbNextBtnCostLabel.text = "[ff0000]1[-]";
            }
            objMenu.SetActive(false);
            objReturnBtn.SetActive(true);
            lbReturnBtn.text = "퇴각";
		}
        playUISkillPanel.gameObject.SetActive(false);
        // Passing true is the only place the attacker energy counter is requested. Explore
        // missions hide every player panel instead of filling them.
        if(GenericSingleton<PlayInfo>.Instance.explore_mission == false)
            SetPlayerInfo(true);
        else
        {
            objAttackerInfo.SetActive(false);
            objAttackerAdjutantBg.SetActive(false);
            objAttackerResources.SetActive(false);
            objDefenderInfo.SetActive(false);
            objDefenderDefense.SetActive(false);
            objDefenderResources.SetActive(false);
            objRankChange.SetActive(false);
        }
        if(GenericSingleton<PlayInfo>.Instance.is_tutorial_first_attack == false)
		{
            playTimer.gameObject.SetActive(true);
            // Init(false) is used in every state before combat starts. SetUIForStartingBattle uses
            // Init(true).
            playTimer.Init(false);
		}
        else
            playTimer.gameObject.SetActive(false);
        objBattleStatus.SetActive(false);
    }
	
	
	
	
	/// <summary>
	/// Same panel logic as the seeing-base state, but the ready and next buttons are gone and the
	/// attacker energy counter is hidden.
	/// </summary>
	public void SetUIForReadyBattle()
	{
		objReadyBattleBtn.SetActive(false);
		objMenu.SetActive(false);
		objNextBtn.SetActive(false);
		if(GenericSingleton<PlayInfo>.Instance.is_tutorial_first_attack == true)
			objReturnBtn.SetActive(false);
		else
		{
			objReturnBtn.SetActive(true);
			lbReturnBtn.text = "퇴각";
		}
		
		playUISkillPanel.gameObject.SetActive(false);
        if(GenericSingleton<PlayInfo>.Instance.explore_mission == false)
            SetPlayerInfo(false);
        else
        {
            objAttackerInfo.SetActive(false);
            objAttackerAdjutantBg.SetActive(false);
            objAttackerResources.SetActive(false);
            objDefenderInfo.SetActive(false);
            objDefenderDefense.SetActive(false);
            objDefenderResources.SetActive(false);
            objRankChange.SetActive(false);
        }
        if(GenericSingleton<PlayInfo>.Instance.is_tutorial_first_attack == false)
		{
            playTimer.gameObject.SetActive(true);
            playTimer.Init(false);
		}
        else
            playTimer.gameObject.SetActive(false);
        objBattleStatus.SetActive(false);
	}
	
	
	
	
	/// <summary>
	/// Switches to combat. The menu appears unless this is the tutorial first attack or forceshow
	/// is set. The skill panel is hidden in replay mode. The timer and the destruction-percent
	/// panel are always shown, and SetBattleStatus only updates after this enables that panel.
	/// </summary>
	public void SetUIForStartingBattle()
	{
        objReadyBattleBtn.SetActive(false);
        objNextBtn.SetActive(false);
        objReturnBtn.SetActive(false);
        if(GenericSingleton<PlayInfo>.Instance.is_tutorial_first_attack || GenericSingleton<PlayInfo>.Instance.forceshow)
            objMenu.SetActive(false);
        else
		{
            objMenu.SetActive(true);
            // The menu is redrawn when it becomes visible, so it picks up the current menuOpen and
            // auto-battle state.
            SetMenu();
		}
        if(GenericSingleton<PlayInfo>.Instance.replay_mode)
            playUISkillPanel.gameObject.SetActive(false);
        else
            playUISkillPanel.gameObject.SetActive(true);
        if(GenericSingleton<PlayInfo>.Instance.explore_mission == false)
            SetPlayerInfo(false);
        else
        {
            objAttackerInfo.SetActive(false);
            objAttackerAdjutantBg.SetActive(false);
            objAttackerResources.SetActive(false);
            objDefenderInfo.SetActive(false);
            objDefenderDefense.SetActive(false);
            objDefenderResources.SetActive(false);
            objRankChange.SetActive(false);
        }
        playTimer.gameObject.SetActive(true);
        playTimer.Init(true);
        objBattleStatus.SetActive(true);
        lbBattleStatusLabel.text = "파괴율:";		
	}




    /// <summary>
    /// Redraws the menu from menuOpen, PlayInfo.i_have_control, replay_mode and
    /// PlayScript.IsAutoBattle(). Every branch sets all three button sprites together, so the
    /// normal, pressed and hover looks stay paired. It is safe to call repeatedly because it only
    /// assigns state.
    /// </summary>
    public void SetMenu()
    {
        if(menuOpen)
        {
            spMenu.spriteName = "attack_bntmenu2";
            btnMenu.normalSprite = "attack_bntmenu2";
            btnMenu.pressedSprite = "attack_bntmenu2-2";
            btnMenu.hoverSprite = "attack_bntmenu2-2";
            objMenuExpand.SetActive(true);
            // The auto-battle indicator label sits just under the expanded menu at y -20 and drops
            // to y -205 when the menu is collapsed.
            lbAutoBattle.transform.localPosition = new Vector3(-405, -20, 0);
            // Without control the background shrinks from height 190 to 105 and the auto-battle
            // toggle and its caption are hidden.
            if(GenericSingleton<PlayInfo>.Instance.i_have_control == true)
            {
                spMenuExpandBg.SetDimensions(120, 190);
                lbMenuExpandBg.gameObject.SetActive(true);
                btnMenuAutoBattle.gameObject.SetActive(true);
            }
            else
            {
                spMenuExpandBg.SetDimensions(120, 105);
                lbMenuExpandBg.gameObject.SetActive(false);
                btnMenuAutoBattle.gameObject.SetActive(false);
            }
        }
        else
        {
            spMenu.spriteName = "attack_bntmenu1";
            btnMenu.normalSprite = "attack_bntmenu1";
            btnMenu.pressedSprite = "attack_bntmenu1-2";
            btnMenu.hoverSprite = "attack_bntmenu1-2";
            objMenuExpand.SetActive(false);
            lbAutoBattle.transform.localPosition = new Vector3(-405, -205, 0);
        }

        // Replay mode gives the return entry a different caption from live battles.
        if(GenericSingleton<PlayInfo>.Instance.replay_mode == true)
            lbMenuBtnReturn.text = "홈";
        else
            lbMenuBtnReturn.text = "퇴각";
        // The indicator label shows only while auto battle is on. The toggle button shows the
        // opposite action and swaps between the bnt1 and bnt2 sprite sets.
        if(playScript.IsAutoBattle() == true)
        {
            lbAutoBattle.gameObject.SetActive(true);
            lbAutoBattle.text = "자동전투 중";
            lbMenuBtnAutoBattle.text = "끄기";
            spMenuAutoBattle.spriteName = "attack_bntmenubnt1";
            btnMenuAutoBattle.normalSprite = "attack_bntmenubnt1";
            btnMenuAutoBattle.pressedSprite = "attack_bntmenubnt1-2";
            btnMenuAutoBattle.hoverSprite = "attack_bntmenubnt1-2";
        }
        else
        {
            lbAutoBattle.gameObject.SetActive(false);
            lbMenuBtnAutoBattle.text = "켜기";
            spMenuAutoBattle.spriteName = "attack_bntmenubnt2";
            btnMenuAutoBattle.normalSprite = "attack_bntmenubnt2";
            btnMenuAutoBattle.pressedSprite = "attack_bntmenubnt2-1";
            btnMenuAutoBattle.hoverSprite = "attack_bntmenubnt2-1";
        }
    }
	
	
	

	/// <summary>
	/// Looks up league data for four ranking values: the attacker now, after a win, after a loss,
	/// and the defender. Only the last output (the _l value) of each lookup is used, and it selects
	/// an emblem sprite, for example 3 gives "offense_03_s". The attacker side then depends on
	/// i_have_control, and the defender and rank-change panels are always enabled.
	/// </summary>
	public void SetPlayerInfo(bool showAttackerEnergy)
	{
        int attacker_ranking_rank_a = 1;
        int attacker_ranking_rank_r = 1;
        int attacker_ranking_rank_l = 1;
        GameManager.Instance.GetRankingLeagueInfo(GenericSingleton<PlayInfo>.Instance.attacker_ranking
            , GenericSingleton<PlayInfo>.Instance.attacker_rank
            , out attacker_ranking_rank_a
            , out attacker_ranking_rank_r
            , out attacker_ranking_rank_l);

        int attacker_ranking_rank_win_a = 1;
        int attacker_ranking_rank_win_r = 1;
        int attacker_ranking_rank_win_l = 1;
        // The projected win and loss rankings add the PlayInfo deltas to the current ranking but
        // keep the current rank argument.
        GameManager.Instance.GetRankingLeagueInfo(GenericSingleton<PlayInfo>.Instance.attacker_ranking + GenericSingleton<PlayInfo>.Instance.attacker_rankingwin
            , GenericSingleton<PlayInfo>.Instance.attacker_rank
            , out attacker_ranking_rank_win_a
            , out attacker_ranking_rank_win_r
            , out attacker_ranking_rank_win_l);

        int attacker_ranking_rank_lose_a = 1;
        int attacker_ranking_rank_lose_r = 1;
        int attacker_ranking_rank_lose_l = 1;
        GameManager.Instance.GetRankingLeagueInfo(GenericSingleton<PlayInfo>.Instance.attacker_ranking + GenericSingleton<PlayInfo>.Instance.attacker_rankinglose
            , GenericSingleton<PlayInfo>.Instance.attacker_rank
            , out attacker_ranking_rank_lose_a
            , out attacker_ranking_rank_lose_r
            , out attacker_ranking_rank_lose_l);

        int defender_ranking_rank_a = 1;
        int defender_ranking_rank_r = 1;
        int defender_ranking_rank_l = 1;
        GameManager.Instance.GetRankingLeagueInfo(GenericSingleton<PlayInfo>.Instance.defender_ranking
            , GenericSingleton<PlayInfo>.Instance.defender_rank
            , out defender_ranking_rank_a
            , out defender_ranking_rank_r
            , out defender_ranking_rank_l);        

        // The id is zero-padded to three digits, for example 7 gives "main_defence_ch007". The
        // atlas is assigned after the name is set.
        spAttackerAdjutantImage.spriteName = string.Format("main_defence_ch{0:000}", GenericSingleton<PlayInfo>.Instance.battle_adjutant_id);
        ResourceManager.Instance.SetSpriteAtlas("CommonAdjutantAtlas", spAttackerAdjutantImage);

        // With control the player sees their own resource counters and the adjutant portrait
        // placed higher, at y 155. Otherwise the attacker nickname, level, ranking and emblem are
        // shown and the portrait sits at y 115.
        if(GenericSingleton<PlayInfo>.Instance.i_have_control == true)
        {
            objAttackerResources.SetActive(true);
            objAttackerInfo.SetActive(false);
            objAttackerAdjutantBg.SetActive(true);
            objAttackerAdjutantBg.transform.localPosition = new Vector3(-413, 155, 0);

            if(showAttackerEnergy == true)
            {
                attackerEnergy.gameObject.SetActive(true);
                // With energy shown, the other three counters step right by 110 units (70, 180,
                // 290). Without it they start at 0 and step by 120.
                attackerCrystal.transform.localPosition = new Vector3(70, 0, 0);
                attackerGas.transform.localPosition = new Vector3(180, 0, 0);
                attackerAntimatter.transform.localPosition = new Vector3(290, 0, 0);

                if(attackerEnergy != null) attackerEnergy.Init(GenericSingleton<PlayInfo>.Instance.attacker_energy, GenericSingleton<PlayInfo>.Instance.attacker_energymax, true, false);
            }
            else
            {
                attackerEnergy.gameObject.SetActive(false);
                attackerCrystal.transform.localPosition = new Vector3(0, 0, 0);
                attackerGas.transform.localPosition = new Vector3(120, 0, 0);
                attackerAntimatter.transform.localPosition = new Vector3(240, 0, 0);
            }
                        
            if(attackerCrystal != null) attackerCrystal.Init(GenericSingleton<PlayInfo>.Instance.attacker_crystal, GenericSingleton<PlayInfo>.Instance.attacker_crystalmax, true, false);
            if(attackerGas != null) attackerGas.Init(GenericSingleton<PlayInfo>.Instance.attacker_gas, GenericSingleton<PlayInfo>.Instance.attacker_gasmax, true, false);
            // Antimatter is the only attacker counter initialized with the last flag set to true.
            if(attackerAntimatter != null) attackerAntimatter.Init(GenericSingleton<PlayInfo>.Instance.attacker_antimatter, GenericSingleton<PlayInfo>.Instance.attacker_antimattermax, true, true);
        }
        else
        {
            objAttackerResources.SetActive(false);
            objAttackerInfo.SetActive(true);
            objAttackerAdjutantBg.SetActive(true);
            objAttackerAdjutantBg.transform.localPosition = new Vector3(-413, 115, 0);
            lbAttackerNickname.text = GenericSingleton<PlayInfo>.Instance.attacker_nickname;
            lbAttackerLevel.text = GenericSingleton<PlayInfo>.Instance.attacker_level.ToString();
            lbAttackerRankLabel.text = String.Format("{0:0}", GenericSingleton<PlayInfo>.Instance.attacker_ranking);
            spAttackerRankEmblem.spriteName = String.Format("offense_{0:00}_s", attacker_ranking_rank_l);
            ResourceManager.Instance.SetSpriteAtlas("PlayerEmblemAtlas", spAttackerRankEmblem);
        }
        
        objDefenderInfo.SetActive(true);
        objDefenderDefense.SetActive(true);
        objDefenderResources.SetActive(true);
        objRankChange.SetActive(true);
        // When the defender galaxy id is the literal string "null", fixed placeholder values
        // replace the defender's name, level, ranking and power. The emblem still comes from the
        // defender lookup.
        if(GenericSingleton<PlayInfo>.Instance.defender_galaxy_id != "null")
        {
            lbDefenderNickname.text = GenericSingleton<PlayInfo>.Instance.defender_nickname;
            lbDefenderLevel.text = GenericSingleton<PlayInfo>.Instance.defender_level.ToString();
            lbDefenderRankLabel.text = String.Format("{0:0}", GenericSingleton<PlayInfo>.Instance.defender_ranking);
            spDefenderRankEmblem.spriteName = String.Format("offense_{0:00}_s", defender_ranking_rank_l);
            lbDefenderPoint.text = String.Format("{0:0}", GenericSingleton<PlayInfo>.Instance.defender_power);
            // The difficulty bonus label appears only for a positive ai_difficulty, for example 20
            // renders "+20%" in grey markup.
            if(GenericSingleton<PlayInfo>.Instance.ai_difficulty > 0)
            {
                lbDefenderDifficulty.gameObject.SetActive(true);
                lbDefenderDifficulty.text = string.Format("[aeaeae](난이도 +{0}%)[-]", GenericSingleton<PlayInfo>.Instance.ai_difficulty);
            }
            else
                lbDefenderDifficulty.gameObject.SetActive(false);
        }
        else
        {
            lbDefenderNickname.text = "버려진 본부";
            lbDefenderLevel.text = "1";
            lbDefenderRankLabel.text = "500";
            spDefenderRankEmblem.spriteName = String.Format("offense_{0:00}_s", defender_ranking_rank_l);
            lbDefenderPoint.text = "100";
            lbDefenderDifficulty.gameObject.SetActive(false);
        }

        // One atlas assignment covers both defender branches because both set the emblem sprite
        // name first.
        ResourceManager.Instance.SetSpriteAtlas("PlayerEmblemAtlas", spDefenderRankEmblem);

        if(defenderCrystal != null) defenderCrystal.Init(GenericSingleton<PlayInfo>.Instance.defender_crystal, 0, false, false);
        if(defenderGas != null) defenderGas.Init(GenericSingleton<PlayInfo>.Instance.defender_gas, 0, false, false);
        if(defenderAntimatter != null)
        {
            // A defender with antimatter gets a third loot row, so the rank-change panel moves
            // down to y -48. Otherwise it sits at y -13, and its x position is kept either way.
            if(GenericSingleton<PlayInfo>.Instance.defender_antimatter > 0)
            {
                defenderAntimatter.gameObject.SetActive(true);
                defenderAntimatter.Init(GenericSingleton<PlayInfo>.Instance.defender_antimatter, 0, false, false);
                objRankChange.transform.localPosition = new Vector3(objRankChange.transform.localPosition.x, -48, 0);
            }
            else
            {
                defenderAntimatter.gameObject.SetActive(false);
                objRankChange.transform.localPosition = new Vector3(objRankChange.transform.localPosition.x, -13, 0);
            }

        }

        lbRankChangeWinLabel.text = "승리 시 승점";
		// The displayed win gain is double the stored delta, for example attacker_rankingwin 15
		// shows "+30". The loss delta is printed as stored, with no sign added.
		lbRankChangeWinRankLabel.text = "+" + (GenericSingleton<PlayInfo>.Instance.attacker_rankingwin * 2);
        spRankChangeWinRankEmblem.spriteName = String.Format("offense_{0:00}_s", attacker_ranking_rank_win_l);

        lbRankChangeLoseLabel.text = "패배 시 승점";
        lbRankChangeLoseRankLabel.text = GenericSingleton<PlayInfo>.Instance.attacker_rankinglose.ToString();
        spRankChangeLoseRankEmblem.spriteName = String.Format("offense_{0:00}_s", attacker_ranking_rank_lose_l);

        // The bonus adds ai_accumed_point to the doubled win gain, for example a win delta of 15
        // and 10 accumulated points shows 40.
        if (GenericSingleton<PlayInfo>.Instance.ai_accumed_point > 0)
        {
            lbRankChangeWinRankLabelBonus.gameObject.SetActive(true);
            lbRankChangeWinRankLabelBonus.text = string.Format("[00ff00](완파 시 +{0})[-]", GenericSingleton<PlayInfo>.Instance.attacker_rankingwin * 2 + GenericSingleton<PlayInfo>.Instance.ai_accumed_point);
        }
        else               
            lbRankChangeWinRankLabelBonus.gameObject.SetActive(false);

        // Emblem atlases are assigned after both rank-change sprite names are set.
        ResourceManager.Instance.SetSpriteAtlas("PlayerEmblemAtlas", spRankChangeWinRankEmblem);
        ResourceManager.Instance.SetSpriteAtlas("PlayerEmblemAtlas", spRankChangeLoseRankEmblem);
    }

	
		
	/// <summary>
	/// UI callbacks forward to PlayScript, so Init must have been called first.
	/// </summary>
	public void OnClickSearchNextEnemy()
    {
        playScript.OnClickSearchNextEnemy();
	}
	

	public void OnClickGotoHome()
    {
        playScript.OnClickGotoHome();
	}
			

	public void OnClickReadyBattle()
	{
        playScript.OnClickReadyBattle();
	}
	

	/// <summary>
	/// The toggle happens in PlayScript first. The menu is redrawn afterwards so that IsAutoBattle
	/// reports the new state.
	/// </summary>
	public void OnClickAutoBattle()
    {
        playScript.ToggleAutoBattle();
        SetMenu();
	}
	

    /// <summary>
    /// Flips menuOpen and redraws immediately. Calling it twice leaves the menu as it was.
    /// </summary>
    public void OnClickMenu()
    {
        menuOpen = !menuOpen;
        SetMenu();
    }
}

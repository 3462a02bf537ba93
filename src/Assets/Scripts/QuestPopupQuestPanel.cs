/*
 * Fills one row of the quest popup from the player's quest progress and the quest definitions, and
 * sends the reward claim to the game server. Init must run first: it places the row, picks one of
 * three looks from the completion and reward flags, and stores the quest number and reward amounts
 * that the click handlers read later. A claim goes either straight to the server or through an
 * OK/Cancel popup when a reward would push a resource past its storage maximum.
 */
using UnityEngine;
using System;

public class QuestPopupQuestPanel : MonoBehaviour {

	public UISprite spBg;
	public UISprite spState;
	public UILabel lbStateLabel;
	public UILabel lbTitle;
	public UILabel lbContext;
	public UISprite spGaugeBg;
	public UISprite spGauge;
	public UILabel lbGaugeLabel;
	public UIButton btnReward;
	public UILabel lbRewardLabel;
	public UILabel lbResourceNum1;
	public UISprite spResourceNum1Icon;
	public UILabel lbResourceNum2;
	public UISprite spResourceNum2Icon;
	public UILabel lbResourceNum3;
	public UISprite spResourceNum3Icon;

	/// <summary>
	/// idx indexes UserInfo.questsData, and position is the row slot used only for vertical
	/// placement.
	/// </summary>
	private int idx;
	private int position;

	private int questno;
	/// <summary>
	/// These are set only in the claimable branch of Init. Otherwise they keep their earlier
	/// values, which are zero before any claimable Init.
	/// </summary>
	private int reward_crystal;
	private int reward_gas;
	private int reward_antimatter;

	public void Init(int _idx, int _position)
	{
		
		idx = _idx;
		position = _position;
		
		// Rows are 140 units apart, starting at -30. For example, position 2 gives y = -30 - 280 =
		// -310.
		transform.localPosition = new Vector3(0, -30 - (position * 140), 0);
		
		// If idx is out of range or the quest number has no QuestInfo, only the position changes,
		// and questno keeps its earlier value.
		if (idx >= 0 && idx < GenericSingleton<UserInfo>.Instance.questsData.Count) {
			UserQuestData userQuestData = GenericSingleton<UserInfo>.Instance.questsData [idx];

			if( GameManager.Instance.questInfos.ContainsKey( userQuestData.questno))
			{
				QuestInfo questInfo = GameManager.Instance.questInfos[ userQuestData.questno];
				questno = questInfo.questno;

				// The last branch changes these so that the reward texts and icons use the "-2"
				// sprite variants and other colours.
				string color = string.Empty;
				string spriteAtlasAddNum = string.Empty;
				string desColor = string.Empty;
				string desConditionColor = string.Empty;

				// There are three cases. If the condition is not complete, the row shows progress
				// and hides the button. If it is complete but not rewarded, the button is enabled
				// and the reward amounts are stored. If it is complete and rewarded, the button
				// shows but is disabled.
				if( userQuestData.condition_completed != Convert.ToInt32(GameCommon.QuestConditionComplete.Complete))	// 미완료
				{
					color = "e7f6fb";
					spriteAtlasAddNum = string.Empty;
					desColor = "92a4a9";
					desConditionColor = "98d9ea";
					
					spBg.spriteName = "pop_basic_quest_pan1";
					spState.spriteName = "pop_basic_quest_label1";
					lbStateLabel.text = "수행중";
					lbStateLabel.effectColor = new Color32(23,96,120,255);
					lbTitle.text = questInfo.questname;
					// questdesc becomes part of the format string. A {1} inside it takes
					// desConditionColor, and a stray brace would make string.Format throw.
					lbContext.text = string.Format("[{0}]"+questInfo.questdesc+"[-]",desColor,desConditionColor);
					spGauge.spriteName = "pop_basic_quest_bar2";
					lbGaugeLabel.text = "[7ebfcc]" + userQuestData.condition_value + "[-] / " + questInfo.required_condition;
					btnReward.gameObject.SetActive (false);
				}
				else if( userQuestData.condition_completed == Convert.ToInt32(GameCommon.QuestConditionComplete.Complete) && userQuestData.rewarded != Convert.ToInt32(GameCommon.QuestRewardComplete.Complete))	// 완료이면서 보상을 받지 않은 경우
				{
					color = "e7f6fb";
					spriteAtlasAddNum = string.Empty;
					desColor = "92a4a9";
					desConditionColor = "98d9ea";
					
					spBg.spriteName = "pop_basic_quest_pan1";
					spState.spriteName = "pop_basic_quest_label3";
					lbStateLabel.text = "[667a82]" + "완료" + "[-]";
					lbStateLabel.effectColor = new Color32(6,40,51,255);
					lbTitle.text = questInfo.questname;
					lbContext.text = string.Format("[{0}]"+questInfo.questdesc+"[-]",desColor,desConditionColor);
					spGauge.spriteName = "pop_basic_quest_bar2";
					lbGaugeLabel.text = "[7ebfcc]" + userQuestData.condition_value + " / " + questInfo.required_condition + "[-]";
					btnReward.gameObject.SetActive (true);
					btnReward.isEnabled = true;
					lbRewardLabel.text = "보상받기";

					reward_crystal = questInfo.reward_crystal;
					reward_gas = questInfo.reward_gas;
					reward_antimatter = questInfo.reward_antimatter;
				}
				else	// 완료이면서 보상받은 경우
				{
					color = "7c7c7c";
					spriteAtlasAddNum = "-2";
					desColor = "6d6d6d";
					desConditionColor = "6d6d6d";
					
					spBg.spriteName = "pop_basic_quest_pan2";
					spState.spriteName = "pop_basic_quest_label2";
					lbStateLabel.text = "[989898]" + "완료" + "[-]";
					lbStateLabel.effectColor = new Color32(42,52,55,255);
					lbTitle.text = "[707779]" + questInfo.questname + "[-]";
					lbContext.text = string.Format("[{0}]"+questInfo.questdesc+"[-]",desColor,desConditionColor);
					spGauge.spriteName = "pop_basic_quest_bar3";
					lbGaugeLabel.text = "[868686]" + userQuestData.condition_value + " / " + questInfo.required_condition + "[-]";
					btnReward.gameObject.SetActive (true);
					btnReward.isEnabled = false;
					lbRewardLabel.text = "[808080]보상완료[-]";
				}

				// Star credit has priority and uses only slot 3. With antimatter, crystal, gas and
				// antimatter fill slots 1 to 3. Otherwise crystal and gas go in slots 2 and 3, and
				// slot 1 is hidden.
				if (questInfo.reward_starcredit > 0)
				{
					lbResourceNum1.gameObject.SetActive(false);
					lbResourceNum2.gameObject.SetActive(false);
					lbResourceNum3.gameObject.SetActive(true);

					spResourceNum3Icon.spriteName = "icon_resoure5" + spriteAtlasAddNum;
					// The #,##0 format adds group separators, so 12345 shows as 12,345.
					lbResourceNum3.text = string.Format("[" + color + "]{0:#,##0}[-]", questInfo.reward_starcredit);
				}
				else if (questInfo.reward_antimatter > 0)
				{
					lbResourceNum1.gameObject.SetActive(true);
					lbResourceNum2.gameObject.SetActive(true);
					lbResourceNum3.gameObject.SetActive(true);

					spResourceNum1Icon.spriteName = "icon_resoure2" + spriteAtlasAddNum;
					spResourceNum2Icon.spriteName = "icon_resoure3" + spriteAtlasAddNum;
					spResourceNum3Icon.spriteName = "icon_resoure4" + spriteAtlasAddNum;
					lbResourceNum1.text = string.Format("[" + color + "]{0:#,##0}[-]", questInfo.reward_crystal);
					lbResourceNum2.text = string.Format("[" + color + "]{0:#,##0}[-]", questInfo.reward_gas);
					lbResourceNum3.text = string.Format("[" + color + "]{0:#,##0}[-]", questInfo.reward_antimatter);
				}
				else
				{
					lbResourceNum1.gameObject.SetActive(false);
					lbResourceNum2.gameObject.SetActive(true);
					lbResourceNum3.gameObject.SetActive(true);

					spResourceNum2Icon.spriteName = "icon_resoure2" + spriteAtlasAddNum;
					spResourceNum3Icon.spriteName = "icon_resoure3" + spriteAtlasAddNum;
					lbResourceNum2.text = string.Format("[" + color + "]{0:#,##0}[-]", questInfo.reward_crystal);
					lbResourceNum3.text = string.Format("[" + color + "]{0:#,##0}[-]", questInfo.reward_gas);
				}

				// A zero requirement hides the gauge, which also avoids dividing by zero below.
				if (questInfo.required_condition > 0)
				{
					spGaugeBg.gameObject.SetActive(true);
					// The bar is scaled on x by progress over the requirement. For example, 3 of
					// 10 gives a scale of 0.3.
					spGauge.transform.localScale = new Vector3((float)userQuestData.condition_value / questInfo.required_condition, 1, 1);
				}
				else
				{
                    spGaugeBg.gameObject.SetActive(false);
				}
			}
		}
	}
	
	public void OnClickRewardBtn()
	{
		// A questno of zero means Init never found a quest.
		if (questno > 0) 
		{
			// The check fails if any one of crystal, gas or antimatter would go over its maximum
			// after adding the stored reward.
			if( (GenericSingleton<UserInfo>.Instance.crystal_updater.GetCurrentValue() + reward_crystal) > GenericSingleton<UserInfo>.Instance.crystal_max ||
			    (GenericSingleton<UserInfo>.Instance.gas_updater.GetCurrentValue() + reward_gas) > GenericSingleton<UserInfo>.Instance.gas_max ||
			    (GenericSingleton<UserInfo>.Instance.antimatter_updater.GetCurrentValue() + reward_antimatter) > GenericSingleton<UserInfo>.Instance.antimatter_max)
			{
				GameObject go = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
				if (go != null) {
					// The popup receives this GameObject and the method name, so
					// OnClickRewardBtnConfirmOk is called only on OK.
					go.GetComponent<OkCancelPopup>().Init(this.gameObject, "OnClickRewardBtnConfirmOk", null, "보상받는 자원이 저장고를 초과합니다.\n그래도 받으시겠습니까?");
					go.SetActive(true);
				}
			}
			else
			{
				OnClickRewardBtnConfirmOk();

				// The button sound plays only on the direct path, not when the popup is shown.
				SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
			}
		}
	}

	public void OnClickRewardBtnConfirmOk()
	{
		// The receiver is taken from the great-grandparent transform, so this panel must sit
		// exactly three levels below the object that has a NetworkMessageReceiver.
		NetworkMessageReceiver receiver = transform.parent.parent.parent.GetComponent<NetworkMessageReceiver>();
		
		WWWForm form = new WWWForm();
		// Only the quest number is sent, so the server decides the amounts. The locally stored
		// rewards are used only for the capacity check.
		form.AddField("questno", questno);
		NetworkManager.Instance.SendPacketToGameServer(receiver, "get_quest_reward", form, true);
	}
}

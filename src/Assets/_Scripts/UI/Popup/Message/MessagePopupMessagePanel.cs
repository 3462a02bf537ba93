/*
 * Init fills every field from one server JSON message, places the row by its index and looks up
 * the texts and rewards by message_type; OnClickReward then relies on the stored messageno and
 * rewarded values. rewarded is set only in Init, so the button state shown stays as Init left it.
 */
using UnityEngine;
using System;
using SimpleJSON;

// 메세지 팝업의 메세지 한 줄. 제목과 내용은 message 테이블(MessageInfo)의 message_type 으로 찾고,
// 보상이 있으면 받기 버튼으로 get_message_reward 를 보낸다 (응답은 MessagePopup 이 처리).
public class MessagePopupMessagePanel : MonoBehaviour
{
	public UILabel lbTitle;
	public UILabel lbText;
	public UILabel lbRegTime;
	public UILabel lbReward;
	public GameObject objRewardBtn;
	public GameObject objRewarded;

	public int message_type = 0;

	private long messageno = 0;
	private int regdate = 0;
	private int rewarded = 0;
	private int reward_starcredit = 0;
	private int reward_shop_item = 0;

	public void Init(JSONNode message, int _message_idx)
	{
		// Rows stack down 130 units apart from y = -30 at index 1, so index 3 sits at -290.
		transform.localPosition = new Vector3(0.0f, -30.0f - 130.0f * (_message_idx - 1), 0.0f);

		messageno = message["messageno"].AsLong;
		message_type = message["message_type"].AsInt;
		rewarded = message["rewarded"].AsInt;

		// A regdate of 0 or less stays 0 instead of being converted.
		if (message["regdate"].AsInt > 0)
		{
			regdate = GameManager.Instance.ServerTimeToClientTime(message["regdate"].AsInt);
		}
		else
		{
			regdate = 0;
		}

		int gap = (int)(DateTime.Now - GameUtils.ToDateTime(regdate)).TotalSeconds;
		// A regdate later than the local clock shows as 0 seconds ago.
		if (gap < 0) gap = 0;

		// 문구와 보상은 테이블에서
		string title = string.Empty;
		string text = string.Empty;
		reward_starcredit = 0;
		reward_shop_item = 0;
		// An unknown message_type leaves the texts empty and both rewards at zero, so no reward
		// shows.
		if (GameManager.Instance.messageInfos.ContainsKey(message_type))
		{
			MessageInfo info = GameManager.Instance.messageInfos[message_type];
			title = info.title;
			text = info.message_text;
			reward_starcredit = info.reward_starcredit;
			reward_shop_item = info.reward_shop_item;
		}

		lbTitle.text = title;
		lbText.text = text;
		lbRegTime.text = string.Format("[a0b7bf]{0} 전[-]", GameUtils.SecondsToTimeString(gap, true));

		bool hasReward = (reward_starcredit > 0 || reward_shop_item > 0);
		if (hasReward)
		{
			lbReward.gameObject.SetActive(true);
			// Star credit wins when both rewards are set; the shop item name shows only without a
			// credit reward.
			if (reward_starcredit > 0)
			{
				lbReward.text = string.Format("[ff0079]{0:#,##0}스타크레딧[-]", reward_starcredit);
			}
			else if (GameManager.Instance.shopItemInfos.ContainsKey(reward_shop_item))
			{
				lbReward.text = GameManager.Instance.shopItemInfos[reward_shop_item].name;
			}
			else
			{
				lbReward.text = string.Empty;
			}
		}
		else
		{
			lbReward.gameObject.SetActive(false);
		}

		// The button shows only for an unclaimed reward and the claimed mark only for a claimed
		// one; neither shows without a reward.
		objRewardBtn.SetActive(hasReward && rewarded == 0);
		objRewarded.SetActive(hasReward && rewarded != 0);
	}

	public void OnClickReward()
	{
		// Does nothing without a positive messageno or when Init saw the reward as claimed.
		if (messageno <= 0 || rewarded != 0)
			return;

		// The request goes out only when the MessagePopup is found, as it takes the reply; the
		// tutorial event and sound happen either way.
		GameObject objMessagePopup = UIManager.Instance.GetInstantPanelPopup("UI", "MessagePopup", false);
		if (objMessagePopup != null)
		{
			WWWForm form = new WWWForm();
			form.AddField("messageno", messageno.ToString());
			NetworkManager.Instance.SendPacketToGameServer(objMessagePopup.GetComponent<MessagePopup>(), "get_message_reward", form, true);
		}

		UIManager.Instance.sceneBase.SetTutorialEvent("clickmessagereward", null, message_type);
		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
	}
}

/*
 * Displays the countdown for the preparation phase or the battle. Init sets the caption and a
 * starting value of 60 or 300 seconds. Once PlayInfo reports setup_ok, Update refreshes at most
 * every 0.1 s from PlayInfo's server tick or registration time until the count hits zero, and
 * ShowRemainTime formats the value. When preparation time runs out, it calls PlayScript.EndBattle.
 */
using UnityEngine;

public class PlayTimer : MonoBehaviour 
{
	public GameObject showHandlerObject;

	public GameObject timerContainer;
	public UILabel lbTimeLabel;
	public UILabel lbMinute;
	public UILabel lbMinuteColon;
	public UILabel lbSecond;

	private bool battle_started = false;
	private bool timer_ended = false;
	private float lastupdatetime = 0f;

	/// <summary>
	/// X offset applied to timerContainer while the minutes are hidden.
	/// </summary>
	public int containerShiftUnder60 = -20;

	public void Init(bool _battle_started)
	{
		battle_started = _battle_started;
		timer_ended = false;
		lastupdatetime = 0f;

		if(battle_started)
		{
			lbTimeLabel.text = "전투시간";
			ShowRemainTime(300);
		}
		else
		{
			lbTimeLabel.text = "준비시간";
			ShowRemainTime(60);
		}
	}

	public void ShowRemainTime(int timeremain)
	{
		// Hours are dropped: 125 shows 02:05, 3700 shows 01:40, and values under 60 show seconds
		// only.
		int remain_sec = timeremain % 60;
		int remain_min = (timeremain % 3600) / 60;
		if(remain_min > 0)
		{
			// shift container
			timerContainer.transform.localPosition = new Vector3(0, 0, 0);

			// normal timer : min, colon, sec
			lbMinute.gameObject.SetActive(true);
			lbMinuteColon.gameObject.SetActive(true);
			lbMinute.text = string.Format("{0:00}", remain_min); 
			lbSecond.text = string.Format("{0:00}", remain_sec); 
		}
		else
		{
			// shift container
			timerContainer.transform.localPosition = new Vector3(containerShiftUnder60, 0, 0);

			// minute hide 60s same with 59s
			lbMinute.gameObject.SetActive(false);
			lbMinuteColon.gameObject.SetActive(false);
			lbMinute.text = string.Empty; 
			lbSecond.text = string.Format("{0:00}", remain_sec); 
		}
	}

	void Update()
	{
		if(GenericSingleton<PlayInfo>.Instance.setup_ok && !timer_ended)
		{
			// A lastupdatetime of 0 forces an immediate refresh after Init.
			if(lastupdatetime == 0f || lastupdatetime + 0.1f <= Time.time)
			{
				lastupdatetime = Time.time;

				if(battle_started)
				{
					// Two server ticks count as one second, so server_timeid 100 gives 250 seconds
					// (04:10). At 600 or more, the timer stops at 0.
					int i_remain = (600 - GenericSingleton<PlayInfo>.Instance.server_timeid) / 2;

					if(i_remain > 0)
					{
						ShowRemainTime(i_remain);
					}
					else 
					{
						ShowRemainTime(0);
						timer_ended = true;
					}
				}
				else
				{
					//시간 받아서 서버시간과 계산
					System.DateTime dt1 = GameUtils.ToDateTime(GenericSingleton<PlayInfo>.Instance.regtime + 60);
					System.TimeSpan ts = dt1 - System.DateTime.Now;
					int remain = (int)ts.TotalSeconds;
					if(remain >= 0)
					{
						ShowRemainTime(remain);
						
					}
					else 
					{
						ShowRemainTime(0);
						UIManager.Instance.uiRoot.GetComponent<PlayScript>().EndBattle();
						// Setting timer_ended stops all further Update work, so EndBattle runs
						// once per Init.
						timer_ended = true;
					}
				}
			}
		}
	}
}

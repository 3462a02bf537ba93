/*
 * Shows the remaining shield time from UserInfo as an hours:minutes:seconds countdown, refreshing
 * the labels at most once per second from Update. Leading parts that are zero are hidden, and the
 * container shifts left so the shorter text stays in place. The whole display object is hidden
 * when there is no shield or it has run out.
 */
using System;
using UnityEngine;

public class ShieldTimer : MonoBehaviour
{
	public GameObject showHandlerObject;
	public GameObject timerContainer;
	public UILabel lbTime;
	public UILabel lbTimeColon;
	public UILabel lbMinute;
	public UILabel lbMinuteColon;
	public UILabel lbSecond;
	private float lastupdatetime;
	public int containerShiftUnder3600 = -20;
	public int containerShiftUnder60 = -40;
	private void Update()
	{
		if (GenericSingleton<UserInfo>.Instance.shieldtime > 0)
		{
			// Zero means no refresh has happened yet, so the first frame with a shield draws at
			// once. After that the labels are redrawn about once per second.
			if (this.lastupdatetime == 0f || this.lastupdatetime + 1f <= Time.time)
			{
				this.lastupdatetime = Time.time;
				// Whole seconds left until the shield's end time, truncated. Zero or negative
				// means it has expired.
				int num = (int)(GameUtils.ToDateTime(GenericSingleton<UserInfo>.Instance.shieldtime) - DateTime.Now).TotalSeconds;
				if (num > 0)
				{
					if (this.showHandlerObject != null && !this.showHandlerObject.activeSelf)
					{
						this.showHandlerObject.SetActive(true);
					}
					// For 3725 seconds: hours 1, seconds 3725 % 60 = 5, minutes (3725 - 3600) / 60
					// = 2, shown as 1:02:05.
					int num2 = num / 3600;
					int num3 = num % 60;
					int num4 = (num - num2 * 3600) / 60;
					if (num2 > 0)
					{
						this.timerContainer.transform.localPosition = new Vector3(0f, 0f, 0f);
						this.lbTime.gameObject.SetActive(true);
						this.lbTimeColon.gameObject.SetActive(true);
						this.lbMinute.gameObject.SetActive(true);
						this.lbMinuteColon.gameObject.SetActive(true);
						this.lbTime.text = num2.ToString();
						this.lbMinute.text = string.Format("{0:00}", num4);
						this.lbSecond.text = string.Format("{0:00}", num3);
					}
					else if (num4 > 0)
					{
						// Under an hour only minutes and seconds show, so the container moves by
						// containerShiftUnder3600 (default -20) to make up for the hidden hour
						// label.
						this.timerContainer.transform.localPosition = new Vector3((float)this.containerShiftUnder3600, 0f, 0f);
						this.lbTime.gameObject.SetActive(false);
						this.lbTimeColon.gameObject.SetActive(false);
						this.lbMinute.gameObject.SetActive(true);
						this.lbMinuteColon.gameObject.SetActive(true);
						this.lbTime.text = string.Empty;
						this.lbMinute.text = string.Format("{0:00}", num4);
						this.lbSecond.text = string.Format("{0:00}", num3);
					}
					else
					{
						this.timerContainer.transform.localPosition = new Vector3((float)this.containerShiftUnder60, 0f, 0f);
						this.lbTime.gameObject.SetActive(false);
						this.lbTimeColon.gameObject.SetActive(false);
						this.lbMinute.gameObject.SetActive(false);
						this.lbMinuteColon.gameObject.SetActive(false);
						this.lbTime.text = string.Empty;
						this.lbMinute.text = string.Empty;
						this.lbSecond.text = string.Format("{0:00}", num3);
					}
				}
				else if (this.showHandlerObject != null)
				{
					this.showHandlerObject.SetActive(false);
				}
			}
		}
		else if (this.showHandlerObject != null)
		{
			this.showHandlerObject.SetActive(false);
		}
	}
}

/*
 * Once a second, shows the time left until targettime as two number-and-unit label pairs. It picks
 * the two largest units (days and hours, hours and minutes, minutes and seconds), or seconds
 * alone, and shifts the ending tag to fit. When time runs out it shows noneText. If the receiver
 * is active and has a method name, it is sent that message and targettime is cleared.
 */
using UnityEngine;

public class RemainTimer : MonoBehaviour
{
	// 형식 "100일 23시간"
	public UILabel lbTime1;
	public UILabel lbTime1Text;
	public UILabel lbTime2;
	public UILabel lbTime2Text;
	public FloatingAlign floatingAlignEndingTag;	// "종료"

	private float lastupdatetime = 0;

	private int targettime = 0;

	private GameObject receiver;
	private string complete_function;

	/// <summary>
	/// 문구
	/// </summary>
	public string dayText = "일";
	public string hourText = "시간";
	public string minuteText = "분";
	public string secondText = "초";
	public string noneText = "없음";

	/// <summary>
	/// Calling Init again restarts the timer with a new target; a target of 0 or less shows
	/// noneText.
	/// </summary>
	public void Init(int _targettime, GameObject _receiver = null, string _complete_function = null)
	{
		this.targettime = _targettime;

		this.receiver = _receiver;
		this.complete_function = _complete_function;
	}

	// Update is called once per frame
	void Update ()
	{
		// A lastupdatetime of 0 forces an update on the first frame instead of after a second.
		if(this.lastupdatetime == 0 || this.lastupdatetime + 1 <= Time.time)
		{
			this.lastupdatetime = Time.time;

			if(this.targettime > 0)
			{
				// The target is converted by GameUtils.ToDateTime and compared with local
				// DateTime.Now; fractional seconds are truncated.
				int remainsecond = (int)(GameUtils.ToDateTime(this.targettime)-System.DateTime.Now).TotalSeconds;

				if(remainsecond > 0)
				{
					// Example: 93,784 seconds gives 1 day, 2 hours, 3 minutes and 4 seconds, shown
					// as days and hours.
					int remainday = remainsecond/86400;
					int remainhour = (remainsecond%86400)/3600;
					int remainminute = (remainsecond%3600)/60;
					int remainsec = remainsecond%60;

					// 1일이 남으면
					if(remainday > 0)
					{
						this.lbTime1.text = string.Format("{0:0}", remainday);
						this.lbTime1Text.text = this.dayText;
						this.lbTime1Text.fontSize = 11;

						this.lbTime2.text = string.Format("{0:0}", remainhour);
						this.lbTime2Text.text = this.hourText;

						// 종료 고정 위치
						this.floatingAlignEndingTag.offsetX = 0;
					}
					else if(remainhour > 0)
					{
						this.lbTime1.text = string.Format("{0:0}", remainhour);
						this.lbTime1Text.text = this.hourText;
						this.lbTime1Text.fontSize = 11;

						this.lbTime2.text = string.Format("{0:0}", remainminute);
						this.lbTime2Text.text = this.minuteText;

						// 종료 고정 위치
						this.floatingAlignEndingTag.offsetX = 0;
					}
					else if(remainminute > 0)
					{
						this.lbTime1.text = string.Format("{0:0}", remainminute);
						this.lbTime1Text.text = this.minuteText;
						this.lbTime1Text.fontSize = 11;

						this.lbTime2.text = string.Format("{0:0}", remainsec);
						this.lbTime2Text.text = this.secondText;

						// 종료 고정 위치
						this.floatingAlignEndingTag.offsetX = 0;
					}
					else
					{
						// Under a minute only one pair is used, so lbTime2 is cleared and the
						// ending tag moves 15 to the left.
						this.lbTime1.text = string.Format("{0:0}", remainsec);
						this.lbTime1Text.text = this.secondText;
						this.lbTime1Text.fontSize = 11;

						this.lbTime2.text = string.Empty;
						this.lbTime2Text.text = string.Empty;

						// 종료 고정 위치
						this.floatingAlignEndingTag.offsetX = -15.0f;
					}
				}
				else
				{
					this.lbTime1.text = string.Empty;
					this.lbTime1Text.text = this.noneText;
					this.lbTime1Text.fontSize = 13;

					this.lbTime2.text = string.Empty;
					this.lbTime2Text.text = string.Empty;

					// 종료 고정 위치
					this.floatingAlignEndingTag.offsetX = -10.0f;

					// 타이머가 종료됐다고 리시버로 알려줌.
					if(this.receiver != null && this.receiver.activeInHierarchy == true && this.complete_function != null)
					{
						// Zeroing targettime after notifying stops the message from being resent
						// every second. While the receiver is inactive, targettime is kept and the
						// notice is tried again on later ticks.
						this.receiver.SendMessage(this.complete_function);

						// 타이머가 종료됐다고 리시버로 알려준 이후에는 targettime가 0이 된다.
						this.targettime = 0;
					}
				}
			}
			else
			{
				// noneText goes in lbTime1Text at the larger font size 13, with the number label
				// left empty.
				this.lbTime1.text = string.Empty;
				this.lbTime1Text.text = this.noneText;
				this.lbTime1Text.fontSize = 13;

				this.lbTime2.text = string.Empty;
				this.lbTime2Text.text = string.Empty;

				// 종료 고정 위치
				this.floatingAlignEndingTag.offsetX = -10.0f;
			}
		}
	}
}

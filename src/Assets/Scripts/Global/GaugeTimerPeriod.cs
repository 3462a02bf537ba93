using UnityEngine;

// 본부 HUD 의 에너지 게이지. 매 프레임 TimerPeriodUpdater 로 현재 에너지를 계산해서
// "현재 / 최대"(Label), 막대(GaugeBar), 다음 1 충전까지 남은 시간(Time)을 보여준다.
// 에너지 무제한 시각(unlimited_time) 전까지는 막대를 가득 채우고 충전 시간은 감춘다.
public class GaugeTimerPeriod : MonoBehaviour
{
	TimerPeriodUpdater updater;
	int unlimited_time = 0;

	UILabel lbAmount;
	UILabel lbTime;
	UISprite spGaugeBar;

	public void Init(TimerPeriodUpdater _updater, int _unlimited_time)
	{
		updater = _updater;
		unlimited_time = _unlimited_time;

		if (lbAmount == null && transform.Find("Label") != null)
			lbAmount = transform.Find("Label").GetComponent<UILabel>();
		if (lbTime == null && transform.Find("Time") != null)
			lbTime = transform.Find("Time").GetComponent<UILabel>();
		if (spGaugeBar == null && transform.Find("GaugeBar") != null)
			spGaugeBar = transform.Find("GaugeBar").GetComponent<UISprite>();

		Refresh();
	}

	void Update()
	{
		if (updater == null)
			return;

		Refresh();
	}

	void Refresh()
	{
		int current = updater.GetCurrentValue();
		int max = GenericSingleton<UserInfo>.Instance.userenergymax;
		bool unlimited = (unlimited_time > GameUtils.GetCurrentTimestamp());

		if (lbAmount != null)
			lbAmount.text = string.Format("{0:#,##0} / {1:#,##0}", current, max);

		if (spGaugeBar != null)
		{
			float ratio = unlimited ? 1f : ((max > 0) ? Mathf.Clamp((float)current / (float)max, 0f, 1f) : 0f);
			spGaugeBar.transform.localScale = new Vector3(ratio, 1f, 1f);
		}

		if (lbTime != null)
		{
			// 충전중일 때만 다음 1 충전까지 남은 시간 (가득 찼거나 충전되지 않으면 int.MaxValue)
			int remain = updater.GetSatisfyTime(current + 1);
			if (!unlimited && current < max && remain > 0 && remain < int.MaxValue)
				lbTime.text = string.Format("{0:0}:{1:00}", remain / 60, remain % 60);
			else
				lbTime.text = string.Empty;
		}
	}
}

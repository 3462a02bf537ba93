using UnityEngine;

// 본부 HUD 의 자원(수정/가스/반물질) 게이지. 매 프레임 TimerResourceUpdater 로 현재 보유량을 계산해서
// 숫자(Label)와 보유량/최대량 막대(GaugeBar)로 보여준다.
public class GaugeTimerResource : MonoBehaviour
{
	TimerResourceUpdater updater;

	UILabel lbAmount;
	UISprite spGaugeBar;

	int shownValue = -1;		// 라벨에 보이고 있는 값 (변화가 있으면 목표값까지 늘어나거나 줄어든다)

	public void Init(TimerResourceUpdater _updater, bool _showIncreasing)
	{
		updater = _updater;

		if (lbAmount == null && transform.Find("Label") != null)
			lbAmount = transform.Find("Label").GetComponent<UILabel>();
		if (spGaugeBar == null && transform.Find("GaugeBar") != null)
			spGaugeBar = transform.Find("GaugeBar").GetComponent<UISprite>();

		// 처음이거나 연출이 필요없으면 바로 현재값
		if (!_showIncreasing || shownValue < 0)
			shownValue = updater.GetCurrentValue();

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

		// IncreasingNumberLabel 과 같은 방식으로 목표값을 따라간다
		if (shownValue + 100 < current || shownValue - 100 > current)
			shownValue += (int)((current - shownValue) * 0.15f);
		else if (shownValue < current)
			shownValue++;
		else if (shownValue > current)
			shownValue--;

		if (lbAmount != null)
			lbAmount.text = string.Format("{0:#,##0}", shownValue);

		if (spGaugeBar != null)
		{
			int max = GetMaxValue();
			float ratio = (max > 0) ? Mathf.Clamp((float)current / (float)max, 0f, 1f) : 0f;
			spGaugeBar.transform.localScale = new Vector3(ratio, 1f, 1f);
		}
	}

	// 이 게이지가 보여주는 자원의 최대 보유량 (UserInfo 의 같은 updater 를 찾아서)
	int GetMaxValue()
	{
		UserInfo userInfo = GenericSingleton<UserInfo>.Instance;
		if (updater == userInfo.crystal_updater) return userInfo.crystal_max;
		if (updater == userInfo.gas_updater) return userInfo.gas_max;
		if (updater == userInfo.antimatter_updater) return userInfo.antimatter_max;
		return 0;
	}
}

/*
 * Shows the five-day login reward panel. Init reads the current day from the shared UserInfo
 * singleton, fills in the titles and reward texts, and highlights the current day while switching
 * on the check marks for it and every earlier day. Update drives the timing from the Time.time
 * stamp that Init records: about half a second later it plays a sound and restarts the tweens
 * under the current day's check mark, once. A background click only sets a flag. Update acts on it
 * once at least one second has passed since Init, either messaging the parent object or, with no
 * parent, hiding this popup.
 */
using UnityEngine;

public class DailyRewardPopup : MonoBehaviour {

	public UILabel lbTitle;
	public UILabel lbBottomDesc;

	public UILabel lb1DayTitle;
	public UILabel lb1DayDesc;
	public UISprite sp1DayReward;
	public UISprite sp1DayCheck;

	public UILabel lb2DayTitle;
	public UILabel lb2DayDesc;
	public UISprite sp2DayReward;
	public UISprite sp2DayCheck;

	public UILabel lb3DayTitle;
	public UILabel lb3DayDesc;
	public UISprite sp3DayReward;
	public UISprite sp3DayCheck;

	public UILabel lb4DayTitle;
	public UILabel lb4DayDesc;
	public UISprite sp4DayReward;
	public UISprite sp4DayCheck;

	public UILabel lb5DayTitle;
	public UILabel lb5DayDesc;
	public UISprite sp5DayReward;
	public UISprite sp5DayCheck;

	/// <summary>
	/// Object that receives the NextPopupCallback message on dismissal; when it is null the popup
	/// deactivates its own GameObject instead.
	/// </summary>
	GameObject parentObj = null;

	/// <summary>
	/// Time.time captured in Init; both the 0.5 second animation delay and the 1 second earliest
	/// dismissal are measured from it.
	/// </summary>
	float startTimer = 0f;
	/// <summary>
	/// Keeps the check-mark sound and animation to a single frame after the delay passes.
	/// </summary>
	bool aniStarted = false;
	bool rewardChecked = false;

	/// <summary>
	/// Current day in the five-day cycle; only the values 1 to 5 select a layout in Init.
	/// </summary>
	int daily_point_now = 0;
	int daily_point_type = 0;

	/// <summary>
	/// Resets the timer and both flags, so calling Init again restarts the animation and dismissal
	/// sequence from scratch.
	/// </summary>
	public void Init(GameObject _parentObj)
	{
		parentObj = _parentObj;
		startTimer = Time.time;
		aniStarted = false;
		rewardChecked = false;

		daily_point_now = GenericSingleton<UserInfo>.Instance.daily_point_now;
		daily_point_type = GenericSingleton<UserInfo>.Instance.daily_point_type;

		lbTitle.text = "일일 접속 보상";
		// Bracketed hex codes are label color tags, and [-] closes the most recent one.
		lbBottomDesc.text = "[75858b]출석체크 보상은 메세지에서 확인할 수 있습니다.[-]";

		lb1DayTitle.text = "1 DAY";
		lb2DayTitle.text = "2 DAY";
		lb3DayTitle.text = "3 DAY";
		lb4DayTitle.text = "4 DAY";
		lb5DayTitle.text = "5 DAY";

			// Reward texts for days 1 to 5, in order; below, each is wrapped in a bright or grey
			// color tag depending on whether its day is the current one.
			string rt1 = "일반스킬카드 1장";
			string rt2 = "스타크레딧 +5";
			string rt3 = "일반스킬카드 2장";
			string rt4 = "스타크레딧 +10";
			string rt5 = "고급스킬카드 1장";

		// All five reward icons are bound to the same shop item atlas.
		ResourceManager.Instance.SetSpriteAtlas("ShopItemAtlas", sp1DayReward, false, 1f);
		ResourceManager.Instance.SetSpriteAtlas("ShopItemAtlas", sp2DayReward, false, 1f);
		ResourceManager.Instance.SetSpriteAtlas("ShopItemAtlas", sp3DayReward, false, 1f);
		ResourceManager.Instance.SetSpriteAtlas("ShopItemAtlas", sp4DayReward, false, 1f);
		ResourceManager.Instance.SetSpriteAtlas("ShopItemAtlas", sp5DayReward, false, 1f);

			// Exactly one day is highlighted: its title gets the blue gradient and its text the
			// bright tag, while every other day gets grey. Check marks are on for the current day
			// and all earlier days, so day 3 shows checks on days 1, 2 and 3. A value outside 1 to
			// 5 leaves every label and check mark as it already was.
			if(daily_point_now == 1)
			{
				lb1DayTitle.gradientBottom = new Color32(37, 171, 202, 255);
				lb2DayTitle.gradientBottom = new Color32(111, 111, 111, 255);
				lb3DayTitle.gradientBottom = new Color32(111, 111, 111, 255);
				lb4DayTitle.gradientBottom = new Color32(111, 111, 111, 255);
				lb5DayTitle.gradientBottom = new Color32(111, 111, 111, 255);

				lb1DayDesc.text = "[13d5ff]"+rt1+"[-]";
				lb2DayDesc.text = "[757575]"+rt2+"[-]";
				lb3DayDesc.text = "[757575]"+rt3+"[-]";
				lb4DayDesc.text = "[757575]"+rt4+"[-]";
				lb5DayDesc.text = "[757575]"+rt5+"[-]";

				sp1DayCheck.gameObject.SetActive(true);
				sp2DayCheck.gameObject.SetActive(false);
				sp3DayCheck.gameObject.SetActive(false);
				sp4DayCheck.gameObject.SetActive(false);
				sp5DayCheck.gameObject.SetActive(false);
			}
			else if(daily_point_now == 2)
			{
				lb1DayTitle.gradientBottom = new Color32(111, 111, 111, 255);
				lb2DayTitle.gradientBottom = new Color32(37, 171, 202, 255);
				lb3DayTitle.gradientBottom = new Color32(111, 111, 111, 255);
				lb4DayTitle.gradientBottom = new Color32(111, 111, 111, 255);
				lb5DayTitle.gradientBottom = new Color32(111, 111, 111, 255);

				lb1DayDesc.text = "[757575]"+rt1+"[-]";
				lb2DayDesc.text = "[13d5ff]"+rt2+"[-]";
				lb3DayDesc.text = "[757575]"+rt3+"[-]";
				lb4DayDesc.text = "[757575]"+rt4+"[-]";
				lb5DayDesc.text = "[757575]"+rt5+"[-]";

				sp1DayCheck.gameObject.SetActive(true);
				sp2DayCheck.gameObject.SetActive(true);
				sp3DayCheck.gameObject.SetActive(false);
				sp4DayCheck.gameObject.SetActive(false);
				sp5DayCheck.gameObject.SetActive(false);
			}
			else if(daily_point_now == 3)
			{
				lb1DayTitle.gradientBottom = new Color32(111, 111, 111, 255);
				lb2DayTitle.gradientBottom = new Color32(111, 111, 111, 255);
				lb3DayTitle.gradientBottom = new Color32(37, 171, 202, 255);
				lb4DayTitle.gradientBottom = new Color32(111, 111, 111, 255);
				lb5DayTitle.gradientBottom = new Color32(111, 111, 111, 255);

				lb1DayDesc.text = "[757575]"+rt1+"[-]";
				lb2DayDesc.text = "[757575]"+rt2+"[-]";
				lb3DayDesc.text = "[13d5ff]"+rt3+"[-]";
				lb4DayDesc.text = "[757575]"+rt4+"[-]";
				lb5DayDesc.text = "[757575]"+rt5+"[-]";

				sp1DayCheck.gameObject.SetActive(true);
				sp2DayCheck.gameObject.SetActive(true);
				sp3DayCheck.gameObject.SetActive(true);
				sp4DayCheck.gameObject.SetActive(false);
				sp5DayCheck.gameObject.SetActive(false);
			}
			else if(daily_point_now == 4)
			{
				lb1DayTitle.gradientBottom = new Color32(111, 111, 111, 255);
				lb2DayTitle.gradientBottom = new Color32(111, 111, 111, 255);
				lb3DayTitle.gradientBottom = new Color32(111, 111, 111, 255);
				lb4DayTitle.gradientBottom = new Color32(37, 171, 202, 255);
				lb5DayTitle.gradientBottom = new Color32(111, 111, 111, 255);

				lb1DayDesc.text = "[757575]"+rt1+"[-]";
				lb2DayDesc.text = "[757575]"+rt2+"[-]";
				lb3DayDesc.text = "[757575]"+rt3+"[-]";
				lb4DayDesc.text = "[13d5ff]"+rt4+"[-]";
				lb5DayDesc.text = "[757575]"+rt5+"[-]";

				sp1DayCheck.gameObject.SetActive(true);
				sp2DayCheck.gameObject.SetActive(true);
				sp3DayCheck.gameObject.SetActive(true);
				sp4DayCheck.gameObject.SetActive(true);
				sp5DayCheck.gameObject.SetActive(false);
			}
			else if(daily_point_now == 5)
			{
				lb1DayTitle.gradientBottom = new Color32(111, 111, 111, 255);
				lb2DayTitle.gradientBottom = new Color32(111, 111, 111, 255);
				lb3DayTitle.gradientBottom = new Color32(111, 111, 111, 255);
				lb4DayTitle.gradientBottom = new Color32(111, 111, 111, 255);
				lb5DayTitle.gradientBottom = new Color32(37, 171, 202, 255);

				lb1DayDesc.text = "[757575]"+rt1+"[-]";
				lb2DayDesc.text = "[757575]"+rt2+"[-]";
				lb3DayDesc.text = "[757575]"+rt3+"[-]";
				lb4DayDesc.text = "[757575]"+rt4+"[-]";
				lb5DayDesc.text = "[13d5ff]"+rt5+"[-]";

				sp1DayCheck.gameObject.SetActive(true);
				sp2DayCheck.gameObject.SetActive(true);
				sp3DayCheck.gameObject.SetActive(true);
				sp4DayCheck.gameObject.SetActive(true);
				sp5DayCheck.gameObject.SetActive(true);
			}
	}

	// Update is called once per frame
	void Update ()
	{
		// True on the first frame more than 0.5 s after Init; the flag keeps it from running
		// again.
		if (startTimer + 0.5f < Time.time && aniStarted == false) {
			aniStarted = true;
			SoundManager.Instance.PlayUISound("로그인 보상 효과음_시그널포함");

			UITweener[] uiTweens;
			// Any day value other than 1 to 4, including 0 or 6, falls through and animates day
			// 5's check mark.
			if(daily_point_now == 1)
				uiTweens = sp1DayCheck.GetComponentsInChildren<UITweener>(true);
			else if(daily_point_now == 2)
				uiTweens = sp2DayCheck.GetComponentsInChildren<UITweener>(true);
			else if(daily_point_now == 3)
				uiTweens = sp3DayCheck.GetComponentsInChildren<UITweener>(true);
			else if(daily_point_now == 4)
				uiTweens = sp4DayCheck.GetComponentsInChildren<UITweener>(true);
			else
				uiTweens = sp5DayCheck.GetComponentsInChildren<UITweener>(true);

			// Calling ResetToBeginning before enabling makes each tween play from its start, not
			// resume from where it last stopped.
			for(int x = 0; x < uiTweens.Length; x++)
			{
				uiTweens[x].ResetToBeginning();
				uiTweens[x].enabled = true;
			}
		}

		// A click made before the one-second mark is held in rewardChecked and acted on as soon as
		// the mark passes.
		if (rewardChecked == true && startTimer + 1f < Time.time)
		{
			if (parentObj != null)
				parentObj.SendMessage("NextPopupCallback");
			else
				gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Only records the click, so the popup still stays up for at least one second after Init.
	/// </summary>
	public void OnClickBg()
	{
		rewardChecked = true;
	}
}

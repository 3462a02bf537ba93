/*
 * Init records the receiver, timings and background strength, then restarts the clock at alpha 0.
 * Update derives alpha from Time.time each frame until the time runs out, sends the message once,
 * and then does nothing more. SetAlpha applies one ratio to both widgets.
 */
using UnityEngine;

// 화면 전체에 나레이션 문구를 띄운다 (튜토리얼 리플레이의 시작/마지막 장면, PlayScript)
// 나타나고(fadeIn) showTime 초 뒤에 (fadeOut 이면 사라진 다음) 리시버의 함수를 자신의 GameObject 와 함께 부른다
public class FullscreenNarration : MonoBehaviour
{
	public UISprite spBackground;
	public UILabel lbNarrationLabel;

	const float translucentBackgroundAlpha = 0.6f;		// 검은 배경이 아닐때 (전투가 비쳐 보임)

	GameObject receiver;
	string timeOverFunction;

	float startTime = 0f;
	float showTime = 0f;
	float fadeInTime = 0f;
	float fadeOutTime = 0f;
	bool fadeOut = false;
	float backgroundAlpha = 1f;
	bool timeOver = false;

	public void Init(GameObject _receiver, string _timeOverFunction, float _showTime, string _text, float _fadeInTime, float _fadeOutTime, bool _fadeOut, bool _blackBackground = false)
	{
		receiver = _receiver;
		timeOverFunction = _timeOverFunction;
		showTime = _showTime;
		fadeInTime = _fadeInTime;
		fadeOutTime = _fadeOutTime;
		fadeOut = _fadeOut;
		backgroundAlpha = _blackBackground ? 1f : translucentBackgroundAlpha;

		if (lbNarrationLabel != null)
		{
			lbNarrationLabel.text = _text;
		}

		startTime = Time.time;
		timeOver = false;
		SetAlpha(0f);
	}

	void Update()
	{
		if (timeOver)
			return;

		float elapsed = Time.time - startTime;
		// Every phase is measured from Init, so showTime includes the fade-in. With fadeIn 1,
		// showTime 3 and fadeOut 1, alpha rises over 0–1 s, holds until 3 s, reaches 0 at 4 s, and
		// then the message goes. A zero fadeInTime or fadeOutTime skips its branch, so neither
		// division is by zero.
		if (elapsed < fadeInTime)
		{
			SetAlpha(elapsed / fadeInTime);
		}
		else if (elapsed < showTime)
		{
			SetAlpha(1f);
		}
		else if (fadeOut && elapsed < showTime + fadeOutTime)
		{
			SetAlpha(1f - (elapsed - showTime) / fadeOutTime);
		}
		else
		{
			timeOver = true;
			if (fadeOut)
			{
				SetAlpha(0f);
			}

			if (receiver != null && receiver.activeInHierarchy && timeOverFunction != null)
			{
				receiver.SendMessage(timeOverFunction, gameObject);
			}
		}
	}

	void SetAlpha(float ratio)
	{
		if (spBackground != null)
		{
			spBackground.alpha = backgroundAlpha * ratio;
		}
		if (lbNarrationLabel != null)
		{
			lbNarrationLabel.alpha = ratio;
		}
	}
}

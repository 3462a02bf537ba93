/*
 * Runs one alpha tween at a time: ShowCoverImage and FadeOut set its start, end and length through
 * StartFade, and Update moves alpha linearly with elapsed Time.time until the ratio reaches 1. A
 * new call replaces any fade in progress.
 */
using UnityEngine;

// 씬 전환용 화면 덮개 (System/FadeOutCover)
// 씬 시작시 덮개를 보여준 뒤 걷어내고(페이드인), 씬을 떠날때 다시 덮는다(페이드아웃)
public class Fade : MonoBehaviour
{
	public UISprite spCover;

	const float fadeInTime = 0.5f;
	const float fadeOutTime = 0.1f;		// GameManager.CoChangeScene 이 0.1초 기다린 뒤 씬을 바꾼다

	private float fadeStartTime = 0f;
	private float fadeTime = 0f;
	private float fromAlpha = 0f;
	private float toAlpha = 0f;
	private bool fading = false;

	public void ShowCoverImage(bool _show)
	{
		if(spCover == null) return;

		spCover.gameObject.SetActive(_show);
		if(_show)
		{
			spCover.alpha = 1f;
			StartFade(1f, 0f, fadeInTime);
		}
		else
		{
			fading = false;
		}
	}

	public void FadeOut()
	{
		if(spCover == null) return;

		// Starts from the current alpha only when the cover is already up, so a fade out during
		// the fade in continues from where it is.
		float alpha = spCover.gameObject.activeSelf ? spCover.alpha : 0f;
		spCover.gameObject.SetActive(true);
		spCover.alpha = alpha;
		StartFade(alpha, 1f, fadeOutTime);
	}

	void StartFade(float _from, float _to, float _time)
	{
		fromAlpha = _from;
		toAlpha = _to;
		fadeTime = _time;
		fadeStartTime = Time.time;
		fading = true;
	}

	void Update()
	{
		if(!fading || spCover == null) return;

		// A zero fade time finishes on the first frame.
		float ratio = (fadeTime > 0f) ? (Time.time - fadeStartTime) / fadeTime : 1f;
		if(ratio >= 1f)
		{
			fading = false;
			spCover.alpha = toAlpha;
			// 다 걷혔으면 덮개를 끈다
			if(toAlpha <= 0f)
			{
				spCover.gameObject.SetActive(false);
			}
		}
		else
		{
			spCover.alpha = fromAlpha + (toAlpha - fromAlpha) * ratio;
		}
	}
}

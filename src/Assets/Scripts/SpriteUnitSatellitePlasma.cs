/*
 * Adds a plasma charge-up to the satellite. Fire records the shot time, and UpdateCallback, run at
 * the start of each base Update, cycles a six-frame animation on three bullet sprites. For one
 * second after a shot it hides the bullets, then grows them and plays the charge sound once,
 * before returning them to full size. SetLight also switches the top glow.
 */
using UnityEngine;

public class SpriteUnitSatellitePlasma : SpriteUnitSatellite
{
	public UISprite spTopGlow;
	public UISprite spBulletPlasma0;
	public UISprite spBulletPlasma1;
	public UISprite spBulletPlasma2;

	private float fireTime = 0.0f;
	/// <summary>
	/// Makes the charge sound play once per shot, since UpdateCallback runs every frame.
	/// </summary>
	private bool charged = false;

	public override void Fire(TargetPoint _targetPoint, float _damage)
	{
		fireTime = Time.time;
		charged = false;
	}

	public override void UpdateCallback()
	{
		if (spBulletPlasma0 != null && spBulletPlasma1 != null && spBulletPlasma2 != null)
		{
			float frame_time = 0.2f;
			float quotient = Time.time / frame_time;
			int frame_count = 6;
			// Counts six frames per 0.2 s, then wraps to 1..6. For example, t = 0.1 gives (int)4,
			// and 4 % 6 + 1 = 5.
			int frame_number = (int)(quotient * frame_count + 1.0f);
			if (frame_number < 1)
				frame_number = 1;
			frame_number = (frame_number % frame_count) + 1;

			spBulletPlasma0.spriteName = "cannon_plasma_" + string.Format("{0:00}", frame_number);
			spBulletPlasma1.spriteName = "cannon_plasma_" + string.Format("{0:00}", frame_number);
			spBulletPlasma2.spriteName = "cannon_plasma_" + string.Format("{0:00}", frame_number);

			// 에너지 축적중
			if (fireTime + 1.0f > Time.time)
			{
				// For the first 0.3 s after Fire the bullets are invisible.
				if (fireTime + 0.3f > Time.time)
				{
					spBulletPlasma0.alpha = 0.0f;
					spBulletPlasma1.alpha = 0.0f;
					spBulletPlasma2.alpha = 0.0f;
				}
				else
				{
					if (!charged)
					{
						charged = true;

						SoundManager.Instance.PlayEffectSound("플라즈마 위성 중간음_take", 1.0f, 0.5f, 0.3f);
					}
					spBulletPlasma0.alpha = 1.0f;
					spBulletPlasma1.alpha = 1.0f;
					spBulletPlasma2.alpha = 1.0f;

					// The scale grows with the time since firing, from 0.3 up to about 1.0, which
					// meets the full size set once the second has passed.
					float elapsed = Time.time - fireTime;
					spBulletPlasma0.transform.localScale = Vector3.one * elapsed;
					spBulletPlasma1.transform.localScale = Vector3.one * elapsed;
					spBulletPlasma2.transform.localScale = Vector3.one * elapsed;
				}
			}
			else
			{
				spBulletPlasma0.alpha = 1.0f;
				spBulletPlasma1.alpha = 1.0f;
				spBulletPlasma2.alpha = 1.0f;

				spBulletPlasma0.transform.localScale = Vector3.one;
				spBulletPlasma1.transform.localScale = Vector3.one;
				spBulletPlasma2.transform.localScale = Vector3.one;
			}
		}
	}

	public override void SetLight(bool lightOn)
	{
		base.SetLight(lightOn);

		// Repeats the base intact-and-finished test so the glow matches the other lights.
		bool resultLightOn = lightOn && !destroyed && !under_construction;

		if (spTopGlow != null)
		{
			spTopGlow.gameObject.SetActive(resultLightOn);
		}
	}
}

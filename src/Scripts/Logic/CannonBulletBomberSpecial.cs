/*
 * Works like the bomber shot, but adds a shock-wave sprite and a boost flare. On impact both the
 * explosion and the wave are shown and animated over the hit phase, the explosion through ten
 * frames and the wave through six.
 */
using UnityEngine;

public class CannonBulletBomberSpecial : CannonBullet {
	public UISprite spBoostFlare;
	public UISprite spHitWave;

    public void Init(Vector3 _startPos, TargetPoint _targetPoint, float _damage, float _uranium_cannon_damage, float _antimatter_cannon_damage) {
		base.Init(_startPos, _targetPoint, _damage, _uranium_cannon_damage, _antimatter_cannon_damage);
    }

	public override void InitHit() {
		spHit.alpha = 0.0f;
		spHit.gameObject.layer = worldOrigin.gameObject.layer;

		spHitWave.alpha = 0.0f;
		spHitWave.gameObject.layer = worldOrigin.gameObject.layer;

		if(spBoostFlare != null) {
			// Uses dist, which the base Init computes before calling InitHit. Rotating from dist
			// to up is the inverse of the body's rotation.
			spBoostFlare.transform.localRotation = Quaternion.FromToRotation(dist, Vector3.up);
		}
	}

	public override void Hit() {
		spBulletBody.alpha = 0.0f;
		spHit.alpha = 1.0f;
		spHitWave.alpha = 1.0f;

		SoundManager.Instance.PlayEffectSound("미사일 적중음", 0.5f, 0.0f, 0.2f);
	}

	public override void UpdateHit() {
		// 히트 이펙트
		if (spHit != null) {
			float alpha = 1.0f - ((startTime + movingTime + hitTime - Time.time) / hitTime);

			int boom_index = (int)(alpha * 10.0f + 1.0f);
			if(boom_index < 1) {
				boom_index = 1;
			}
			if(boom_index > 10) {
				boom_index = 10;
			}

			spHit.spriteName = "boom_small_" + string.Format("{0:00}", boom_index);
		}

		// 히트 웨이브 이펙트
		if (spHitWave != null) {
			float alpha = 1.0f - ((startTime + movingTime + hitTime - Time.time) / hitTime);

			// Same elapsed fraction as above, but over six frames: 0.25 gives index 2,
			// wave_small_02.
			int wave_index = (int)(alpha * 6.0f + 1.0f);
			if(wave_index < 1) {
				wave_index = 1;
			}
			if(wave_index > 6) {
				wave_index = 6;
			}

			spHitWave.spriteName = "wave_small_" + string.Format("{0:00}", wave_index);
		}
	}

	public override void Show() {
		base.Show();

		spBoostFlare.alpha = 1.0f;
		// The base Init calls InitHit after Show, so the wave made visible here is hidden again
		// until Hit.
		spHitWave.alpha = 1.0f;
	}

	public override void Hide() {
		base.Hide();

		spBoostFlare.alpha = 0.0f;
		spHitWave.alpha = 0.0f;
	}
}

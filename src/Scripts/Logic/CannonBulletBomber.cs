/*
 * A bomber shot variant: the hit sprite keeps its prefab name instead of a cannon hit sprite, a
 * sound plays on impact, and the hit phase steps through ten explosion frames.
 */
using UnityEngine;

public class CannonBulletBomber : CannonBullet {
	public CannonBulletBomber() {
	}

    public void Init(Vector3 _startPos, TargetPoint _targetPoint, float _damage, float _uranium_cannon_damage, float _antimatter_cannon_damage) {
		base.Init(_startPos, _targetPoint, _damage, _uranium_cannon_damage, _antimatter_cannon_damage);
    }

	public override void InitHit() {
		spHit.alpha = 0.0f;
		spHit.gameObject.layer = worldOrigin.gameObject.layer;
	}

	public override void Hit() {
		base.Hit();

		SoundManager.Instance.PlayEffectSound("미사일 적중음", 0.5f, 0.0f, 0.2f);
	}

	public override void UpdateHit() {
			// alpha is the elapsed fraction of the hit phase. For example, 0.25 gives index 3 and
			// sprite boom_small_03, and the clamps hold the index in 1..10.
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
}

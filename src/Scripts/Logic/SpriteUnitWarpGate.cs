/*
 * Shows a warp gate's body sprite and glow according to its level, destroyed and construction
 * flags. Init picks the sprite, SetLight can turn the glow on only for a working gate, and Die
 * switches to the destroyed sprite.
 */
using UnityEngine;

public class SpriteUnitWarpGate : SpriteUnit {
	public UISprite spBody;
	public UISprite spBodyGlow;

	PlayScript playScript;

	bool destroyed = false;
	bool under_construction = false;

	bool inactive = false;

	public void Init(int _unitlevel, bool _destroyed, bool _under_construction) {
		unitlevel = _unitlevel;
		if(unitlevel == 0) {
			inactive = true;
		}
		else {
			inactive = false;
		}

		destroyed = _destroyed;
		under_construction = _under_construction;
		
		// Inactive is checked first, so an inactive gate shows sprite 01 without glow even when
		// flagged destroyed. Otherwise destroyed wins over under construction.
		if(inactive) {
			if(spBody != null) {
				spBody.spriteName = unitid + "01";
			}
			if(spBodyGlow != null) {
				spBodyGlow.gameObject.SetActive(false);
			}
		}
		else if(destroyed == false && under_construction == false) {
			if(spBody != null) {
				spBody.spriteName = unitid + "01";
			}
			if(spBodyGlow != null) {
				spBodyGlow.gameObject.SetActive(true);
			}
		}
		else {
			if(spBody != null) {
				if(destroyed) {
					spBody.spriteName = unitid + "00";
				}
				else if(under_construction) {
					spBody.spriteName = unitid + "01";
				}
			}
			if (spBodyGlow != null) {
				spBodyGlow.gameObject.SetActive(false);
			}
		}
	}

	public override void SetLight(bool lightOn) {
		// Example: lightOn true on a gate under construction still leaves the glow off.
		bool light = lightOn && destroyed == false && under_construction == false && inactive == false;
		if (spBodyGlow != null) {
			spBodyGlow.gameObject.SetActive(light);
		}
	}

	public override void Die(bool _silent) {
		base.Die(_silent);

		if(spBody != null) {
			spBody.spriteName = unitid + "00";
		}
		if(spBodyGlow != null) {
			spBodyGlow.gameObject.SetActive(false);
		}
	}
}

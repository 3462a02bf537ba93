/*
 * Draws one fleet ship from pre-rendered direction sprites and manages the effects attached to it.
 * SetFleetPos places the ship at the fleet position plus its own offset and redraws it at once.
 * Update snaps the fleet heading to one of 16 directions, picks the body and booster sprites by
 * ship type, rotates them by part of the leftover angle, and aims the fire and trail pivots. The
 * other methods create effect objects lazily under a TrailPanel found two levels up the hierarchy,
 * and switch force-field, shield, warp, power-up and hallucination visuals on and off.
 */
using UnityEngine;

public class SpriteUnitShip : SpriteUnit {
	public int specializationId = 11;

	public enum ShipType
	{
		Normal,
		Hired,
		Lora,
	}

	public ShipType shipType = ShipType.Normal;	

	public bool shareBooster=false;						// 부스터 모양을 모함과 정찰기를 공유하는가?
	public bool useLoraShipBooster = false;             // 로라 전용 부스터를 사용하는가?

	public UISprite spBody;
	public UISprite spBooster;
	public UISprite spTrailBooster01;
	public UISprite spTrailBooster02;
	public Material trailShaderNormal;
	public Material trailShaderPower;
	public string trailBoosterNormal = "boost_probe_fire";
	public string trailBoosterPower = "boost_probe_fire_red";

	public string powerUpFlareName;
	public float powerUpFlareScale;

	
	float fleetAngle = 0.0f;		// in 라디안 0 ~ 2파이
	Vector3 pos = Vector3.zero;
	Vector3 fleetPos = Vector3.zero;

	float viewAngle = 0.0f;		// in degree
	float angle = 0.0f;
	/// <summary>
	/// Snapped direction times 10, held as an integer from 225 to 3600 in 22.5-degree steps.
	/// angle225_r is the frame actually drawn after mirroring.
	/// </summary>
	int angle225 = 0;
	int angle225_r = 0;
	/// <summary>
	/// Part of the gap between the real and the snapped direction, applied as an extra sprite
	/// rotation.
	/// </summary>
	float angleDiff = 0.0f;
	Vector3 reflect_scale = Vector3.one;

	Transform trFirePointPivot0;
	Transform trFirePointPivot1;
	Transform trTrailPointPivot;
	public ShipTrail shipTrail = null;

	ForceFieldResistance forceFieldResistance = null;
	public bool useForceFieldResistanceBig = false;
    public float useForceFieldResistanceScale = 1.0f;
	bool isAdjutantSkill = false;

	public bool isEmergencyShield = false;
	GameObject emergencyShieldEffect = null;

	bool isHallucination = false;

	ShipWarpEffect shipWarpEffect = null;
	ShipPowerEffect shipPowerEffect = null;

	public void Init(int _specializationId, Vector3 _pos) {
		specializationId = _specializationId;
		pos = _pos;

		trFirePointPivot0 = transform.Find("Scaler/FirePointPivot0");
		trFirePointPivot1 = transform.Find("Scaler/FirePointPivot1");
		trTrailPointPivot = transform.Find("Scaler/TrailPointPivot");

		if(shipTrail != null) {
			shipTrail.Init();
		}
	}

	public bool useRotation = true;

	void Update() {
		if(useRotation) {
			// Converts the radian heading into the sprite angle, then folds angle into 0..360.
			// Example: fleetAngle 0 gives viewAngle 270 and angle 90.
			viewAngle = fleetAngle * Mathf.Rad2Deg + 360.0f - 90.0f;
			angle = 360.0f - viewAngle;
			if(angle > 360.0f) {
				angle -= 360.0f;
			}
			if(angle < 0.0f) {
				angle += 360.0f;
			}
	
			// p is the nearest of 16 steps. p 0 and 16 mean the same direction, so both end up as
			// 16 and angle225 becomes 3600 rather than 0.
			int p = Mathf.RoundToInt(angle / 22.5f);
			p = (16 + p) % 16;
			if(p == 0) {
				p = 16;
			}
	        angle225 = p * 225;
			// Example: angle 100 snaps to p 4 and angle225 900. Then 90 - 100 + 360 = 350, folded
			// to -10, and scaled to -6.6 degrees.
			angleDiff = (float)angle225 * 0.1f - angle + 360.0f;			// 0.1은 2250 대신 225를 사용하기 위해
			if(angleDiff > 360.0f) {
				angleDiff -= 360.0f;
			}
			if(angleDiff > 180.0f) {
				angleDiff -= 360.0f;
			}
			angleDiff *= 0.66f;
	
			// Directions strictly between 0 and 180 degrees reuse the frame of the mirrored
			// direction 3600 - angle225, with the sprite flipped on x. Angle 90 (angle225 900) is
			// drawn as frame 2700 flipped, while fleetAngle pi gives angle 270, the same frame
			// unflipped.
			if(angle225 > 0 && angle225 < 1800) {		// 왼쪽회전의 경우
				angle225_r = 3600 - angle225;
				reflect_scale.x = -1.0f;
			}
			else{
				angle225_r = angle225;
				reflect_scale.x = 1.0f;
			}
	
			if(shipType == ShipType.Normal) {
				if(spBody!=null) {
					// The sprite name is unitid, then specializationId, then the four-digit frame;
					// frame 2700 gives the suffix _2700.
					spBody.spriteName = unitid + specializationId.ToString() + "_" + string.Format("{0:0000}", angle225_r);
					spBody.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angleDiff);
					spBody.transform.localScale = reflect_scale;
				}
	
				if(spBooster != null) {
					// shareBooster uses the booster frames of specialization 11 for every
					// specialization.
					if(shareBooster) {
						spBooster.spriteName = unitid + "11_" + string.Format("{0:0000}", angle225_r) + "_boost";
						spBooster.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angleDiff);
						spBooster.transform.localScale = reflect_scale;
					}
					else {
						spBooster.spriteName = unitid + specializationId.ToString() + "_" + string.Format("{0:0000}", angle225_r) + "_boost";
						spBooster.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angleDiff);
						spBooster.transform.localScale = reflect_scale;
					}
				}
			}
			else if(shipType == ShipType.Hired) {
				if(spBody!=null) {
					spBody.spriteName = "mer_" + unitid + specializationId.ToString() + "_" + string.Format("{0:0000}", angle225_r);
					spBody.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angleDiff);
					spBody.transform.localScale = reflect_scale;
				}
	
				if(spBooster != null) {
					// Hired ships take their body from the mer_ prefixed set, while their own
					// booster always comes from specialization 21.
					if(shareBooster) {
						spBooster.spriteName = unitid + "11_" + string.Format("{0:0000}", angle225_r) + "_boost";
						spBooster.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angleDiff);
						spBooster.transform.localScale = reflect_scale;
					}
					else {
						spBooster.spriteName = unitid + "21_" + string.Format("{0:0000}", angle225_r) + "_boost";
						spBooster.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angleDiff);
						spBooster.transform.localScale = reflect_scale;
					}
				}
			}
			else if(shipType == ShipType.Lora) {
				if(spBody!=null) {
					spBody.spriteName = unitid + "s_" + string.Format("{0:0000}", angle225_r);
					spBody.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angleDiff);
					spBody.transform.localScale = reflect_scale;
				}

				if(spBooster != null) {
					// Lora ships draw their body from the s-suffixed set. The booster comes from
					// that set only when useLoraShipBooster is on, otherwise from specialization
					// 11.
					if(useLoraShipBooster) {
						spBooster.spriteName = unitid + "s_" + string.Format("{0:0000}", angle225_r) + "_boost";
						spBooster.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angleDiff);
						spBooster.transform.localScale = reflect_scale;
					}
					else {
						spBooster.spriteName = unitid + "11_" + string.Format("{0:0000}", angle225_r) + "_boost";
						spBooster.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angleDiff);
						spBooster.transform.localScale = reflect_scale;
					}
				}
			}
	
			// The pivots follow the unsnapped viewAngle, so fire and trail points track the real
			// heading rather than the drawn frame.
			if(trFirePointPivot0 != null) {
				trFirePointPivot0.localRotation = Quaternion.Euler(55.18f, 0.0f, viewAngle);
			}
			if(trFirePointPivot1 != null) {
				trFirePointPivot1.localRotation = Quaternion.Euler(55.18f, 0.0f, viewAngle);
			}
			if(trTrailPointPivot != null) {
				trTrailPointPivot.localRotation = Quaternion.Euler(55.18f, 0.0f, viewAngle);
			}
		}	// useRotation
		else {
			// Without rotation a single direction-less body sprite is used and the booster is left
			// as it is.
			if(shipType == ShipType.Normal) {
				if(spBody!=null) {
					spBody.spriteName = unitid + specializationId.ToString();
				}
			}
			else if(shipType == ShipType.Hired) {
				if(spBody!=null) {
					spBody.spriteName = "mer_" + unitid + "21";
				}
			}
			else if(shipType == ShipType.Lora) {
				if(spBody!=null) {
					spBody.spriteName = unitid + "s";
				}
			}
		}	// use Rotation

		UpdateHpAlpha();
	}

	public void SetFleetPos(Vector3 _fleetPos, float _fleetAngle) {
		fleetPos = _fleetPos;
		fleetAngle = _fleetAngle;

		// pos is the ship's offset inside the fleet formation. Z comes from camouflage_z_shift
		// rather than from either vector.
		transform.localPosition = new Vector3(fleetPos.x + pos.x, fleetPos.y + pos.y, camouflage_z_shift);
		
		// Redraws immediately so the sprite matches the new heading in the same frame instead of
		// waiting for the next Update.
		Update();
	}

	public Vector3 GetPos() {
		return pos;
	}

	public void SetPos(Vector3 _pos) {
		pos = _pos;
	}

	public override void Die(bool _silent = false) {
		// A hallucination always dies silently, whatever the caller passes.
		if (isHallucination) {
			base.Die(true);
		} else {
			base.Die(_silent);
		}

		if(shipTrail != null) {
			shipTrail.Deactivate();
		}
		// The force field object is destroyed, while the warp, power and shield effects are only
		// hidden or told to disappear.
		if (forceFieldResistance != null) {
			GameObject.Destroy(forceFieldResistance.gameObject);
			forceFieldResistance = null;
		}
		if(shipWarpEffect != null) {
			shipWarpEffect.Disapear();
		}
		if(shipPowerEffect != null) {
			shipPowerEffect.gameObject.SetActive(false);
		}
		if (emergencyShieldEffect != null) {
			emergencyShieldEffect.SetActive(false);
		}
	}

	public void ShowBooster(bool _showBooster) {
		if(spBooster != null) {
			spBooster.gameObject.SetActive(_showBooster);
		}
		if(spTrailBooster01 !=  null) {
			spTrailBooster01.gameObject.SetActive(_showBooster);
		}
		if(spTrailBooster02 != null) {
			spTrailBooster02.gameObject.SetActive(_showBooster);
		}
	}


	public void ShowTrail(bool _showTrail) {
		if(shipTrail != null) {
			if(_showTrail) {
				shipTrail.Activate();
			}
			else {
				shipTrail.Deactivate();
			}
		}
	}

	public void SetForceFieldResistance(Vector3 _dirResistance, bool _isAdjutantSkill) {
		if(_dirResistance != Vector3.zero) {
			// The effect is rebuilt only when none exists or the adjutant flag changed; otherwise
			// the existing one is reused. The prefab is one of four, chosen by the adjutant flag
			// and useForceFieldResistanceBig.
			if(forceFieldResistance == null || isAdjutantSkill != _isAdjutantSkill) {
				if (forceFieldResistance != null) {
					GameObject.Destroy(forceFieldResistance.gameObject);
				}
				isAdjutantSkill = _isAdjutantSkill;

				if(isAdjutantSkill) {
					if (useForceFieldResistanceBig) {
						GameObject obj = ResourceManager.Instance.CreateObject("UnitsEffects", "ForceFieldResistanceBigAdjutant", transform.parent.parent.Find("TrailPanel").gameObject, false);
						forceFieldResistance = obj.GetComponent<ForceFieldResistance>();
					}
					else {
						GameObject obj = ResourceManager.Instance.CreateObject("UnitsEffects", "ForceFieldResistanceAdjutant", transform.parent.parent.Find("TrailPanel").gameObject, false);
						forceFieldResistance = obj.GetComponent<ForceFieldResistance>();
					}
				}
				else {
					if (useForceFieldResistanceBig) {
						GameObject obj = ResourceManager.Instance.CreateObject("UnitsEffects", "ForceFieldResistanceBig", transform.parent.parent.Find("TrailPanel").gameObject, false);
						forceFieldResistance = obj.GetComponent<ForceFieldResistance>();
					}
					else {
						GameObject obj = ResourceManager.Instance.CreateObject("UnitsEffects", "ForceFieldResistance", transform.parent.parent.Find("TrailPanel").gameObject, false);
						forceFieldResistance = obj.GetComponent<ForceFieldResistance>();
					}
				}

				// The scale is applied only here, so a change to useForceFieldResistanceScale
				// takes effect on the next rebuild.
				forceFieldResistance.Init(useForceFieldResistanceScale);
			}

			forceFieldResistance.gameObject.SetActive(true);
			forceFieldResistance.SetDirection(_dirResistance);
			forceFieldResistance.transform.position = transform.position;	// 나의 부함이 성간가스층에서 움직이기에
		}
		else {
			if(forceFieldResistance != null) {
				forceFieldResistance.gameObject.SetActive(false);
			}
		}
    }

	public void SetEmergencyShield(bool equip) {
		// Each equip call creates a new shield effect object bound to this transform and empScale.
		// Unequipping only deactivates it.
		if (equip) {
			isEmergencyShield = true;

			emergencyShieldEffect = ResourceManager.Instance.CreateObject("UnitsEffects", "EmergencyShieldEffect", transform.parent.parent.Find("TrailPanel").gameObject, false);
			BuffEffect buffEffect = emergencyShieldEffect.GetComponent<BuffEffect>();
			buffEffect.Init(transform, empScale);
		} else {
			if (emergencyShieldEffect != null) {
				isEmergencyShield = false;
				emergencyShieldEffect.SetActive(false);
			}
		}
	}

	public override void HitShield(Vector3 _hitWorldPos) {
		// The shield burst is spawned only while the emergency shield is on; otherwise a shield
		// hit shows nothing here.
		if(isEmergencyShield) {
			GameObject obj = ResourceManager.Instance.CreateObject("UnitsEffects", "BoomShieldEmergency", transform.parent.parent.Find("TrailPanel").gameObject, false);
			BuffEffectBoom buffEffectBoom = obj.GetComponent<BuffEffectBoom>();
			buffEffectBoom.Init(transform, _hitWorldPos, empScale);
		}
	}

	public bool GetHallucination() {
		return isHallucination;
	}

	public void SetHallucination() {
		isHallucination = true;

		// Looks up the WeaponController on this object when none is cached, then disables it
		// either way.
		if (weaponController == null) {
			weaponController = this.GetComponent<WeaponController>();
			weaponController.enabled = false;
		} else {
			weaponController.enabled = false;
		}

		HologramEffect();
	}

	public void PrepareWarp() {
		// The warp effect is created once and re-initialised on every call with the current warp
		// trail point. StartWarp, WarpFlash and EndWarp do nothing until this has run.
		if(shipWarpEffect == null) {
			GameObject obj = ResourceManager.Instance.CreateObject("UnitsEffects", "ShipWarpEffect", transform.parent.parent.Find("TrailPanel").gameObject, false);
			shipWarpEffect = obj.GetComponent<ShipWarpEffect>();
		}
		if(shipWarpEffect != null) {
			shipWarpEffect.Init(GetWarpTrailPoint(), empScale);
		}

		return;
	}

	public void StartWarp() {
		if(shipWarpEffect != null) {
			shipWarpEffect.ActivateTrail();
		}		
		// During warp the normal trail is dismissed, and EndWarp activates it again.
		if(shipTrail != null) {
			shipTrail.Disapear();
		}
	}

	public void WarpFlash(bool _repeat) {
		if(shipWarpEffect != null) {
			if(_repeat) {
				shipWarpEffect.WarpFlashRepeat();
			}
			else {
				shipWarpEffect.WarpFlash();
			}
		}
	}
	public void WarpFlashSmall() {
		if (shipWarpEffect != null) {
			shipWarpEffect.WarpFlashSmall();
		}

	}

	public void EndWarp() {
		if(shipTrail != null) {
			shipTrail.Activate();
		}
		if(shipWarpEffect != null) {
			shipWarpEffect.Disapear();
		}
	}

	public override void ShowPowerUp(bool _power_up) {
		if(_power_up == true) {
			// Power-up swaps the trail material and both trail booster sprites to the power
			// variants, and turning it off restores the normal ones. The power effect object is
			// created once and then reused.
			if(shipPowerEffect == null) {
				GameObject obj = ResourceManager.Instance.CreateObject("UnitsEffects", "ShipPowerEffect", transform.parent.parent.Find("TrailPanel").gameObject, false);
				shipPowerEffect = obj.GetComponent<ShipPowerEffect>();
			}
			if (shipPowerEffect != null) {
				shipPowerEffect.gameObject.SetActive(true);
				shipPowerEffect.Init(GetWarpTrailPoint(), unitid, specializationId);
			}

			if(shipTrail != null && trailShaderPower != null) {
				shipTrail.SetTrailMaterial(trailShaderPower);
			}
			if(spTrailBooster01 != null) {
				spTrailBooster01.spriteName = trailBoosterPower;
			}
			if(spTrailBooster02 != null) {
				spTrailBooster02.spriteName = trailBoosterPower;
			}
		}
		else {
			if (shipPowerEffect != null) {
				shipPowerEffect.gameObject.SetActive(false);
			}

			if(shipTrail != null && trailShaderNormal != null) {
				shipTrail.SetTrailMaterial(trailShaderNormal);
			}
			if(spTrailBooster01 != null) {
				spTrailBooster01.spriteName = trailBoosterNormal;
			}
			if(spTrailBooster02 != null) {
				spTrailBooster02.spriteName = trailBoosterNormal;
			}
		}
	}
}

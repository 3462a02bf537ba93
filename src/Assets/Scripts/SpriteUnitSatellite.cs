/*
 * Displays a satellite turret. Init shows or hides the body, lights, top, barrel and fire points
 * by level and state. Each Update first runs the overridable UpdateCallback, then eases the barrel
 * toward the angle given by SetAimAngle. SetLight also sets light_on, which freezes the barrel
 * turn while off. Subclasses read the protected destroyed, under_construction and light_on flags.
 */
using UnityEngine;

public class SpriteUnitSatellite : SpriteUnit
{
	public UISprite spBody;	
	public UISprite spBodyLight;
	public UISprite spBodyLightRed;
	public UISprite spTop;
	public Transform trBarrel;
	public Transform trFirePoint0;
	public Transform trFirePoint1;
	public Transform trFirePoint2;
	public UISprite spBarrelGlow;
	public UISprite spFireEffect;

	/// <summary>
	/// Protected so subclasses can apply the same intact-and-finished test in their own SetLight.
	/// </summary>
	protected bool destroyed = false;
	protected bool under_construction = false;
	private float aimAngle = 0.0f;
	private float aimAngleTarget = 0.0f;

	/// <summary>
	/// When false, the barrel keeps its current rotation and scale.
	/// </summary>
	public bool useBarrelRotation = true;
	protected bool light_on = true;

	public void Init(int _unitlevel, bool _destroyed, bool _under_construction)
	{
		unitlevel = _unitlevel;
		if (unitlevel < 1)
			unitlevel = 1;

		destroyed = _destroyed;
		under_construction = _under_construction;

		light_on = true;

		if (!destroyed && !under_construction)
		{
			if (spBody != null)
			{
				spBody.spriteName = unitid + string.Format("{0:00}", unitlevel);
				spBody.MakePixelPerfect();
			}

			if (spBodyLight != null)
			{
				// Falls back to the highest lower level that has a "_light" sprite, and the red
				// light uses that same level.
				for (int i = unitlevel; 0 < i; --i)
				{
					string sprite_name = unitid + string.Format("{0:00}", i) + "_light";
					if (spBodyLight.atlas.GetSprite(sprite_name) != null)
					{
						spBodyLight.spriteName = sprite_name;
						spBodyLight.MakePixelPerfect();

						if (spBodyLightRed != null)
						{
							spBodyLightRed.spriteName = unitid + string.Format("{0:00}", i) + "_redlight";
							spBodyLightRed.MakePixelPerfect();
							spBodyLightRed.gameObject.SetActive(true);
						}

						break;
					}
				}

				spBodyLight.gameObject.SetActive(true);
			}

			if (spTop != null)
			{
				spTop.gameObject.SetActive(true);
			}
			if (trBarrel != null)
			{
				trBarrel.gameObject.SetActive(true);
			}
			if (trFirePoint0 != null)
			{
				trFirePoint0.gameObject.SetActive(true);
			}
			if (trFirePoint1 != null)
			{
				trFirePoint1.gameObject.SetActive(true);
			}
			if (trFirePoint2 != null)
			{
				trFirePoint2.gameObject.SetActive(true);
			}
		}
		else
		{
			if (spBody != null)
			{
				if (destroyed)
				{
					spBody.spriteName = unitid + "00";
					spBody.MakePixelPerfect();
				}
				else if (under_construction)
				{
					spBody.spriteName = unitid + string.Format("{0:00}", unitlevel);
					spBody.MakePixelPerfect();
				}
			}

			if (spBodyLight != null)
			{
				spBodyLight.gameObject.SetActive(false);
			}
			if (spBodyLightRed != null)
			{
				spBodyLightRed.gameObject.SetActive(false);
			}

			if (spTop != null)
			{
				spTop.gameObject.SetActive(false);
			}
			if (trBarrel != null)
			{
				trBarrel.gameObject.SetActive(false);
			}
			if (trFirePoint0 != null)
			{
				trFirePoint0.gameObject.SetActive(false);
			}
			if (trFirePoint1 != null)
			{
				trFirePoint1.gameObject.SetActive(false);
			}
			if (trFirePoint2 != null)
			{
				trFirePoint2.gameObject.SetActive(false);
			}
		}
	}

	void Update()
	{
		// Runs before the destroyed check, so subclass animation continues even on a destroyed
		// unit.
		UpdateCallback();

		if (!destroyed)
		{
			// 가리개 회전..
			if (useBarrelRotation && trBarrel != null && light_on)
			{
				float aim_speed = 15.0f;
				float frametime = Time.deltaTime;
				// Each frame moves the fraction 15*dt of the remaining gap, for example a quarter
				// at dt = 1/60. Frames of 1/15 s or longer skip the step entirely, so the blend
				// never overshoots the target.
				if (aim_speed * frametime < 1.0f)
				{
					aimAngle = aimAngle * (1.0f - aim_speed * frametime) + aimAngleTarget * aim_speed * frametime;
				}

				// The Y scale is 1 over the length of (sin a, 1.751313 cos a). That gives 1 at a =
				// ±π/2 and about 0.571 at a = 0.
				float sin_part = Mathf.Sin(aimAngle);
				float cos_part = Mathf.Cos(aimAngle) * 1.751313f;
				float one_over_len = 1.0f / Mathf.Sqrt(sin_part * sin_part + cos_part * cos_part);

				trBarrel.localScale = new Vector3(1.0f, one_over_len, 1.0f);
				// The angle is in radians, converted to degrees for a turn about Z.
				trBarrel.localRotation = Quaternion.AngleAxis(aimAngle * (180.0f / 3.1415927f), Vector3.forward);
			}

			UpdateHpAlpha();
		}
	}

	public void SetAimAngle(float _aimAngleTarget)
	{
		// Stores the target π/2 below the given angle, then wraps both angles into [-π, π].
		aimAngleTarget = _aimAngleTarget - 3.1415927f * 0.5f;
		if (aimAngleTarget > 3.1415927f)
			aimAngleTarget -= 3.1415927f * 2.0f;
		if (aimAngleTarget < -3.1415927f)
			aimAngleTarget += 3.1415927f * 2.0f;

		if (aimAngle > 3.1415927f)
			aimAngle -= 3.1415927f * 2.0f;
		if (aimAngle < -3.1415927f)
			aimAngle += 3.1415927f * 2.0f;

		// Shifting the target by 2π keeps it within π of the current angle, so the barrel takes
		// the short way round. For example, from 3.0 a target of -3.0 becomes about 3.28.
		if (aimAngleTarget > aimAngle + 3.1415927f)
			aimAngleTarget -= 3.1415927f * 2.0f;
		if (aimAngleTarget < aimAngle - 3.1415927f)
			aimAngleTarget += 3.1415927f * 2.0f;
	}

	public float GetAimAngle()
	{
		// Adds back the π/2 offset, which returns the wrapped target rather than the angle the
		// barrel currently shows.
		return aimAngleTarget + (3.1415927f * 0.5f);
	}

	public override void SetLight(bool lightOn)
	{
		bool resultLightOn = lightOn && !destroyed && !under_construction;

		// Clearing this stops the barrel easing in Update.
		light_on = resultLightOn;

		if (spBodyLight != null)
		{
			spBodyLight.gameObject.SetActive(resultLightOn);
		}

		if (spBodyLightRed != null)
		{
			spBodyLightRed.gameObject.SetActive(resultLightOn);
		}

		if (spBarrelGlow != null)
		{
			spBarrelGlow.gameObject.SetActive(resultLightOn);
		}

		if (trFirePoint0 != null)
		{
			trFirePoint0.gameObject.SetActive(resultLightOn);
		}
		if (trFirePoint1 != null)
		{
			trFirePoint1.gameObject.SetActive(resultLightOn);
		}
		if (trFirePoint2 != null)
		{
			trFirePoint2.gameObject.SetActive(resultLightOn);
		}

	}

	public override void Die(bool _silent)
	{
		base.Die(_silent);

		if (spBody != null)
		{
			spBody.spriteName = unitid + "00";
			spBody.MakePixelPerfect();
		}

		if (spBodyLight != null)
		{
			spBodyLight.gameObject.SetActive(false);
		}
		if (spBodyLightRed != null)
		{
			spBodyLightRed.gameObject.SetActive(false);
		}

		if (spTop != null)
		{
			spTop.gameObject.SetActive(false);
		}
		if (trBarrel != null)
		{
			trBarrel.gameObject.SetActive(false);
		}

		if (trFirePoint0 != null)
		{
			trFirePoint0.gameObject.SetActive(false);
		}
		if (trFirePoint1 != null)
		{
			trFirePoint1.gameObject.SetActive(false);
		}
		if (trFirePoint2 != null)
		{
			trFirePoint2.gameObject.SetActive(false);
		}
	}

	public override Transform GetFirePoint(int _firePointId = 0)
	{
		if (_firePointId == 0)
		{
			return trFirePoint0;
		}
		else if (_firePointId == 1)
		{
			return trFirePoint1;
		}
		else if (_firePointId == 2)
		{
			return trFirePoint2;
		}

		// Any id other than 0, 1 or 2 falls back to fire point 0.
		return trFirePoint0;
	}

	public override void Fire()
	{
		if (spFireEffect != null)
		{
			// Unlike the shield hit, every tween under the fire effect restarts, with no group
			// filter.
			UITweener[] tweeners = spFireEffect.GetComponentsInChildren<UITweener>();
			for (int i = 0, imax = tweeners.Length; i < imax; ++i)
			{
				tweeners[i].ResetToBeginning();
				tweeners[i].Play(true);
			}
		}
	}
}

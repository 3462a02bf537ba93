/*
 * Drives the sprites of a building that stores crystal or gas. Init picks the body, light and
 * shield look from the unit id, the level and the destroyed or under-construction state.
 * InitResource and UpdateResources then set the stored amount, and each redraws the ten box
 * indicators and the gauge ratio. On its first update the building registers with PlayScript and
 * from then on reports how much has been taken since InitResource. DisplayResourceBox uses the
 * level and state flags that Init sets, so Init should run before the resource calls.
 */
using UnityEngine;

public class SpriteUnitEtcTradeCenter : SpriteUnit
{
	/// <summary>
	/// Only the exact value "crystal" reads the crystal amount and repository. Any other value is
	/// handled as gas, and the value is also pasted into the box sprite names.
	/// </summary>
	public string resourceType = "crystal";
	public UISprite spBody;
	public UISprite spBodyLight;
	public UISprite spBodyLightRed;
	public UISprite spBodyHalfDie;
	public UISprite spShield;
	public UISprite spShieldNormalLight;

	private PlayScript playScript = null;
	private float resource_initial = 0.0f;
	private float resource = 0.0f;
	private float resource_max = 0.0f;
	private bool destroyed = false;
	private bool under_construction = false;

	// ResourceBox 처리
	private UISprite[] spResourceBoxes = new UISprite[10];
	private bool box_initialized = false;

	/// <summary>
	/// Index returned by PlayScript when this building registers, passed back on every later steal
	/// report.
	/// </summary>
	private int repository_idx = 0;

	public void Init(int _unitlevel, bool _destroyed, bool _under_construction)
	{
		unitlevel = _unitlevel;
		// Clamped so the sprite suffix is at least "01" and DisplayResourceBox shows at least two
		// boxes.
		if (unitlevel < 1)
			unitlevel = 1;

		destroyed = _destroyed;
		under_construction = _under_construction;

		if (!destroyed && !under_construction)
		{
			if (spBody != null)
			{
				// "{0:00}" pads the level to two digits, so level 3 appends "03" and level 12
				// appends "12".
				spBody.spriteName = unitid + string.Format("{0:00}", unitlevel);
				spBody.MakePixelPerfect();
			}

			if (spBodyLight != null)
			{
				// Searches downward from the current level for the first level whose "_light"
				// sprite exists in the atlas, so a level without its own light art reuses a lower
				// one. The red light takes that same level. If no level matches, the light object
				// is still activated below with whatever sprite it already had.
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

			if (spBodyHalfDie != null)
			{
				spBodyHalfDie.gameObject.SetActive(false);
			}

			if (spShield != null)
			{
				spShield.gameObject.SetActive(true);
			}
		}
		else
		{
			if (spBody != null)
			{
				if (destroyed)
				{
					// A destroyed building shows the "00" body. An unfinished one shows its level
					// body, but every light, overlay and the shield stay hidden.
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
			if (spBodyHalfDie != null)
			{
				spBodyHalfDie.gameObject.SetActive(false);
			}

			if (spShield != null)
			{
				spShield.gameObject.SetActive(false);
			}
		}
	}

	public void InitResource(int _resource, int _resource_max)
	{
		// resource_initial is the baseline that UpdateResources subtracts from to get the amount
		// taken.
		resource_initial = _resource;
		resource = _resource;
		resource_max = _resource_max;

		// Raising the max keeps the starting ratio at or below 1.
		if (resource_max < resource)
			resource_max = resource;

		DisplayResourceBox();
		UpdateRpGauge();

		lastHpChangeTime = 0.0f;
	}

	/// <summary>
	/// Left empty, because the amount taken is worked out in UpdateResources from resource_initial
	/// minus the current amount.
	/// </summary>
	public override void Stolen(float _stolenAmount)
	{
	}

	public override void UpdateResources(int _crystal, int _gas, int _antimatter)
	{
		if (resourceType == "crystal")
			resource = _crystal;
		else
			resource = _gas;

		DisplayResourceBox();
		UpdateRpGauge();

		// The lookup and registration run only while playScript is unset, so the building
		// registers once and reuses repository_idx afterwards.
		if (playScript == null)
		{
			playScript = UIManager.Instance.uiRoot.GetComponent<PlayScript>();
			if (resourceType == "crystal")
				repository_idx = playScript.AddCrystalRepository();
			else
				repository_idx = playScript.AddGasRepository();
		}

		if (playScript != null)
		{
			// Truncated to int. For example, an initial 1000 with 750 left reports 250.
			if (resourceType == "crystal")
				playScript.SetStealFromCrystalRepository(repository_idx, (int)(resource_initial - resource));
			else
				playScript.SetStealFromGasRepository(repository_idx, (int)(resource_initial - resource));
		}
	}

	public void UpdateRpGauge()
	{
		// A max of 0 or less gives 0, so there is no division by zero. Otherwise the ratio is
		// capped at 1, for example 300 of 1200 gives 0.25.
		if (0.0f < resource_max)
		{
			if (resource < resource_max)
				SetRp(resource / resource_max);
			else
				SetRp(1.0f);
		}
		else
		{
			SetRp(0.0f);
		}
	}

	public void DisplayResourceBox()
	{
		if (!box_initialized)
		{
			box_initialized = true;

			// Requires children named Scaler/ResourceBox01 to ResourceBox10. Transform.Find
			// returns null for a missing name, and GetComponent on it would then throw.
			spResourceBoxes[0] = transform.Find("Scaler").Find("ResourceBox01").GetComponent<UISprite>();
			spResourceBoxes[1] = transform.Find("Scaler").Find("ResourceBox02").GetComponent<UISprite>();
			spResourceBoxes[2] = transform.Find("Scaler").Find("ResourceBox03").GetComponent<UISprite>();
			spResourceBoxes[3] = transform.Find("Scaler").Find("ResourceBox04").GetComponent<UISprite>();
			spResourceBoxes[4] = transform.Find("Scaler").Find("ResourceBox05").GetComponent<UISprite>();
			spResourceBoxes[5] = transform.Find("Scaler").Find("ResourceBox06").GetComponent<UISprite>();
			spResourceBoxes[6] = transform.Find("Scaler").Find("ResourceBox07").GetComponent<UISprite>();
			spResourceBoxes[7] = transform.Find("Scaler").Find("ResourceBox08").GetComponent<UISprite>();
			spResourceBoxes[8] = transform.Find("Scaler").Find("ResourceBox09").GetComponent<UISprite>();
			spResourceBoxes[9] = transform.Find("Scaler").Find("ResourceBox10").GetComponent<UISprite>();
		}

		if (!destroyed && !under_construction && 0.0f < resource_max)
		{
			// Each box holds two half-steps. For example, at level 3 there are 6 boxes and 12
			// half-steps, and 500 of 1200 rounds to 5 half-steps.
			int box_count = unitlevel * 2;
			int amount_count_max = box_count * 2;
			int amount_count = Mathf.RoundToInt(amount_count_max * resource / resource_max);

			string back_or_half = string.Empty;
			for (int i = 0; i < spResourceBoxes.Length; ++i)
			{
				// Precedence makes box 5 use the "_back" sprite only for gas, while boxes 6, 9 and
				// 10 use it for both types.
				if ((resourceType == "gas" && (i + 1) == 5) || (i + 1) == 6 || (i + 1) == 9 || (i + 1) == 10)
					back_or_half = "_back";
				else
					back_or_half = string.Empty;

				if (i < box_count)
				{
					// Continuing the level 3 example with 5 half-steps: boxes 0 and 1 are full,
					// box 2 hits 2*2+1 == 5 and shows half, and boxes 3 to 5 are hidden.
					if (i * 2 >= amount_count)
					{
						spResourceBoxes[i].gameObject.SetActive(false);
					}
					else if (i * 2 + 1 == amount_count)
					{
						spResourceBoxes[i].gameObject.SetActive(true);
						spResourceBoxes[i].spriteName = "1003_" + resourceType + "half" + back_or_half;
					}
					else
					{
						spResourceBoxes[i].gameObject.SetActive(true);
						spResourceBoxes[i].spriteName = "1003_" + resourceType + "full" + back_or_half;
					}
				}
				else
				{
					spResourceBoxes[i].gameObject.SetActive(false);
				}

			}
		}
		else
		{
			// Destroyed, unfinished or zero-capacity buildings show no boxes.
			for (int i = 0; i < spResourceBoxes.Length; ++i)
			{
				spResourceBoxes[i].gameObject.SetActive(false);
			}
		}
	}

	public override void SetLight(bool lightOn)
	{
		// A destroyed or unfinished building keeps its lights and shield off whatever lightOn
		// asks.
		bool resultLightOn = lightOn && !destroyed && !under_construction;

		if (spBodyLight != null)
		{
			spBodyLight.gameObject.SetActive(resultLightOn);
		}

		if (spBodyLightRed != null)
		{
			spBodyLightRed.gameObject.SetActive(resultLightOn);
		}

		if (spShield != null)
		{
			spShield.gameObject.SetActive(resultLightOn);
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
		if (spBodyHalfDie != null)
		{
			spBodyHalfDie.gameObject.SetActive(false);
		}

		if (spShield != null)
		{
			spShield.gameObject.SetActive(false);
		}
	}

	public void SetHalfDie()
	{
		// Unlike Die, this calls the base with _silent false and keeps the current body and
		// lights, only adding the half-destroyed overlay.
		base.Die(false);

		if (spBodyHalfDie != null)
		{
			spBodyHalfDie.gameObject.SetActive(true);
		}
	}

	public override void HitShield(Vector3 _hitWorldPos)
	{
		if (spShieldNormalLight != null)
		{
			UITweener[] tweeners = spShieldNormalLight.GetComponentsInChildren<UITweener>();
			for (int i = 0, imax = tweeners.Length; i < imax; ++i)
			{
				// Only tweens in group 1 are restarted, so any other tweens under the shield light
				// keep running undisturbed.
				if (tweeners[i].tweenGroup == 1)
				{
					tweeners[i].ResetToBeginning();
					tweeners[i].Play(true);
				}
			}
		}

		// The effect is placed under the TrailPanel child of this object's grandparent, so that
		// hierarchy must exist.
		GameObject objGlow = ResourceManager.Instance.CreateObject("UnitsEffects", "BoomShield", transform.parent.parent.Find("TrailPanel").gameObject, true);
		ExplosionBoom boom = objGlow.GetComponent<ExplosionBoom>();
		boom.Init(_hitWorldPos, 1.0f);
	}
}

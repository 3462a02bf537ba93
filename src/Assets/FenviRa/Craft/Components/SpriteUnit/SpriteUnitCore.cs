/*
 * Drives the layered sprites of a core unit. Init picks body sprites and atlases from the unit's
 * level and state. InitResource and UpdateResources track crystal, gas and antimatter against
 * their maxima. SetLight, SetOperating, Die and HitShield switch overlays and play effects. Body
 * sprite names are unitid plus a two-digit level and a part suffix, and level "00" gives the
 * wrecked look. InitResource must run before the first UpdateResources, because the starting
 * amounts it stores are the baseline for the stolen amounts reported to PlayScript.
 */
using UnityEngine;

public class SpriteUnitCore : SpriteUnit
{
	public UIAtlas atlasLowLevel;
	public UIAtlas atlasHighLevel;
	public UISprite spBodyTop;
	public UISprite spBodyTopLight;
	public UISprite spBodyTopLightRed;
	public UISprite spBodyMid;
	public UISprite spBodyBottom;
	public UISprite spBodyGlow01;
	public UISprite spBodyGlow02;
	public UISprite spBodyGlow03;
	public UISprite spAntimatterGauge;
	public UISprite spAntimatterGaugeBg;
	public UISprite spUnder;
	public UISprite spUnderLight;
	public UISprite spShield;
	public UISprite spShieldNormalLight;
	
	private PlayScript playScript;
	
	/// <summary>
	/// Set by InitResource; UpdateResources reports the initial amount minus the current one as the
	/// amount stolen from this repository.
	/// </summary>
	private float crystal_initial = 0f;
	private float crystal = 0f;
	/// <summary>
	/// InitResource raises each maximum to at least the starting amount, so gauge ratios start at
	/// or below 1.
	/// </summary>
	private float crystal_max = 0f;
	
	private float gas_initial = 0f;
	private float gas = 0f;
	private float gas_max = 0f;
	
	private float antimatter_initial = 0f;
	private float antimatter = 0f;
	private float antimatter_max = 0f;
	
	private bool destroyed;
	private bool under_construction;
	private bool operating;
	/// <summary>
	/// Indices that PlayScript returns when this unit registers its three repositories on the first
	/// UpdateResources call.
	/// </summary>
	private int crystal_repository_idx;
	private int gas_repository_idx;
	private int antimatter_repository_idx;
	
	/// <summary>
	/// Destroyed takes precedence over under_construction. Only a unit that is neither gets its
	/// lights, gauge, under light and shield shown, and the glow sprites start hidden in every
	/// branch until SetOperating turns them on.
	/// </summary>
	public void Init(int _unitlevel, bool _destroyed, bool _under_construction)
	{
		unitlevel = _unitlevel;
		destroyed = _destroyed;
		under_construction = _under_construction;
		operating = false;
		
		if (!destroyed && !under_construction)
	    {
			if (spBodyTop != null)
			{
				// The level is formatted to two digits, so level 7 gives unitid + "07_top". Levels
				// up to 5 use atlasLowLevel and levels 6 and above use atlasHighLevel.
				spBodyTop.spriteName = unitid + string.Format("{0:00}_top", unitlevel);				
				if (unitlevel <= 5)
				{
					spBodyTop.atlas = atlasLowLevel;
				}
				else
				{
					spBodyTop.atlas = atlasHighLevel;			
				}
			}
			
			if (spBodyMid != null)
			{
				spBodyMid.spriteName = unitid + string.Format("{0:00}_mid", unitlevel);				
				if (unitlevel <= 5)
				{
					spBodyMid.atlas = atlasLowLevel;			
				}
				else
				{
					spBodyMid.atlas = atlasHighLevel;			
				}
			}
			
			if (spBodyBottom != null)
			{
				spBodyBottom.spriteName = unitid + string.Format("{0:00}_bot", unitlevel);				
				if (unitlevel <= 5)
				{
					spBodyBottom.atlas = atlasLowLevel;			
				}
				else
				{
					spBodyBottom.atlas = atlasHighLevel;			
				}
			}
			
			if (spBodyTopLight != null)
			{
				// Walks down from the current level to the first level that has a light sprite in
				// this atlas. A level 4 unit whose atlas only holds the level 2 light uses
				// "02_top_light" and "02_top_redlight". If no level matches, the light keeps its
				// previous sprite but is still switched on, and the red light is left as it was.
				for (int lvl = unitlevel; lvl > 0; lvl--)
				{
					string lightBodyTopName = unitid + string.Format("{0:00}_top", lvl) + "_light";
					
					if (spBodyTopLight.atlas.GetSprite(lightBodyTopName) != null)
					{
						spBodyTopLight.spriteName = lightBodyTopName;
						
						if (spBodyTopLightRed != null)
						{
							spBodyTopLightRed.spriteName = unitid + string.Format("{0:00}_top", lvl) + "_redlight";
							spBodyTopLightRed.gameObject.SetActive(true);
						}
						
						break;
					}
				}
				
				spBodyTopLight.gameObject.SetActive(true);
			}
			
			if (spAntimatterGauge != null)
			{
				spAntimatterGauge.gameObject.SetActive(true);
			}
			
			if (spAntimatterGaugeBg != null)
			{
				spAntimatterGaugeBg.gameObject.SetActive(true);
			}
			
			if (spUnderLight != null)
			{
				spUnderLight.gameObject.SetActive(true);
			}
			
			if (spShield != null)
			{
				spShield.gameObject.SetActive(true);
			}
			
			if (spBodyGlow01 != null)
			{
				spBodyGlow01.gameObject.SetActive(false);
			}
			if (spBodyGlow02 != null)
			{
				spBodyGlow02.gameObject.SetActive(false);
			}
			if (spBodyGlow03 != null)
			{
				spBodyGlow03.gameObject.SetActive(false);
			}
		}
		else
		{			
			if (destroyed)
			{
				// A destroyed unit shows the level 00 parts whatever its level, and this branch
				// does not reassign the atlases.
				if (spBodyTop != null)
				{
					spBodyTop.spriteName = unitid + "00" + "_top";
				}
				
				if (spBodyMid != null)
				{
					spBodyMid.spriteName = unitid + "00" + "_mid";
				}
				
				if (spBodyBottom != null)
				{
					spBodyBottom.spriteName = unitid + "00" + "_bot";
				}
			}
			else if (under_construction)
			{
				// Under construction uses the same level sprites and atlas choice as the working
				// branch, but every overlay stays hidden.
				if (spBodyTop != null)
				{
					spBodyTop.spriteName = unitid + string.Format("{0:00}_top", unitlevel);				
					if (unitlevel <= 5)
					{
						spBodyTop.atlas = atlasLowLevel;			
					}
					else
					{
						spBodyTop.atlas = atlasHighLevel;			
					}
				}
				
				if (spBodyMid != null)
				{
					spBodyMid.spriteName = unitid + string.Format("{0:00}_mid", unitlevel);				
					if (unitlevel <= 5)
					{
						spBodyMid.atlas = atlasLowLevel;			
					}
					else
					{
						spBodyMid.atlas = atlasHighLevel;			
					}
				}
				
				if (spBodyBottom != null)
				{
					spBodyBottom.spriteName = unitid + string.Format("{0:00}_bot", unitlevel);				
					if (unitlevel <= 5)
					{
						spBodyBottom.atlas = atlasLowLevel;			
					}
					else
					{
						spBodyBottom.atlas = atlasHighLevel;			
					}
				}
			}
			
			if (spBodyTopLight != null)
			{
				spBodyTopLight.gameObject.SetActive(false);
			}
			
			if (spBodyTopLightRed != null)
			{
				spBodyTopLightRed.gameObject.SetActive(false);
			}
			
			if (spAntimatterGauge != null)
			{
				spAntimatterGauge.gameObject.SetActive(false);
			}
			
			if (spAntimatterGaugeBg != null)
			{
				spAntimatterGaugeBg.gameObject.SetActive(false);
			}
			
			if (spUnderLight != null)
			{
				spUnderLight.gameObject.SetActive(false);
			}
			
			if (spShield != null)
			{
				spShield.gameObject.SetActive(false);
			}
			
			if (spBodyGlow01 != null)
			{
				spBodyGlow01.gameObject.SetActive(false);
			}
			if (spBodyGlow02 != null)
			{
				spBodyGlow02.gameObject.SetActive(false);
			}
			if (spBodyGlow03 != null)
			{
				spBodyGlow03.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// The counts arrive as ints and are stored in floats, so the divisions below are not integer
	/// divisions.
	/// </summary>
	public void InitResource(int _crystal, int _crystal_max, int _gas, int _gas_max, int _antimatter, int _antimatter_max)
	{
		crystal_initial = _crystal;
		crystal	= _crystal;
		crystal_max	= _crystal_max;
		gas_initial = _gas;
		gas = _gas;
		gas_max = _gas_max;
		antimatter_initial = _antimatter;
		antimatter = _antimatter;
		antimatter_max = _antimatter_max;
		
		// Keeps each maximum at least equal to the starting amount, so crystal 300 with a maximum
		// of 200 gets a maximum of 300.
		if (crystal_max < crystal)
		{
			crystal_max = crystal;
		}
		
		if (gas_max < gas)
		{
			gas_max = gas;
		}
		
		if (antimatter_max < antimatter)
		{
			antimatter_max = antimatter;
		}
		
		if (spAntimatterGauge != null)
		{
			// The fill is antimatter over its maximum, capped at 1: for example, 30 of 120 gives
			// 0.25. It is 0 when the maximum is 0 or less.
			if (antimatter_max > 0.0f)
			{							
				if (antimatter < antimatter_max)
				{
					spAntimatterGauge.fillAmount = antimatter / antimatter_max;
				}
				else
				{
					spAntimatterGauge.fillAmount = 1.0f;
				}
			}
			else
			{
				spAntimatterGauge.fillAmount = 0.0f;
			}
		}
		
		UpdateRpGauge();
		lastHpChangeTime = 0.0f;
	}
	
	public override void Stolen(float _stolenAmount)
	{
	}
	
	/// <summary>
	/// Stores the new counts and refreshes the combined gauge. It then reports how much of each
	/// resource has gone since InitResource.
	/// </summary>
	public override void UpdateResources(int _crystal, int _gas, int _antimatter)
	{
		crystal	= _crystal;
		gas = _gas;
		antimatter = _antimatter;
		UpdateRpGauge();
		
		// Registers one repository per resource with PlayScript on the first call only. The
		// returned indices identify this unit in every later report.
		if (playScript == null)
		{
			playScript = UIManager.Instance.uiRoot.GetComponent<PlayScript>();
			
			crystal_repository_idx = playScript.AddCrystalRepository();
			gas_repository_idx = playScript.AddGasRepository();
			antimatter_repository_idx = playScript.AddAntimatterRepository();
		}
		
		if (playScript != null)
		{
			// Stolen amounts are the initial amount minus the current one, truncated to int:
			// crystal_initial 500 and crystal 320 report 180. A count above its initial amount
			// reports a negative number.
			playScript.SetStealFromCrystalRepository (crystal_repository_idx, (int)(crystal_initial - crystal));
			playScript.SetStealFromGasRepository (gas_repository_idx, (int)(gas_initial - gas));
			playScript.SetStealFromAntimatterRepository (antimatter_repository_idx, (int)(antimatter_initial - antimatter));
		}
	}
	
	/// <summary>
	/// Combines all three resources into one ratio. For example, 100 + 50 + 0 over maxima of 200 +
	/// 100 + 100 gives 150/400 = 0.375, which is passed to SetRp. The ratio is capped at 1 and is 0
	/// when the maxima add up to 0 or less.
	/// </summary>
	public void UpdateRpGauge()
	{
		float rpValue = crystal + gas + antimatter;
		float rpMax = crystal_max + gas_max + antimatter_max;
		
		if (rpMax > 0.0f)
		{	
			if (rpValue < rpMax)
			{
				SetRp(rpValue / rpMax);
			}
			else
			{
				SetRp(1.0f);
			}
		}
		else
		{
			SetRp(0.0f);
		}
	}
	
	public override void SetLight(bool lightOn)
	{
		// Lights come on only for a unit that Init marked as neither destroyed nor under
		// construction. The antimatter gauge follows the light, but this method does not change
		// its background.
		bool _lightOn = (lightOn == true) && destroyed == false && under_construction == false;
		
		if (spBodyTopLight != null)
		{
			spBodyTopLight.gameObject.SetActive(_lightOn);
		}
		
		if (spBodyTopLightRed != null)
		{
			spBodyTopLightRed.gameObject.SetActive(_lightOn);
		}
		
		if (spAntimatterGauge != null)
		{
			spAntimatterGauge.gameObject.SetActive(_lightOn);
		}
		
		if (spUnderLight != null)
		{
			spUnderLight.gameObject.SetActive(_lightOn);
		}
		
		if (spShield != null)
		{
			spShield.gameObject.SetActive(_lightOn);
		}
	}
	
	public override void SetOperating(bool _operating)
	{
		operating = _operating;
		
		if (spBodyGlow01 != null)
		{
			spBodyGlow01.gameObject.SetActive(operating);
		}
		if (spBodyGlow02 != null)
		{
			spBodyGlow02.gameObject.SetActive(operating);
		}
		if (spBodyGlow03 != null)
		{
			spBodyGlow03.gameObject.SetActive(operating);
		}
	}
	
	/// <summary>
	/// Runs the base death handling first. It then switches to the level 00 parts and hides every
	/// overlay, giving the same look Init gives a destroyed unit.
	/// </summary>
	public override void Die(bool _silent)
	{	
		base.Die(_silent);
		
		if (spBodyTop != null)
		{
			spBodyTop.spriteName = unitid + "00" + "_top";
		}
		
		if (spBodyMid != null)
		{
			spBodyMid.spriteName = unitid + "00" + "_mid";
		}
		
		if (spBodyBottom != null)
		{
			spBodyBottom.spriteName = unitid + "00" + "_bot";
		}
		
		if (spBodyTopLight != null)
		{
			spBodyTopLight.gameObject.SetActive(false);
		}
		
		if (spBodyTopLightRed != null)
		{
			spBodyTopLightRed.gameObject.SetActive(false);
		}
		
		if (spAntimatterGauge != null)
		{
			spAntimatterGauge.gameObject.SetActive(false);
		}
		
		if (spAntimatterGaugeBg != null)
		{
			spAntimatterGaugeBg.gameObject.SetActive(false);
		}
		
		if (spUnderLight != null)
		{
			spUnderLight.gameObject.SetActive(false);
		}
		
		if (spShield != null)
		{
			spShield.gameObject.SetActive(false);
		}
		
		if (spBodyGlow01 != null)
		{
			spBodyGlow01.gameObject.SetActive(false);
		}
		if (spBodyGlow02 != null)
		{
			spBodyGlow02.gameObject.SetActive(false);
		}
		if (spBodyGlow03 != null)
		{
			spBodyGlow03.gameObject.SetActive(false);
		}		
	}

	/// <summary>
	/// Restarts only the tweeners in tween group 1 on the shield light object and its children, so
	/// tweens in other groups keep running. It then spawns a shield explosion at the hit point.
	/// </summary>
	public override void HitShield(Vector3 _hitWorldPos)
	{
		if (spShieldNormalLight != null)
		{
			UITweener[] tweeners = spShieldNormalLight.GetComponentsInChildren<UITweener>();
			for (int i = 0, imax = tweeners.Length; i < imax; i++)
			{
				if (tweeners[i].tweenGroup == 1)
				{
					tweeners[i].ResetToBeginning();
					tweeners[i].Play(true);
				}
			}
		}
		
		// The effect is parented to the TrailPanel child of this unit's grandparent. The unit must
		// therefore sit two levels below an object that has a TrailPanel child.
		GameObject objBoom = ResourceManager.Instance.CreateObject(
			"UnitsEffects", "BoomShield",
			transform.parent.parent.Find("TrailPanel").gameObject,
			true
		);
		objBoom.GetComponent<ExplosionBoom>().Init(_hitWorldPos, 1f);
	}
}

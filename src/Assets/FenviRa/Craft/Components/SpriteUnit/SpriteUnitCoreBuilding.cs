/*
 * Shows a building drawn as one body sprite, whose look depends on its level and state. Level 0
 * marks the building inactive and takes precedence over the destroyed and under construction
 * flags. A working building gets a light overlay, found by searching down through the levels.
 * SetOperating runs the same kind of search for a glow sprite each time it is switched on. Die
 * switches to the level 00 body and hides all overlays.
 */
using UnityEngine;

public class SpriteUnitCoreBuilding : SpriteUnit 
{
	public UISprite spBody;
	public UISprite spBodyLight;
	public UISprite spBodyLightRed;
	public UISprite spBodyGlow;
	
	private PlayScript playScript;
	private bool destroyed;
	private bool under_construction;
	private bool inactive;
	
	public void Init(int _unitlevel, bool _destroyed, bool _under_construction)
	{
		unitlevel = _unitlevel;
		// Level 0 shows unitid + "00_inactive" with every overlay hidden, even when the destroyed
		// or under construction flag is set.
		if (unitlevel == 0)
		{
			inactive = true;
		}
		else
		{
			inactive = false;
		}
		destroyed = _destroyed;
		under_construction = _under_construction;
		
		if (inactive)
		{
			if (spBody != null)
			{
				spBody.spriteName = unitid + string.Format("{0:00}_inactive", unitlevel);
			}
			
			if (spBodyLight != null)
			{
				spBodyLight.gameObject.SetActive(false);
			}
			
			if (spBodyLightRed != null)
			{
				spBodyLightRed.gameObject.SetActive(false);
			}
			
			if (spBodyGlow != null)
			{
				spBodyGlow.gameObject.SetActive(false);
			}
		}
		else if (!destroyed && !under_construction)
		{
			if (spBody != null)
			{
				// Unlike the core unit, the body is a single sprite with no part suffix: level 3
				// gives unitid + "03".
				spBody.spriteName = unitid + string.Format("{0:00}", unitlevel);
			}
			
			if (spBodyLight != null)
			{
				// Uses the same downward search as the core unit. The first level that has a
				// "_light" sprite in this atlas supplies the names of both the light and the red
				// light.
				for (int lvl = unitlevel; lvl > 0; lvl--)
				{
					string lightBodyTopName = unitid + string.Format("{0:00}", lvl) + "_light";
					
					if (spBodyLight.atlas.GetSprite(lightBodyTopName) != null)
					{
						spBodyLight.spriteName = lightBodyTopName;
						
						if (spBodyLightRed != null)
						{
							spBodyLightRed.spriteName = unitid + string.Format("{0:00}", lvl) + "_redlight";
							spBodyLightRed.gameObject.SetActive(true);
						}
						
						break;
					}
				}
				
				spBodyLight.gameObject.SetActive(true);
			}

			if (spBodyGlow != null)
			{
				spBodyGlow.gameObject.SetActive(false);
			}
		}
		else
		{			
			if (spBody != null)
			{
				if (destroyed)
				{
					spBody.spriteName = unitid + "00";
				}
				else if (under_construction)
				{
					spBody.spriteName = unitid + string.Format("{0:00}", unitlevel);			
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
			
			if (spBodyGlow != null)
			{
				spBodyGlow.gameObject.SetActive(false);
			}
		}
	}
	
	public override void SetLight(bool lightOn)
	{
		bool _lightOn = (lightOn == true) && destroyed == false && under_construction == false;
		
		if (spBodyLight != null)
		{
			spBodyLight.gameObject.SetActive(_lightOn);
		}
		
		if (spBodyLightRed != null)
		{
			spBodyLightRed.gameObject.SetActive(_lightOn);
		}
	}
	
	public override void SetOperating(bool _operating)
	{
		if (spBodyGlow != null)
		{
			bool hasGlow = false;
			if (_operating == true)
			{
				// Picks the highest level at or below the current one that has a "_glow" sprite.
				// If there is none, or when operating is switched off, the glow stays hidden.
				for (int lvl = unitlevel; lvl > 0; lvl--)
				{
					string lightBodyGlowName = unitid + string.Format("{0:00}", lvl) + "_glow";
					
					if (spBodyGlow.atlas.GetSprite(lightBodyGlowName) != null)
					{
						spBodyGlow.spriteName = lightBodyGlowName;
						hasGlow = true;
						break;
					}
				}
			}
					
			spBodyGlow.gameObject.SetActive(_operating == true && hasGlow == true);
		}
	}
	
	public override void Die(bool _silent)
	{	
		base.Die(_silent);
		
		if (spBody != null)
		{
			spBody.spriteName = unitid + "00";
		}
		
		if (spBodyLight != null)
		{
			spBodyLight.gameObject.SetActive(false);
		}
		
		if (spBodyLightRed != null)
		{
			spBodyLightRed.gameObject.SetActive(false);
		}
				
		if (spBodyGlow != null)
		{
			spBodyGlow.gameObject.SetActive(false);
		}
	}
}

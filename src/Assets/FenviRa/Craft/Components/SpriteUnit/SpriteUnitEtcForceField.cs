/*
 * Shows a force field sprite. Its glow and flowing field overlay are visible only while it is
 * intact and finished, and each frame it fades by health unless Init marked it destroyed.
 */
using UnityEngine;

public class SpriteUnitEtcForceField : SpriteUnit 
{
	// 역장
	public UISprite spBody;
	public UISprite spBodyGlow;
	public UISprite spFieldFlow;
	
	private bool destroyed;
	private bool under_construction;
	private float startTime;
	
	public void Init(int _unitlevel, bool _destroyed, bool _under_construction)
	{
		unitlevel = _unitlevel;
		// Levels below 1 are raised to 1, so level 0 still shows the level 01 sprite.
		if (unitlevel < 1) unitlevel = 1;
		destroyed = _destroyed;
		under_construction = _under_construction;
		
		if (!destroyed && !under_construction)
	    {
			if (spBody != null)
			{
				spBody.spriteName = unitid + string.Format("{0:00}", unitlevel);
				// MakePixelPerfect resizes the body to the native size of the sprite just chosen.
				spBody.MakePixelPerfect();
				spBodyGlow.gameObject.SetActive(true);
			}
			
			if (spFieldFlow != null)
			{			
				spFieldFlow.gameObject.SetActive(true);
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
					spBodyGlow.gameObject.SetActive(false);
				}
				else if (under_construction)
				{
					spBody.spriteName = unitid + string.Format("{0:00}", unitlevel);
					spBody.MakePixelPerfect();
					spBodyGlow.gameObject.SetActive(false);
				}
			}
			
			if (spFieldFlow != null)
			{			
				spFieldFlow.gameObject.SetActive(false);
			}
		}
		
		startTime = Time.time;
	}
	
	/// <summary>
	/// Unity calls this every frame. The health fade is skipped once Init has marked the field
	/// destroyed.
	/// </summary>
	void Update()
	{
		UpdateCallback();
		
		if (!destroyed)
		{
			UpdateHpAlpha();
		}
	}
	
	public override void SetLight(bool lightOn)
	{
		// Only the field flow follows the light; the body and glow are left as they are.
		bool _lightOn = (lightOn == true) && destroyed == false && under_construction == false;
		
		if (spFieldFlow != null)
		{
			spFieldFlow.gameObject.SetActive(_lightOn);
		}
	}
	
	public override void Die(bool _silent)
	{	
		base.Die(_silent);
		
		if (spBody != null)
		{
			spBody.spriteName = unitid + "00";
			spBody.MakePixelPerfect();
			spBodyGlow.gameObject.SetActive(false);
		}
		
		if (spFieldFlow != null)
		{			
			spFieldFlow.gameObject.SetActive(false);
		}
	}
}

/*
 * Plays a pooled explosion as a numbered sprite flipbook at a fixed world point, optionally with
 * an ExplosionParticle burst as a child. Init stores the point as an offset from the trail panel
 * and records the start time. Update steps through the frames for boomTime, keeps the sprite
 * invisible for endingTime, then returns the object to the pool.
 */
using UnityEngine;

public class ExplosionBoom : MonoBehaviour
{
	public UISprite			spBoom;
	public string			sprite_prefix = "boom_small_";
	public int				start_sprite_id = 1;
	public int				end_sprite_id = 10;
	public float			sprite_loop_time = 0.8f;

	public float			boomTime = 0.8f;
	/// <summary>
	/// Extra seconds during which the sprite is invisible but the object is not yet pooled; the
	/// default of zero skips this phase.
	/// </summary>
	public float 			endingTime = 0.0f;

	public bool				useParticle = false;

	public string			prefabName = "Boom";

	private Transform 		worldOrigin;
	private float			startTime;
	private Vector3			startPos;
	private float			boomScale = 1.0f;

	private GameObject 		particles;

	public void Init(Vector3 _startPos, float scale)
	{
		if(UIManager.Instance.trTrailPanel == null)
			return;

		worldOrigin = UIManager.Instance.trTrailPanel;
		
		startTime = Time.time;
		startPos = _startPos - worldOrigin.position;

		boomScale = scale;

		Show();

		if(spBoom != null)
		{
			spBoom.transform.localScale = new Vector3(scale, scale, scale);	
		
			spBoom.gameObject.layer = worldOrigin.gameObject.layer;

			transform.position = worldOrigin.position + startPos;
		}

		if(useParticle)
		{
			// The particle child is created once and reused every time this pooled explosion is
			// initialised again.
			if(particles == null)
			{
				particles = ResourceManager.Instance.CreateObject("UnitsEffects", "ExplosionParticles", this.gameObject, false);
			}
			particles.GetComponent<ExplosionParticle>().Init(boomScale);
		}
	}
	
	void Update()
	{
		if(startTime + boomTime > Time.time)
		{
			if(spBoom != null)
			{
				transform.position = worldOrigin.position + startPos;

				// With the defaults (0.8 s loop, frames 1 to 10), at 0.4 s elapsed ratio is 0.5
				// and (int)(0.5 * 10 + 1) gives 6, so "boom_small_06" is shown.
				float ratio = 1.0f - (startTime + boomTime - Time.time) / sprite_loop_time;

				int sprite_id = (int)(ratio * (end_sprite_id - start_sprite_id + 1) + start_sprite_id);
				// The clamps keep the index inside the frame range, for example when ratio reaches
				// 1 and the formula gives end_sprite_id + 1.
				if(sprite_id < start_sprite_id) sprite_id = start_sprite_id;
				if(sprite_id > end_sprite_id) sprite_id = end_sprite_id;
				spBoom.spriteName = sprite_prefix + string.Format("{0:00}", sprite_id);
			}
		}
		else if(startTime + boomTime + endingTime > Time.time)
		{
			if(spBoom != null)
			{
				if(spBoom.alpha == 1.0f)
				{
					spBoom.alpha = 0.0f;
				}
			}
		}
		else
		{
			HideForCaching();
		}
	}
	
	public void Show()
	{
		enabled = true;
		spBoom.alpha = 1.0f;
	}
	
	public void Hide()
	{
		enabled = false;
		spBoom.alpha = 0.0f;
	}

	public void HideForCaching()
	{
		ResourceManager.Instance.AddPoolingObject(gameObject, prefabName);
		Hide();
	}
}

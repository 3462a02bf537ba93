/*
 * Animates five fragment sprites that fly out in straight lines and fade over explosionTime
 * seconds. ExplosionBoom creates this object as its child and calls Init with its own scale. Init
 * randomises each fragment's sprite and velocity and records the start time. Update moves each
 * fragment by velocity times elapsed time and fades all of them together in the last 30% of the
 * lifetime. Hide only disables the component, so the object stays under its explosion and is set
 * up again by the next Init.
 */
using UnityEngine;

public class ExplosionParticle : MonoBehaviour
{
	public UISprite spParticle1;
	public UISprite spParticle2;
	public UISprite spParticle3;
	public UISprite spParticle4;
	public UISprite spParticle5;

	private float startTime;
	/// <summary>
	/// Start offsets for the fragments' local positions; Init resets them to zero, so every
	/// fragment starts at the same point.
	/// </summary>
	private Vector3 startPos1 = Vector3.zero;
	private Vector3 startPos2 = Vector3.zero;
	private Vector3 startPos3 = Vector3.zero;
	private Vector3 startPos4 = Vector3.zero;
	private Vector3 startPos5 = Vector3.zero;

	private Vector3 movingVelocity1 = Vector3.zero;
	private Vector3 movingVelocity2 = Vector3.zero;
	private Vector3 movingVelocity3 = Vector3.zero;
	private Vector3 movingVelocity4 = Vector3.zero;
	private Vector3 movingVelocity5 = Vector3.zero;

	/// <summary>
	/// Lifetime in seconds. It is private, so it is not set per prefab.
	/// </summary>
	private float explosionTime = 2.0f;
	
	public void Init(float scale)
	{
		Show();

		// All five sprites must be assigned; otherwise only Show runs and no scale, sprite,
		// velocity or start time is set.
		if(spParticle1 != null && spParticle2 != null && spParticle3 != null && spParticle4 != null && spParticle5 != null)
		{
			spParticle1.transform.localScale = new Vector3(scale, scale, scale);
			spParticle2.transform.localScale = new Vector3(scale, scale, scale);
			spParticle3.transform.localScale = new Vector3(scale, scale, scale);
			spParticle4.transform.localScale = new Vector3(scale, scale, scale);
			spParticle5.transform.localScale = new Vector3(scale, scale, scale);
		
			// The layer is copied from the parent so the fragments render on the same layer as the
			// explosion.
			spParticle1.gameObject.layer = transform.parent.gameObject.layer;
			spParticle2.gameObject.layer = transform.parent.gameObject.layer;
			spParticle3.gameObject.layer = transform.parent.gameObject.layer;
			spParticle4.gameObject.layer = transform.parent.gameObject.layer;
			spParticle5.gameObject.layer = transform.parent.gameObject.layer;

			// The integer overload of Random.Range excludes its maximum, so the first three
			// fragments use frag_00 to frag_05 and the last two use frag_06 to frag_12.
			spParticle1.spriteName = "frag_" + string.Format("{0:00}", UnityEngine.Random.Range(0, 6));
			spParticle2.spriteName = "frag_" + string.Format("{0:00}", UnityEngine.Random.Range(0, 6));
			spParticle3.spriteName = "frag_" + string.Format("{0:00}", UnityEngine.Random.Range(0, 6));
			spParticle4.spriteName = "frag_" + string.Format("{0:00}", UnityEngine.Random.Range(6, 13));
			spParticle5.spriteName = "frag_" + string.Format("{0:00}", UnityEngine.Random.Range(6, 13));
			
			spParticle1.MakePixelPerfect();
			spParticle2.MakePixelPerfect();
			spParticle3.MakePixelPerfect();
			spParticle4.MakePixelPerfect();
			spParticle5.MakePixelPerfect();

			startPos1 = Vector3.zero;
			startPos2 = Vector3.zero;
			startPos3 = Vector3.zero;
			startPos4 = Vector3.zero;
			startPos5 = Vector3.zero;
		
			// Velocities are in local units per second. The first three fragments get a wider,
			// left-leaning horizontal range (-200 to 100), and the last two stay within ±50 on
			// both axes.
			movingVelocity1 = new Vector3(UnityEngine.Random.Range(-200.0f, 100.0f), UnityEngine.Random.Range(-200.0f, 200.0f), 0.0f);
			movingVelocity2 = new Vector3(UnityEngine.Random.Range(-200.0f, 100.0f), UnityEngine.Random.Range(-200.0f, 200.0f), 0.0f);
			movingVelocity3 = new Vector3(UnityEngine.Random.Range(-200.0f, 100.0f), UnityEngine.Random.Range(-200.0f, 200.0f), 0.0f);
			movingVelocity4 = new Vector3(UnityEngine.Random.Range(-50.0f, 50.0f), UnityEngine.Random.Range(-50.0f, 50.0f), 0.0f);
			movingVelocity5 = new Vector3(UnityEngine.Random.Range(-50.0f, 50.0f), UnityEngine.Random.Range(-50.0f, 50.0f), 0.0f);

			startTime = Time.time;
		}
	}
	
	void Update()
	{
		if(startTime + explosionTime > Time.time)
		{
			if(spParticle1 != null && spParticle2 != null && spParticle3 != null && spParticle4 != null && spParticle5 != null)
			{	
				float delTime = Time.time - startTime;

				// ratio is the fraction of the lifetime that has passed. Example: at 1.7 s of 2.0,
				// ratio is 0.85 and alpha is 1 - 0.15 / 0.3 = 0.5, reaching 0 at the end.
				float ratio = 1.0f - (startTime + explosionTime - Time.time) / explosionTime;
				float alpha = 1.0f;
				if(ratio > 0.7f)
				{
					alpha = 1.0f - (ratio - 0.7f) / 0.3f;
				}
				spParticle1.transform.localPosition = startPos1 + movingVelocity1 * delTime;
				spParticle2.transform.localPosition = startPos2 + movingVelocity2 * delTime;
				spParticle3.transform.localPosition = startPos3 + movingVelocity3 * delTime;
				spParticle4.transform.localPosition = startPos4 + movingVelocity4 * delTime;
				spParticle5.transform.localPosition = startPos5 + movingVelocity5 * delTime;

				spParticle1.alpha = alpha;
				spParticle2.alpha = alpha;
				spParticle3.alpha = alpha;
				spParticle4.alpha = alpha;
				spParticle5.alpha = alpha;
			}
		}
		else
		{
			// Once the lifetime is over, Hide disables the component, which stops Update until
			// Init calls Show again.
			Hide();
		}
	}
	
	public void Show()
	{
		enabled = true;
		spParticle1.alpha = 1.0f;
		spParticle2.alpha = 1.0f;
		spParticle3.alpha = 1.0f;
		spParticle4.alpha = 1.0f;
		spParticle5.alpha = 1.0f;
	}
	
	public void Hide()
	{
		enabled = false;
		spParticle1.alpha = 0.0f;
		spParticle2.alpha = 0.0f;
		spParticle3.alpha = 0.0f;
		spParticle4.alpha = 0.0f;
		spParticle5.alpha = 0.0f;
	}
}

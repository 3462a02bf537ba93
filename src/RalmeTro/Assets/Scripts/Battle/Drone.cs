/*
 * Shows a pooled drone that flies from a start transform to a TargetPoint, calls Steal on it at
 * the turnaround, shows a carried-resource sprite, flies back, and then returns itself to the
 * ResourceManager pool. Init records the start time and stores both endpoints as offsets from
 * UIManager's trail panel. Update uses the panel Init stored, re-reads both transforms every frame
 * so the flight follows moving endpoints, and splits the drone's life into an outbound leg and a
 * return leg of movingTime each.
 */
using UnityEngine;

public class Drone : MonoBehaviour
{
	public UISprite spBody;
	public UISprite spResource;

	/// <summary>
	/// Every stored position is an offset from this panel, and world positions are rebuilt from it
	/// each frame.
	/// </summary>
	private Transform worldOrigin;
	private float startTime;
	private Transform start;
	private Vector3 startPos;
	private Transform target;
	private Vector3 targetPos;
	private Vector3 dist;
	private TargetPoint targetPoint;
	/// <summary>
	/// Amount passed to TargetPoint.Steal once, at the start of the return leg.
	/// </summary>
	private float steal;
	/// <summary>
	/// Guards the return leg so Steal and the sprite choice happen only on its first frame.
	/// </summary>
	private bool hit;

	public float movingTime = 0.8f;

	public string prefabName = "Drone";

	public void Init(Transform _start, TargetPoint _targetPoint, float _steal, float _scale)
	{
		// Without a trail panel Init returns before any state is set.
		if(UIManager.Instance.trTrailPanel == null)
			return;

		worldOrigin = UIManager.Instance.trTrailPanel;

		targetPoint = _targetPoint;
		steal = _steal;

		startTime = Time.time;

		start = _start;
		startPos = _start.position - worldOrigin.position;
		if(_targetPoint != null)
		{
			target = _targetPoint.transform;
			targetPos = target.position - worldOrigin.position;

			Show();
		}
		else
		{
			target = null;
			targetPos = startPos;

			// With no target the drone goes straight back to the pool and skips the sprite setup
			// below.
			HideForCaching();
			return;
		}

		hit = false;

		spBody.alpha = 1.0f;
		spResource.alpha = 0.0f;

		spBody.transform.localScale = new Vector3(_scale, _scale, _scale);
		spResource.transform.localScale = new Vector3(_scale, _scale, _scale);
		
		spBody.gameObject.layer = worldOrigin.gameObject.layer;
		spResource.gameObject.layer = worldOrigin.gameObject.layer;
		
		dist = targetPos - startPos;
		
		transform.position = worldOrigin.position + startPos;
	}

	void Update()
	{
		if(start != null)
		{
			startPos = start.position - worldOrigin.position;
		}

		if(target != null)
		{
			targetPos = target.position - worldOrigin.position;
		}

		// Outbound leg: with movingTime 0.8, at 0.4 s elapsed the drone sits at startPos + dist *
		// 0.5, halfway to the target.
		if(startTime + movingTime > Time.time)
		{
			dist = targetPos - startPos;
			
			transform.position = worldOrigin.position + startPos + dist * (Time.time - startTime) / movingTime; 
		}
		else if(startTime + movingTime + movingTime > Time.time)
		{
			if(hit == false)
			{
				hit = true;
				if(targetPoint != null)
				{
					spResource.alpha = 1.0f;

					int resourceType1=0;
					int resourceType2=0;
					int specialAsset=0;
					targetPoint.GetTargetResources(out resourceType1, out resourceType2, out specialAsset);
					targetPoint.Steal(steal);

					// resourceType1 maps to the crystal sprite and resourceType2 to the gas
					// sprite, and a nonzero specialAsset adds antimatter as an equally likely
					// choice. If neither type is positive, no branch matches and the sprite keeps
					// whatever name it already had.
					if(specialAsset == 0)
					{
						if(resourceType1 > 0 && resourceType2 > 0)
						{
							// The integer overload of Random.Range excludes its maximum, so this
							// yields 0 or 1, an even split.
							int random = UnityEngine.Random.Range(0,2);
							if(random == 0)
							{
								spResource.spriteName = "drone_crystal";
							}
							else if(random == 1)
							{
								spResource.spriteName = "drone_gas";
							}
						}
						else if(resourceType1 > 0 && resourceType2 == 0)
						{
							spResource.spriteName = "drone_crystal";
						}
						else if(resourceType2 > 0 && resourceType1 == 0)
						{
							spResource.spriteName = "drone_gas";
						}
					}
					else
					{	
						if(resourceType1 > 0 && resourceType2 > 0)
						{
							// Yields 0, 1 or 2, giving each of the three sprites a one-in-three
							// chance.
							int random = UnityEngine.Random.Range(0,3);
							if(random == 0)
							{
								spResource.spriteName = "drone_crystal";
							}
							else if(random == 1)
							{
								spResource.spriteName = "drone_gas";
							}
							else
							{
								spResource.spriteName = "drone_antimatter";
							}
						}
						else if(resourceType1 > 0 && resourceType2 == 0)
						{
							int random = UnityEngine.Random.Range(0,2);
							if(random == 0)
							{
								spResource.spriteName = "drone_crystal";
							}
							else
							{
								spResource.spriteName = "drone_antimatter";
							}
						}
						else if(resourceType2 > 0 && resourceType1 == 0)
						{
							int random = UnityEngine.Random.Range(0,2);
							if(random == 0)
							{
								spResource.spriteName = "drone_gas";
							}
							else
							{
								spResource.spriteName = "drone_antimatter";
							}
						}
					}
				}
			}

			// Return leg: dist is reversed, so with movingTime 0.8 at 1.2 s elapsed the drone is
			// halfway from targetPos back to startPos.
			dist = startPos - targetPos;
			
			transform.position = worldOrigin.position + targetPos + dist * (Time.time - startTime - movingTime) / movingTime; 
		}
		else
		{
			// After both legs (1.6 s with the default movingTime) the drone is pooled.
			HideForCaching();
		}
	}

	public void Show()
	{
		enabled = true;
		spBody.alpha = 1.0f;
		spResource.alpha = 0.0f;
	}

	public void Hide()
	{
		enabled = false;
		spBody.alpha = 0.0f;
		spResource.alpha = 0.0f;
	}

	public void HideForCaching()
	{
		// Hide disables the component, which stops Update until a later Init calls Show.
		ResourceManager.Instance.AddPoolingObject(gameObject, prefabName);
		Hide();
	}


}

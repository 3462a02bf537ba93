/*
 * Scales a particle system's start size by the UI zoom and hides its renderer while the zoom
 * changes, showing it again once the zoom has held steady for one second.
 */
using UnityEngine;

public class ParticleZoom : MonoBehaviour
{
	private float startSize;
	private ParticleSystem particleSystem;

	private float oldZoom = 1.0f;
	private float lastZoomTime = 0;
	private bool play = true;

	void Update()
	{
		// Caches the component and its original start size on the first frame, so scaling always
		// multiplies the original size instead of compounding.
		if(particleSystem == null)
		{
			particleSystem = GetComponent<ParticleSystem>();
			startSize = particleSystem.startSize;
		}

		if(UIManager.SafeInstance != null)
		{
			float zoom = UIManager.SafeInstance.GetZoom();

			if(zoom != this.oldZoom)
			{
				this.lastZoomTime = Time.time;
			}

			if(particleSystem != null)
			{
				particleSystem.startSize = zoom*startSize;
				
				// Each zoom change restarts this one-second window.
				if(this.lastZoomTime + 1 > Time.time)
				{
					particleSystem.GetComponent<Renderer>().enabled = false;
				}
				else if(particleSystem.GetComponent<Renderer>().enabled == false)
				{
					particleSystem.GetComponent<Renderer>().enabled = true;
				}
			}

			this.oldZoom = UIManager.SafeInstance.GetZoom();
		}
	}
}

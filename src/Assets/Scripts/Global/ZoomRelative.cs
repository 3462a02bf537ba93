/*
 * Scales this object by the TouchZoom factor pulled toward 1 by zoomScale, so zoom 2 with
 * zoomScale 0.5 gives 1.5.
 */
using UnityEngine;

public class ZoomRelative : MonoBehaviour
{
	public TouchZoom touchZoom;

	public float zoomScale = 1f;

	private float zoom = 1f;

	private void LateUpdate()
	{
		if (this.touchZoom != null)
		{
			this.zoom = this.touchZoom.GetZoom();
			this.zoom += (1f - this.zoom) * this.zoomScale;
			base.transform.localScale = new Vector3(this.zoom, this.zoom, this.zoom);
		}
	}
}

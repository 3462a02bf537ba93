/*
 * Turns two-finger pinches and the mouse wheel into a zoom factor between 0.6 and 3. It pushes
 * that factor to the UI manager, the sound manager and the scroll panel's size. When no pinch is
 * in progress, a target set by SetTargetZoom is approached smoothly, and a pinch cancels that
 * target. Disabling zoom resets UIManager to 1 but keeps the stored value for re-enabling.
 */
using UnityEngine;

public class TouchZoom : MonoBehaviour
{
	private bool toughStart;

	private float minZoom = 0.6f;

	private float maxZoom = 3f;

	private float zoom = 1f;

	private float startZoom;

	private float startDist;

	private float currentDist;

	private bool zoomTargeted;

	private float targetZoom;

	private float targetZoomSpeed = 3f;

	public UIPanel scrollPanel;

	private bool zoomEnabled = true;

	private void Update()
	{
		if (2 <= Input.touchCount)
		{
			if (this.zoomEnabled)
			{
				if (!this.toughStart)
				{
					this.toughStart = true;
					this.startZoom = this.zoom;
					// Distance is floored at 1 so the later ratio never divides by zero.
					this.startDist = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude;
					if (this.startDist < 1f)
					{
						this.startDist = 1f;
					}
				}
				if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
				{
					this.currentDist = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude;
					if (this.currentDist < 1f)
					{
						this.currentDist = 1f;
					}
					float num = this.startDist / this.currentDist;
					// The change is doubled. Fingers going from 200 to 100 apart give ratio 2 and
					// zoom times 3; going from 200 to 400 gives ratio 0.5 and zoom times 0,
					// clamped to 0.6.
					this.zoom = Mathf.Clamp(this.startZoom * ((num - 1f) * 2f + 1f), this.minZoom, this.maxZoom);
					this.SetZoom(this.zoom);
					// At a limit the pinch is rebased, so reversing the fingers responds at once
					// instead of first undoing the overshoot.
					if (this.zoom == this.minZoom || this.zoom == this.maxZoom)
					{
						this.startZoom = this.zoom;
						this.startDist = this.currentDist;
					}
				}
				this.zoomTargeted = false;
			}
		}
		else
		{
			this.toughStart = false;
			if (this.zoomTargeted)
			{
				float num2 = this.targetZoomSpeed * Time.deltaTime;
				// Each frame this moves a fraction speed*deltaTime toward the target, e.g. 3 *
				// 0.02 = 6 percent, and stops once within 0.01.
				this.zoom = this.zoom * (1f - num2) + this.targetZoom * num2;
				if (Mathf.Abs(this.zoom - this.targetZoom) < 0.01f)
				{
					this.zoomTargeted = false;
				}
				this.SetZoom(this.zoom);
			}
		}
		if (this.zoomEnabled)
		{
			if (Input.GetAxis("Mouse ScrollWheel") < 0f)
			{
				this.zoom = Mathf.Clamp(this.zoom * 0.9f, this.minZoom, this.maxZoom);
				this.SetZoom(this.zoom);
			}
			else if (Input.GetAxis("Mouse ScrollWheel") > 0f)
			{
				this.zoom = Mathf.Clamp(this.zoom * 1.1f, this.minZoom, this.maxZoom);
				this.SetZoom(this.zoom);
			}
		}
	}

	public void SetEnable(bool _zoomEnabled)
	{
		if (!this.zoomEnabled && _zoomEnabled)
		{
			if (UIManager.SafeInstance != null)
			{
				UIManager.SafeInstance.SetZoom(this.zoom);
			}
		}
		else if (this.zoomEnabled && !_zoomEnabled && UIManager.SafeInstance != null)
		{
			UIManager.SafeInstance.SetZoom(1f);
		}
		this.zoomEnabled = _zoomEnabled;
	}

	public bool GetEnable()
	{
		return this.zoomEnabled;
	}

	public float GetZoom()
	{
		if (this.zoomEnabled)
		{
			return this.zoom;
		}
		return 1f;
	}

	public void SetZoom(float _zoom)
	{
		this.zoom = _zoom;
		UIManager.Instance.SetZoom(this.zoom);
		SoundManager.Instance.SetZoom(this.zoom);
		// The panel rect scales from 960x540, e.g. zoom 2 gives 1920x1080, and the view is pulled
		// back within bounds.
		this.scrollPanel.SetRect(0f, 0f, 960f * this.zoom, 540f * this.zoom);
		this.scrollPanel.GetComponent<UIScrollView>().RestrictWithinBounds(true);
	}

	public void SetTargetZoom(float _targetZoom, float _targetZoomSpeed = 3f)
	{
		this.zoomTargeted = true;
		this.targetZoom = _targetZoom;
		this.targetZoomSpeed = _targetZoomSpeed;
	}
}

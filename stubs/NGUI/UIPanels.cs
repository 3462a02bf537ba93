// Stand-in for NGUI's UIPanel, UIScrollView, UIDragScrollView, UIDragObject and SpringPanel, written for this
// project's callers: a panel holds its depth and clip region/offset; a scroll view measures its widgets and moves its
// panel (transform and clip offset together, as a scroll does); a spring moves the panel to its target at once; a drag
// object moves its target.
// Nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
	private int mDepth;
	private Vector2 mClipOffset;
	private Vector4 mClipRegion;

	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }

	// Centre (x, y) and size (z, w) of the clipped area, in the panel's own space.
	public Vector4 baseClipRegion { get { return mClipRegion; } set { mClipRegion = value; } }

	// The clipped area moved by the clip offset; a panel with no size set covers the screen.
	public Vector4 finalClipRegion
	{
		get
		{
			float w = mClipRegion.z > 0f ? mClipRegion.z : Screen.width;
			float h = mClipRegion.w > 0f ? mClipRegion.w : Screen.height;
			return new Vector4(mClipRegion.x + mClipOffset.x, mClipRegion.y + mClipOffset.y, w, h);
		}
	}

	// x, y: the centre of the clipped area (as the callers use it); width, height: its size.
	public void SetRect(float x, float y, float width, float height)
	{
		baseClipRegion = new Vector4(x, y, width, height);
	}

	// How far a rectangle (min, max) must move to sit within the clipped area, or, when it is larger than the area,
	// to cover it.
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector4 r = finalClipRegion;
		float x = ConstrainAxis(min.x, max.x, r.x - r.z * 0.5f, r.x + r.z * 0.5f);
		float y = ConstrainAxis(min.y, max.y, r.y - r.w * 0.5f, r.y + r.w * 0.5f);
		return new Vector3(x, y, 0f);
	}

	private static float ConstrainAxis(float min, float max, float areaMin, float areaMax)
	{
		if (max - min <= areaMax - areaMin)
		{
			if (min < areaMin) return areaMin - min;
			if (max > areaMax) return areaMax - max;
		}
		else
		{
			if (min > areaMin) return areaMin - min;
			if (max < areaMax) return areaMax - max;
		}
		return 0f;
	}

	// Scrolls the panel's content by delta: the panel moves, its clipped area moves back the other way.
	internal void Scroll(Vector3 delta)
	{
		Transform t = cachedTransform;
		t.localPosition = t.localPosition + delta;
		mClipOffset = new Vector2(mClipOffset.x - delta.x, mClipOffset.y - delta.y);
	}
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public Movement movement = Movement.Horizontal;
	public Vector2 customMovement = new Vector2(1f, 0f);

	private Vector3 mMomentum;
	private bool mStartKept;
	private Vector3 mStartPosition;
	private Vector2 mStartClipOffset;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	public Vector3 currentMomentum { get { return mMomentum; } set { mMomentum = value; } }

	public bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); }
	}

	public bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); }
	}

	// The box around the active widgets under the scroll view (centred widgets of their width and height), in the
	// scroll view's own space; empty when there is none.
	public Bounds bounds
	{
		get
		{
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
			if (widgets == null || widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			bool any = false;
			Vector3 min = Vector3.zero, max = Vector3.zero;
			for (int i = 0; i < widgets.Length; i++)
			{
				UIWidget w = widgets[i];
				Matrix4x4 toWorld = w.transform.localToWorldMatrix;
				float hw = w.width * 0.5f, hh = w.height * 0.5f;
				for (int c = 0; c < 4; c++)
				{
					Vector3 corner = new Vector3((c & 1) == 0 ? -hw : hw, (c & 2) == 0 ? -hh : hh, 0f);
					Vector3 p = toLocal.MultiplyPoint3x4(toWorld.MultiplyPoint3x4(corner));
					if (!any) { min = p; max = p; any = true; continue; }
					min = new Vector3(System.Math.Min(min.x, p.x), System.Math.Min(min.y, p.y), System.Math.Min(min.z, p.z));
					max = new Vector3(System.Math.Max(max.x, p.x), System.Math.Max(max.y, p.y), System.Math.Max(max.z, p.z));
				}
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}

	void Awake()
	{
		KeepStart();
	}

	private void KeepStart()
	{
		if (mStartKept) return;
		UIPanel p = panel;
		mStartPosition = transform.localPosition;
		mStartClipOffset = p != null ? p.clipOffset : Vector2.zero;
		mStartKept = true;
	}

	// Puts the content back where it was when the scroll view was made.
	public void ResetPosition()
	{
		KeepStart();
		mMomentum = Vector3.zero;
		transform.localPosition = mStartPosition;
		UIPanel p = panel;
		if (p != null) p.clipOffset = mStartClipOffset;
	}

	public void UpdatePosition()
	{
	}

	// The project's own addition to NGUI's scroll view; nothing to update where nothing is drawn.
	public void UpdatePositionForce()
	{
	}

	// Moves the content back within the panel's clipped area; true if it had to move.
	public bool RestrictWithinBounds(bool instant)
	{
		UIPanel p = panel;
		if (p == null) return false;
		Bounds b = bounds;
		if (b.max.x - b.min.x <= 0f && b.max.y - b.min.y <= 0f) return false;
		Vector3 offset = p.CalculateConstrainOffset(b.min, b.max);
		if (!canMoveHorizontally) offset.x = 0f;
		if (!canMoveVertically) offset.y = 0f;
		if (offset.x * offset.x + offset.y * offset.y < 0.0001f) return false;
		p.Scroll(offset);
		mMomentum = Vector3.zero;
		return true;
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

public class UIDragObject : MonoBehaviour
{
	public Transform target;

	// A drag moves the target by the drag's delta (nothing is drawn: taken in the target's own local units).
	void OnDrag(Vector2 delta)
	{
		if (enabled && target != null) target.localPosition += new Vector3(delta.x, delta.y, 0f);
	}
}

public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	// Gives go a SpringPanel aimed at pos and moves the panel there at once (its clip offset follows).
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		Vector3 delta = pos - go.transform.localPosition;
		UIPanel p = go.GetComponent<UIPanel>();
		if (p != null) p.Scroll(delta);
		else go.transform.localPosition = pos;
		return sp;
	}
}

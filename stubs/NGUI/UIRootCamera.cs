// Stand-in for NGUI's UIRoot, UICamera and NGUITools, written for this project's callers: the root holds its manual
// height and is scaled by it; UICamera.current/currentCamera are the camera the start's input arrives through (the one
// last set, else the first live UICamera and its Camera); NGUITools.AddChild makes an empty child object.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	// Its scale makes manualHeight units two world units high, the height that a camera of orthographicSize 1 sees.
	void Update() { transform.localScale = Vector3.one * (2f / manualHeight); }
}

public class UICamera : MonoBehaviour
{
	private static readonly List<UICamera> list = new List<UICamera>();
	private static UICamera mCurrent;
	private static Camera mCurrentCamera;

	public LayerMask eventReceiverMask = -1;
	public float rangeDistance = -1f;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	public static UICamera current
	{
		get { return mCurrent != null ? mCurrent : First(); }
		set { mCurrent = value; }
	}

	public static Camera currentCamera
	{
		get
		{
			if (mCurrentCamera != null) return mCurrentCamera;
			UICamera c = current;
			return c != null ? c.cachedCamera : null;
		}
		set { mCurrentCamera = value; }
	}

	private static UICamera First()
	{
		UICamera alive = null;
		for (int i = list.Count - 1; i >= 0; i--)
		{
			if (list[i] == null) list.RemoveAt(i);
		}
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].enabled && list[i].gameObject.activeInHierarchy) return list[i];
			if (alive == null) alive = list[i];
		}
		return alive;
	}

	void Awake()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	void OnDestroy()
	{
		list.Remove(this);
	}
}

public static class NGUITools
{
	// A new empty object under parent, on parent's layer, at the parent's origin.
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject("GameObject");
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}
}

using UnityEngine;

/// <summary>
/// Game objects added to the UI layer have to be positioned on top of the viewport.
/// Attaching this script to it will make it be calculated relative to its source.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;		// 3D objects rendered by the source (this is usually the main camera)
	public Transform topLeft;		// -1, 1 position within the source camera that will be the top-left corner of this transform
	public Transform bottomRight;	// 1, -1 position within the source camera that will be the bottom-right corner of this transform
	public float fullSize = 1f;		// This transform's orthographic size when the bottomRight position matches 1, -1

	Camera mCam;

	void Start ()
	{
		mCam = camera;

		if (sourceCamera == null)
			sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 pos0 = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 pos1 = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// These are normalized viewport coordinates. Screen y grows upward, so the
			// bottom-right point gives the rect's y. For example, top-left at (100, 600) and
			// bottom-right at (500, 200) on an 800×800 screen give x 0.125, y 0.25, width 0.5,
			// height 0.5.
			Rect rect = new Rect(
				pos0.x / Screen.width,
				pos1.y / Screen.height,
				(pos1.x - pos0.x) / Screen.width,
				(pos0.y - pos1.y) / Screen.height);

			// The orthographic size scales with the viewport height, so world units per pixel stay
			// constant. A height of 0.5 with fullSize 1 gives 0.5.
			float size = fullSize * rect.height;

			// The camera is written only when a value actually differs.
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}

using UnityEngine;

/// <summary>
/// Moves this object against a scroll view's clip offset for parallax.
/// </summary>
public class ScrollRelative : MonoBehaviour
{
	public UIPanel scrollViewPanel;
	public float movementScale = 1f; // movement scale. 1 = normal

	private Vector3 startPos;
	private Vector3 tmp;

	/// <summary>
	/// Offsets are applied to this fixed start, so they never accumulate.
	/// </summary>
	void Start()
	{
		// remember the starting position of the transform
		startPos = transform.localPosition;
	}
	
	/// <summary>
	/// Runs after the scroll view has moved this frame.
	/// </summary>
	void LateUpdate()
	{
		// we need a scrollview panel reference to work with
		if (scrollViewPanel != null)
		{
			// modify our position's x and y according to the scrollview position and our movementScale value.
			// You can multiply this number to make it move slower or faster, like efffects for parallaxing.
			tmp.x = startPos.x - scrollViewPanel.clipOffset.x * movementScale;
			// With movementScale 0.5 and a clip offset of 100, the object sits 50 below its start.
			tmp.y = startPos.y - scrollViewPanel.clipOffset.y * movementScale;
			tmp.z = startPos.z;
			
			transform.localPosition = tmp;
		}
	}
}

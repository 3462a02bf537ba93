/*
 * Eases a label's number toward a target each frame: gaps over 100 shrink by 15% per frame,
 * smaller gaps by one, and the value is shown with thousands separators.
 */
using UnityEngine;

public class IncreasingNumberLabel : MonoBehaviour
{
	public UILabel label;

	private int currentvalue;
	private int increasingvalue;

	/// <summary>
	/// With show_increasing true only the target changes, so the display counts from its previous
	/// value; otherwise it jumps straight there.
	/// </summary>
	public void Init(int _currentvalue, bool show_increasing)
	{
		if (show_increasing == true)
		{
			this.currentvalue = _currentvalue;
		}
		else
		{
			this.currentvalue = _currentvalue;
			this.increasingvalue = _currentvalue;
		}
	}

	void Update()
	{
		if (this.increasingvalue + 100 < this.currentvalue)
		{
			// Example: showing 0 with target 1000 adds (int)(1000*0.15) = 150.
			this.increasingvalue += (int)((this.currentvalue - this.increasingvalue) * 0.15);
		}
		else if (this.increasingvalue < this.currentvalue)
		{
			this.increasingvalue++;
		}
		else if (this.increasingvalue - 100 > this.currentvalue)
		{
			this.increasingvalue += (int)((this.currentvalue - this.increasingvalue) * 0.15);
		}
		else if (this.increasingvalue > this.currentvalue)
		{
			this.increasingvalue--;
		}

		if (this.label != null)
		{
			this.label.text = string.Format("{0:#,##0}", this.increasingvalue);
		}
	}
}

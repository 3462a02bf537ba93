/*
 * Shows a resource count that counts toward a target value each frame, with an optional fill
 * gauge. Init sets both the shown and target values; SetResourceAmount changes only the target,
 * clamped to the maximum when the limit is used. Update moves the shown value: a 15% step of the
 * gap while the gap exceeds 100, then one unit per frame. The label turns white when the shown
 * value equals the maximum.
 */
using UnityEngine;

public class SpaceFloatingResourceLabel : MonoBehaviour {
	public UILabel lbAmount;

	public UISprite spGauge;

	private int resourceAmount;
	private int resourceAmountMax;
	private int increasingAmount;
	private bool useMaxLimit = true;
	private bool hideOnZero = true;

	/// <summary>
	/// A non-positive amount with hideOnZero false leaves the label text and gauge unchanged.
	/// </summary>
	public void Init(int _resourceAmount, int _resourceAmountMax, bool _useMaxLimit, bool _hideOnZero) {
		resourceAmountMax = _resourceAmountMax;
		resourceAmount = _resourceAmount;
		increasingAmount = _resourceAmount;
		useMaxLimit = _useMaxLimit;
		hideOnZero = _hideOnZero;

		if (resourceAmount > 0) {
			gameObject.SetActive(true);

			if (useMaxLimit && resourceAmount == resourceAmountMax) {
				lbAmount.text = string.Format("[ffffff]{0:#,##0}[-]", resourceAmount);
			} else {
				lbAmount.text = string.Format("{0:#,##0}", resourceAmount);
			}

			if (useMaxLimit && spGauge != null) {
				if (resourceAmountMax > 0) {
					// The gauge width is the filled fraction, so 500 of 2000 gives an x scale of
					// 0.25.
					spGauge.transform.localScale = new Vector3((float)resourceAmount / resourceAmountMax, 1f, 1f);
				} else {
					spGauge.transform.localScale = new Vector3(0f, 1f, 1f);
				}
			}
		} else if (hideOnZero) {
			gameObject.SetActive(false);
		}
	}

	public int GetResourceAmount() {
		return resourceAmount;
	}

	public void SetResourceAmount(int _resourceAmount) {
		resourceAmount = _resourceAmount;
		if (useMaxLimit && resourceAmount > resourceAmountMax) {
			resourceAmount = resourceAmountMax;
		}
	}

	void Update() {
		// Trace from 0 toward 1000: 0 becomes 150, then 127 more gives 277, and so on until the
		// gap is at most 100, then +1 per frame. Going down, (int) truncation of a negative gap
		// gives the same step size.
		if (increasingAmount + 100 < resourceAmount) {
			increasingAmount += (int)((resourceAmount - increasingAmount) * 0.15);
		} else if (increasingAmount < resourceAmount) {
			increasingAmount++;
		} else if (increasingAmount - 100 > resourceAmount) {
			increasingAmount += (int)((resourceAmount - increasingAmount) * 0.15);
		} else if (increasingAmount > resourceAmount) {
			increasingAmount--;
		}

		// Once hidden, Unity stops calling Update on the inactive object, so the count freezes
		// until Init reactivates it.
		if (increasingAmount <= 0 && hideOnZero) {
			gameObject.SetActive(false);
		}

		if (useMaxLimit && increasingAmount == resourceAmountMax) {
			lbAmount.text = string.Format("[ffffff]{0:#,##0}[-]", increasingAmount);
		} else {
			lbAmount.text = string.Format("{0:#,##0}", increasingAmount);
		}

		if (useMaxLimit && spGauge != null) {
			if (resourceAmountMax > 0) {
				spGauge.transform.localScale = new Vector3((float)increasingAmount / resourceAmountMax, 1f, 1f);
			} else {
				spGauge.transform.localScale = new Vector3(0f, 1f, 1f);
			}
		}
	}
}

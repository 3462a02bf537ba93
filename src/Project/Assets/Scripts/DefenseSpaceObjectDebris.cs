/*
 * Shows a debris field and, while it is selected, the crystal, gas and antimatter amounts it
 * holds. Init resets to the hidden-resource view whenever the data changes or the object is
 * selected. SetState passes the selection flag to ShowRes, so the labels appear exactly while
 * selected. ShowRes also picks one of three sprite sizes from the resource total and creates the
 * child sprite on first use.
 */
using UnityEngine;

public class DefenseSpaceObjectDebris : DefenseSpaceObject
{
	private SpriteUnitDebris spriteUnitDebris;	
	/// <summary>
	/// Last value passed to ShowRes.
	/// </summary>
	private bool showRes = false;

	public override void Init(int _unitno, int _unitid, int _unitcount, int _unitlevel, int _specializationId, int _x, int _y, int _patrol_x, int _patrol_y, int _placement_size, int _crystal, int _gas, int _antimatter, bool _destroyed, bool _under_construction)
	{
		if (isSelected || unitno != _unitno || unitid != _unitid || unitcount != _unitcount || unitlevel != _unitlevel || specializationId != _specializationId || x != _x || y != _y 
            || patrol_x != _patrol_x || patrol_y != _patrol_y || placement_size != _placement_size || crystal != _crystal || gas != _gas || antimatter != _antimatter || destroyed != _destroyed || under_construction != _under_construction)
		{
			base.Init(_unitno, _unitid, _unitcount, _unitlevel, _specializationId, _x, _y, _patrol_x, _patrol_y, _placement_size, _crystal, _gas, _antimatter, _destroyed, _under_construction);

			// Resource labels start hidden; SetState shows them on selection.
			ShowRes(false);
		}
	}

	public void ShowRes(bool _showRes)
	{
		showRes = _showRes;

		if (showRes)
		{
			int count = 0;
			if (crystal > 0)
			{
				transform.Find("Res1").gameObject.SetActive(true);
				// Amounts are grouped, e.g. 12345 shows as 12,345 under a culture that uses
				// commas.
				transform.Find("Res1").Find("Label").GetComponent<UILabel>().text = string.Format("{0:#,##0}", crystal);
				count++;
			}
			else
			{
				transform.Find("Res1").gameObject.SetActive(false);
			}

			if (gas > 0)
			{
				transform.Find("Res2").gameObject.SetActive(true);
				transform.Find("Res2").Find("Label").GetComponent<UILabel>().text = string.Format("{0:#,##0}", gas);
				count++;
			}
			else
			{
				transform.Find("Res2").gameObject.SetActive(false);
			}

			if (antimatter > 0)
			{
				transform.Find("Res3").gameObject.SetActive(true);
				transform.Find("Res3").Find("Label").GetComponent<UILabel>().text = string.Format("{0:#,##0}", antimatter);
				count++;
			}
			else
			{
				transform.Find("Res3").gameObject.SetActive(false);
			}

			// Visible rows are stacked at x 60: with all three present they sit at y 35, 0 and
			// -35.
			if (count == 3)
			{
				transform.Find("Res1").localPosition = new Vector3(60, 35, 0);
				transform.Find("Res2").localPosition = new Vector3(60, 0, 0);
				transform.Find("Res3").localPosition = new Vector3(60, -35, 0);
			}
			else if (count == 2)
			{
				// With two rows, index places whichever present resource comes first at 17 and the
				// second at -18, whatever pair it is.
				int index = 0;
				if (crystal > 0)
				{
					transform.Find("Res1").localPosition = new Vector3(60, 17 - index * 35, 0);
					index++;
				}

				if (gas > 0)
				{
					transform.Find("Res2").localPosition = new Vector3(60, 17 - index * 35, 0);
					index++;
				}

				if (antimatter > 0)
				{
					transform.Find("Res3").localPosition = new Vector3(60, 17 - index * 35, 0);
					index++;
				}
			}
			else
			{
				// A single row is centred at y 0; with no resources nothing is moved, since every
				// row is already hidden.
				if (crystal > 0)
				{
					transform.Find("Res1").localPosition = new Vector3(60, 0, 0);
				}
				
				if (gas > 0)
				{
					transform.Find("Res2").localPosition = new Vector3(60, 0, 0);
				}
				
				if (antimatter > 0)
				{
					transform.Find("Res3").localPosition = new Vector3(60, 0, 0);
				}
			}
		}
		else
		{
			transform.Find("Res1").gameObject.SetActive(false);
			transform.Find("Res2").gameObject.SetActive(false);
			transform.Find("Res3").gameObject.SetActive(false);
		}

		// Sprite size follows the total: above 5000 is type 3, above 500 type 2, else type 1, e.g.
		// a total of 600 gives 2 and exactly 5000 also gives 2.
		int type = 1;
		if (crystal + gas + antimatter > 5000)
		{
			type = 3;
		}
		else if (crystal + gas + antimatter > 500)
		{
			type = 2;
		}
		else
		{
			type = 1;
		}

		// Created once and reused; later calls only re-initialise it with the type and position.
		if (spriteUnitDebris == null)
		{
			GameObject objSpriteUnit = ResourceManager.Instance.CreateObject("Units", "SpriteUnitDebris", gameObject, false);
			objSpriteUnit.transform.Find("Scaler").localScale = new Vector3(scale, scale, scale);
			spriteUnitDebris = objSpriteUnit.GetComponent<SpriteUnitDebris>();
			spriteUnitDebris.Init(type, x, y);
		}
		else
		{
			spriteUnitDebris.Init(type, x, y);
		}
	}

	public override void SetState(bool _isSelected, bool _isShowSize, bool _isValidPos, bool _isValidPosPatrol)
	{
		isSelected = _isSelected;
		isShowSize = _isShowSize;
		isValidPos = _isValidPos;
		isValidPosPatrol = _isValidPosPatrol;

		// Runs before the other selection visuals so the resource rows follow isSelected.
		ShowRes(isSelected);

		if (objArrow != null)
			objArrow.gameObject.SetActive(isSelected);
		
		if (spSizeRange != null)
		{
			spSizeRange.gameObject.SetActive(_isShowSize);
			
			if (_isShowSize)
			{
				if (_isValidPos && isCollided == false)
				{
					spSizeRange.spriteName = "attack_s7";
				}
				else
				{
					spSizeRange.spriteName = "attack2_s7";
				}
			}
		}

		if (dragScrollView == null)
		{
			dragScrollView = GetComponent<UIDragScrollView>();
			dragScrollView.scrollView = transform.parent.parent.Find("ScrollSpace").GetComponent<UIScrollView>();
		}
		
		if (isSelected)
		{
			if (isValidPos)
			{
				SetColorState(ColorState.Blink);
			}
			else
			{
				SetColorState(ColorState.Alert);
			}
		}
		else
		{
			SetColorState(ColorState.Normal);
		}

		SetNotifyingStatus();
	}
}

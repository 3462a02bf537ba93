/*
 * Keeps a force field's child sprite in step with its data and animates repair. Init ignores
 * unchanged calls unless the object is selected, swaps the sprite when the unit id or count
 * changes, and otherwise re-initialises it. Update refreshes depth and stealth alpha and fills the
 * HP bar while repairTime is set.
 */
using UnityEngine;

public class DefenseSpaceObjectForceField : DefenseSpaceObject
{
	private SpriteUnitEtcForceField spriteUnitEtcForceField;
	
	public override void Init(int _unitno, int _unitid, int _unitcount, int _unitlevel, int _specializationId, int _x, int _y, int _patrol_x, int _patrol_y, int _placement_size, int _crystal, int _gas, int _antimatter, bool _destroyed, bool _under_construction)
	{
		if (isSelected || unitno != _unitno || unitid != _unitid || unitcount != _unitcount || unitlevel != _unitlevel || specializationId != _specializationId || x != _x || y != _y || 
            patrol_x != _patrol_x || patrol_y != _patrol_y || placement_size != _placement_size || crystal != _crystal || gas != _gas || antimatter != _antimatter || destroyed != _destroyed || under_construction != _under_construction)
		{
            bool create = false;

            // Uses the values from the previous call, so it must run before base.Init; the prefab
            // is the same for every unit id.
            if (unitid != _unitid || unitcount != _unitcount || spriteUnitEtcForceField == null)
            {
                create = true;
            }

			base.Init(_unitno, _unitid, _unitcount, _unitlevel, _specializationId, _x, _y, _patrol_x, _patrol_y, _placement_size, _crystal, _gas, _antimatter, _destroyed, _under_construction);

            if (create)
            {
                if (spriteUnitEtcForceField != null)
                {
                    GameObject.Destroy(spriteUnitEtcForceField.gameObject);
                }

                GameObject objSpriteUnit = ResourceManager.Instance.CreateObject("Units", "SpriteUnitEtcForceField", gameObject, false);
                objSpriteUnit.transform.Find("Scaler").localScale = new Vector3(scale, scale, scale);
                spriteUnitEtcForceField = objSpriteUnit.GetComponent<SpriteUnitEtcForceField>();
                spriteUnitEtcForceField.Init(_unitlevel, _destroyed, _under_construction);
            }
            else
            {
                spriteUnitEtcForceField.Init(_unitlevel, _destroyed, _under_construction);
            }

            SpriteUnit[] spriteUnit = GetComponentsInChildren<SpriteUnit>();
            // Outside visit mode a destroyed field shows zeroed HP bars; in visit mode or when
            // intact they are hidden.
            if (destroyed && GameManager.Instance.isVisitMode == false)
            {
                for (int i = 0, max = spriteUnit.Length; i < max; i++)
                {
                    spriteUnit[i].ShowHp(true);
                    spriteUnit[i].SetHp(0f, true);
                }
            }
            else
            {
                for (int i = 0, max = spriteUnit.Length; i < max; i++)
                {
                    spriteUnit[i].ShowHp(false);
                }
            }
		}	
	}

	void Update()
	{
        UpdateDepth();
        UpdateStealthAlpha();
		if (repairTime > 0f)
		{
			if (Time.time < repairTime + repairTimeTotal)
			{
				// The fill grows linearly, e.g. 2 seconds into a 5 second repair is 0.4, and the
				// cap keeps it at most 1.
				float hp = (Time.time - repairTime) / repairTimeTotal;
				if (hp > 1f)
					hp = 1f;
				spriteUnitEtcForceField.SetHp(hp, true);
			}
			else
			{
				// Past the end the timer clears and destroyed resets, so later frames skip this
				// block until a new repair starts.
				repairTime = 0f;
				destroyed = false;
				
				if (spriteUnitEtcForceField != null)
				{
					spriteUnitEtcForceField.Init(unitlevel, false, under_construction);
				}
			}
		}
	}
}

/*
 * Keeps a trade center's sprite in step with its data and feeds it the player's current stock.
 * Init skips unchanged, unselected updates and loads a prefab named by unit id when the id or
 * count changes. On every accepted call it passes the sprite either the crystal or the gas amount
 * and cap from the shared UserInfo, chosen by the sprite's resourceType. Update advances depth,
 * stealth alpha and the repair fill.
 */
using UnityEngine;

public class DefenseSpaceObjectEtcTradeCenter : DefenseSpaceObject
{
	private SpriteUnitEtcTradeCenter spriteUnitEtcTradeCenter;
	
	public override void Init(int _unitno, int _unitid, int _unitcount, int _unitlevel, int _specializationId, int _x, int _y, int _patrol_x, int _patrol_y, int _placement_size, int _crystal, int _gas, int _antimatter, bool _destroyed, bool _under_construction)
	{
		if (isSelected || unitno != _unitno || unitid != _unitid || unitcount != _unitcount || unitlevel != _unitlevel || specializationId != _specializationId || x != _x || y != _y || 
            patrol_x != _patrol_x || patrol_y != _patrol_y || placement_size != _placement_size || crystal != _crystal || gas != _gas || antimatter != _antimatter || destroyed != _destroyed || under_construction != _under_construction)
		{

            bool create = false;

            // Compared with the prior values before base.Init takes the new ones; a changed id or
            // count, or no sprite yet, builds a new one.
            if (unitid != _unitid || unitcount != _unitcount || spriteUnitEtcTradeCenter == null)
            {
                create = true;
            }

			base.Init(_unitno, _unitid, _unitcount, _unitlevel, _specializationId, _x, _y, _patrol_x, _patrol_y, _placement_size, _crystal, _gas, _antimatter, _destroyed, _under_construction);

            if (create)
            {
                if (spriteUnitEtcTradeCenter != null)
                {
                    GameObject.Destroy(spriteUnitEtcTradeCenter.gameObject);
                }

                // The unit id picks the prefab, so each id needs its own SpriteUnitEtcTradeCenter
                // prefab with a Scaler child.
                GameObject objSpriteUnit = ResourceManager.Instance.CreateObject("Units", "SpriteUnitEtcTradeCenter" + _unitid, gameObject, false);
                objSpriteUnit.transform.Find("Scaler").localScale = new Vector3(scale, scale, scale);
                spriteUnitEtcTradeCenter = objSpriteUnit.GetComponent<SpriteUnitEtcTradeCenter>();
                spriteUnitEtcTradeCenter.Init(_unitlevel, _destroyed, _under_construction);

                // resourceType equal to crystal uses crystal and crystal_max; any other value uses
                // gas and gas_max.
                if (spriteUnitEtcTradeCenter.resourceType == "crystal")
                {
                    spriteUnitEtcTradeCenter.InitResource(GenericSingleton<UserInfo>.Instance.crystal, GenericSingleton<UserInfo>.Instance.crystal_max);
                }
                else
                {
                    spriteUnitEtcTradeCenter.InitResource(GenericSingleton<UserInfo>.Instance.gas, GenericSingleton<UserInfo>.Instance.gas_max);
                }
            }
            else 
            {
                spriteUnitEtcTradeCenter.Init(_unitlevel, _destroyed, _under_construction);

                // The stock is refreshed even when the sprite is reused, so each accepted Init
                // shows the current amounts.
                if (spriteUnitEtcTradeCenter.resourceType == "crystal")
                {
                    spriteUnitEtcTradeCenter.InitResource(GenericSingleton<UserInfo>.Instance.crystal, GenericSingleton<UserInfo>.Instance.crystal_max);
                }
                else
                {
                    spriteUnitEtcTradeCenter.InitResource(GenericSingleton<UserInfo>.Instance.gas, GenericSingleton<UserInfo>.Instance.gas_max);
                }
            }

            SpriteUnit[] spriteUnit = GetComponentsInChildren<SpriteUnit>();
            // Outside visit mode a destroyed center shows every child bar at zero; otherwise the
            // bars are hidden.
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
				// The repair fill is the elapsed share of repairTimeTotal, e.g. 1 second into 4
				// gives 0.25.
				float hp = (Time.time - repairTime) / repairTimeTotal;
				if (hp > 1f)
					hp = 1f;
				spriteUnitEtcTradeCenter.SetHp(hp, true);
			}
			else
			{
				// When the span ends the repair is finished, so the timer and destroyed flag clear
				// and the sprite is re-initialised as intact.
				repairTime = 0f;
				destroyed = false;
				
				if (spriteUnitEtcTradeCenter != null)
				{
					spriteUnitEtcTradeCenter.Init(unitlevel, false, under_construction);
				}
			}
		}
	}
}

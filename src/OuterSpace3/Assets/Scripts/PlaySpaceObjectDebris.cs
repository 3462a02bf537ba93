/*
 * Places a debris sprite whose size class follows the total resources it holds, then marks the
 * object to wait for self-destruction.
 */
using UnityEngine;

public class PlaySpaceObjectDebris : PlaySpaceObject
{
	private SpriteUnitDebris spriteUnitDebris;
	
	public override void Init(int _owner_type, int _unitno, int _unitid, int _unitcount, int _unitlevel, int _specializationId, int _x, int _y, bool _isAttacker, int _crystal, int _gas, int _antimatter)
	{
		base.Init(_owner_type, _unitno, _unitid, _unitcount, _unitlevel, _specializationId, _x, _y, _isAttacker, _crystal,  _gas,  _antimatter);
		
		int debrisType = 1;
		// Sums all three resources: above 5000 gives type 3, above 500 gives type 2, anything else
		// type 1; a total of 600 gives 2, while exactly 500 gives 1.
		if (_crystal + _gas + _antimatter > 5000)
		{
			debrisType = 3;
		}
		else if (_crystal + _gas + _antimatter > 500)
		{
			debrisType = 2;
		}
		else
		{
			debrisType = 1;
		}

		// Reused across Init calls; only the type and position are refreshed.
		if (this.spriteUnitDebris == null)
		{			
			GameObject debrisResource = ResourceManager.Instance.CreateObject("Units","SpriteUnitDebris",this.gameObject,false);	
			debrisResource.transform.Find("Scaler").localScale = new Vector3(this.scale,this.scale,this.scale);
			this.spriteUnitDebris = debrisResource.GetComponent<SpriteUnitDebris>();
			this.spriteUnitDebris.Init(debrisType, _x, _y);
		}
		else
		{
			this.spriteUnitDebris.Init(debrisType, _x, _y);
		}
		
		this.wait_for_self_destroy	= true;
	}
}

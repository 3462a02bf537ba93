/*
 * Holds one unit on an explore map: owner type, identity, level, count, specialization, position,
 * patrol point, resource amounts and a linked DefenseSpaceObject.
 */
using UnityEngine;

public class ExploreMapUnitData
{
	public int owner_type;

	public int unitno;
	public int unitid;
	public int unitlevel;
	public int unitcount;

	public int specialization_id;
	public int posx;
	public int posy;
	public int patrol_posx;
	public int patrol_posy;

	public int crystal;
	public int gas;
	public int antimatter;
	
	public DefenseSpaceObject defenseSpaceObject;

	public ExploreMapUnitData()
	{
	}
}

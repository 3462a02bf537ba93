/*
 * Plain record of one placed defense unit: its position, patrol point, upgrade timer, resource
 * amounts, destroyed flag and scene object.
 */
using UnityEngine;

public class UserDefenseData {
	public int unitno;
	public int unitid;
	public int unitlevel;
	public int unitcount;
	public int x;
	public int y;
	public int patrol_x;
	public int patrol_y;
	public int upgrade_complete_time;
	public int crystal;
	public int gas;
	public int antimatter;
	public bool destroyed;
	
	
	
	public DefenseSpaceObject defenseSpaceObject;
}

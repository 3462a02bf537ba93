/*
 * Builder display whose body sprite depends on unit level: level 5 and up get a different
 * construction sprite.
 */
using UnityEngine;

public class DefenseBuilderUnitCore : DefenseBuilderUnit {

	public UISprite spBody;

	public override void Init(int unitid, int unitlevel, int _upgrade_complete_time)
	{
		base.Init(unitid, unitlevel, _upgrade_complete_time);
		if(unitlevel>=5)
		{
			spBody.spriteName = "construct_100105";
		}
		else
		{
			spBody.spriteName = "construct_100101";
		}
	}

}

using UnityEngine;

/// <summary>
/// Links a unit id to its current specialization and that specialization's level.
/// </summary>
public class UserUnitSpecializationData {
	public int code;
	public int unitid;	//유닛 ID
	public int specialization_id;	//현재 특성화 ID
	public int specialization_unitlevel;	//특성화 유닛레벨
}

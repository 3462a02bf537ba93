/*
 * Summons a temporary neutral ship under the single target unit number. StartTick creates it off
 * the aim point, registers it in neutralPlaySpaceObjects and warps it to the aim point. EndTick
 * finds it by the same number, warps it out and clears its wait_for_self_destroy flag.
 */
using UnityEngine;

public class SkillObjectWarpGate : SkillObject {
	PlaySpaceObject firingSpaceObject;

	#region SkillObject Functions
	public SkillObjectWarpGate():base() {
	}
	
	public override void Prepare() {
		base.Prepare();

	}
	
	public override void StartTick() {
		base.StartTick();

		// 새로운 우주물체를 생성한다. 생성후 발사 위치로 이동시킨다.
		if (action_target_unit_nos.Count == 1) {
			
			int front_type = action_target_owner_types[0];
			int back_type = action_target_owner_types[1];
			int left_type = action_target_owner_types[2];
			int right_type = action_target_owner_types[3];
			bool isLora = action_target_owner_types[4] == 1 ? true : false;

			// The guard skips creation when the number is already registered, since Dictionary.Add
			// throws on a duplicate key.
			if (playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[0]) == false) {
				
				// The ship starts at aim x - 200, y + 150: aim (500, 300) gives (300, 450).
				Vector3 initPos = new Vector3 (action_aim_posx - 200, action_aim_posy + 150, 0);
				Vector3 targetPos = new Vector3 (action_aim_posx, action_aim_posy, 0);
				
				GameObject obj = ResourceManager.Instance.CreateObject("Units", "PlaySpaceObjectShips", playScript.space, false);
				if (obj != null) {
					PlaySpaceObject pso = obj.GetComponent<PlaySpaceObject>();
					if (pso != null) {
						pso.is_lora = isLora;
						pso.wait_for_self_destroy = true;
						// Owner type 3; note that right_type is passed before left_type in this
						// call.
						pso.Init(3,action_target_unit_nos[0],front_type,back_type,right_type,left_type,(int)initPos.x,(int)initPos.y,false,0,0,0);
						pso.PrepareWarp(targetPos, true);
						playScript.neutralPlaySpaceObjects.Add(action_target_unit_nos[0],pso);
					}
				}
			}
		}
		
	}
	
	public override void EndTick() {
		base.EndTick();

		if (action_target_unit_nos.Count == 1) {

			// 임시로 만든 아군우주물체를 찾고, 그것을 원위치로 워프하는 모션을 취하도록 하자
			PlaySpaceObject pso = null;
			if (playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[0])) {
				pso = playScript.neutralPlaySpaceObjects[action_target_unit_nos[0]];
				// The flag is cleared only after WarpOut starts, after being set to true at
				// creation.
				pso.WarpOut();
				pso.wait_for_self_destroy = false;

				if (GenericSingleton<PlayInfo>.Instance.is_tutorial_replay == false) {
					SoundManager.Instance.PlayUISound("공용멘트13_방어군지원함대가도착하였습니다");
				}
			}
		}
		
	}
	
	public override void Cancel() {
		base.Cancel();
	}
	#endregion
}

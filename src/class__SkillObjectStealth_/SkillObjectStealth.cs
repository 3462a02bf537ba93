/*
 * Plays a voice cue in Prepare only for owner type 1 outside tutorial replays; every other phase
 * just defers to SkillObject.
 */
using UnityEngine;

public class SkillObjectStealth : SkillObject {


	#region SkillObject Functions
	public SkillObjectStealth():base() {
	}
	
	public override void Prepare() {
		base.Prepare();

		// 은폐 스킬에 대한 음성 출력
		if (GenericSingleton<PlayInfo>.Instance.is_tutorial_replay == false && action_owner_type == 1) {
			SoundManager.Instance.PlayUISound("06.구축함10_은폐를실시합니다");
		}

		
	}

	public override void StartTick() {
		base.StartTick();
	}
	
	public override void EndTick() {
		base.EndTick();
		
	}
	
	public override void Cancel() {
		base.Cancel();
	}
	#endregion
}

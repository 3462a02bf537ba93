/*
 * Buff component whose Init is empty; it adds nothing to SkillBuff.
 */
using UnityEngine;

public class SkillBuffCommon : SkillBuff {
	public void Init() {
	}
}

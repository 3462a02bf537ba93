/*
 * Buff component whose Init is empty; it adds nothing to SkillBuff.
 */
using UnityEngine;

public class SkillBuffECM : SkillBuff {
	public void Init() {
	}
}

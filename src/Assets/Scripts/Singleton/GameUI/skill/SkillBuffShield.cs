/*
 * Sets the shield sprite's scale on all three axes to the given factor, if the sprite is assigned.
 */
using UnityEngine;

public class SkillBuffShield : SkillBuff {
	public UISprite	spShield;

	public void Init(float _shieldScale) {
		if (spShield != null) {
			spShield.transform.localScale	= new Vector3(_shieldScale, _shieldScale, _shieldScale);
		}
	}
}

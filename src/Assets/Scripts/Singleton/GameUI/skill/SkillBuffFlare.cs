/*
 * Animates a flare buff. Every 0.05 seconds it turns trRot to face opposite the tracked object's
 * velocity, and each frame it steps the sprite through five frames. The object destroys itself
 * once the tracked reference is null, which also happens if Update runs before Init.
 */
using UnityEngine;

public class SkillBuffFlare : SkillBuff {
	public Transform	trRot;
	public UISprite		spFlare;

	private PlaySpaceObject	playSpaceObject;
	private float		rotationTimer;
	private float		startTime;

	private Vector3 velocity	= Vector3.zero;

	public void Init(PlaySpaceObject _playSpaceObject) {
		playSpaceObject	= _playSpaceObject;
		startTime		= Time.time;
	}

	void Update() {
		if (playSpaceObject != null) {
			if (rotationTimer < Time.time) {
				velocity							= playSpaceObject.GetcurrentVelocity();
				trRot.localRotation					= Quaternion.FromToRotation(Vector3.up, -velocity);

				rotationTimer	= Time.time + 0.05f;
			}
			
			float	time = 0.8f;
			float	delta = (Time.time - startTime) / time;
			int		count = 5;
			int		index = (int)(delta * count + 1);
			if (index < 1)				index = 1;
			// Frames cycle every 0.8 seconds. At delta 0.5 the index is 3, then 3 % 5 + 1 = 4,
			// giving flare_04; at the start it shows flare_02.
			index = (index % count) + 1;
			spFlare.spriteName = "flare_" + string.Format("{0:00}", index);
		} else {
			Destroy(gameObject);
		}
	}
}

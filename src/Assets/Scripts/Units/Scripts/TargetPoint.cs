/*
 * Forwards damage, steal and resource queries from projectiles to the PlaySpaceObject that owns
 * this point, and keeps a short-lived "aimed" timer. Init must run first: it registers this point
 * in the owner's targetPoints list. Until then, every call does nothing, and resource queries
 * report zero.
 */
using UnityEngine;

public class TargetPoint : MonoBehaviour {
	
	private PlaySpaceObject playSpaceObject;
	private float temporal_aim_timer = 0f;

	public void Init(PlaySpaceObject _playSpaceObject) {
		playSpaceObject = _playSpaceObject;
		playSpaceObject.targetPoints.Add(this);
	}

	public void Damage(float _damage, float _uranium_cannon_damage, float _antimatter_cannon_damage, int _attack_type) {
		if(playSpaceObject != null)
			playSpaceObject.Damage(_damage, _uranium_cannon_damage, _antimatter_cannon_damage, _attack_type, transform.position);
	}
	
	public void Steal(float _steal) {
		if(playSpaceObject != null)
			playSpaceObject.Steal(_steal);
	}
	
	public void GetTargetResources(out int _crystal, out int _gas, out int _antimatter) {
		_crystal = _gas = _antimatter = 0;
		if(playSpaceObject != null) {
			_crystal = playSpaceObject.current_crystal;
			_gas = playSpaceObject.current_gas;
			_antimatter = playSpaceObject.current_antimatter;
		}
	}

	public void AddTemporalAim(float _locktime) {
		// Can only extend a lock; a shorter request never cuts an existing one short.
		if((Time.time + _locktime) > temporal_aim_timer) temporal_aim_timer = Time.time + _locktime;
	}

	/// <summary>
	/// True while a lock is pending and the object is active in the hierarchy; Update clears the
	/// timer once it expires.
	/// </summary>
	public bool IsAimed() {
		if(temporal_aim_timer > 0f && gameObject.activeInHierarchy == true)
			return true;
		return false;
	}
	
	private void Update() {
		if(temporal_aim_timer > 0f && temporal_aim_timer < Time.time) temporal_aim_timer = 0f;
	}
}

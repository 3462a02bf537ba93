/*
 * Holds the server-sent state of one skill action and turns each update into lifecycle calls for
 * subclasses. Init compares the incoming values with the stored ones to detect a new action, a
 * cast, an end or a cancel. It then overwrites every field and calls Prepare, StartTick,
 * EffectTick, EndTick and Cancel in that order, as each case applies. The started and ended flags
 * limit StartTick and EndTick to one call per action, and Update closes an action when the server
 * clock runs past end tick + 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillObject : MonoBehaviour
{
	/// <summary>
	/// These flags keep StartTick and EndTick from repeating; they are reset only when a new action
	/// is detected.
	/// </summary>
	private bool started = false;
	private bool ended = false;

	protected PlayScript playScript;

	public int action_id;
	public int action_status;
	public int action_owner_type;	// 1: unit, 0: fort
	public int action_unit_no;
	public int action_sub_formation_no;
	public int action_unitid;
	public int action_skillid;
	public int action_prepare_timeid;
	public int action_remain_count;

	public List<int> action_target_owner_types;	// 1: unit, 0: fort
	public List<int> action_target_unit_nos;

	public int action_firecount;
	public int action_start_tick;
	public int action_end_tick;
	public int action_aim_posx;
	public int action_aim_posy;

	protected List<SkillEffect> skillEffects = new List<SkillEffect>();

	public void Init(PlayScript _playScript, int _action_id, int _action_status, int _action_owner_type, int _action_unit_no, int _action_sub_formation_no, int _action_unitid, int _action_skillid, int _action_prepare_timeid, int _action_remain_count, List<int> _action_target_owner_types, List<int> _action_target_unit_nos, int _action_firecount, int _action_start_tick, int _action_end_tick, int _action_aim_posx, int _action_aim_posy)
	{
		playScript = _playScript;

		bool isNew = false;
		bool isCasted = false;
		bool isEnded = false;

		bool isCanceled = false;

		// Detection has to come before the fields are overwritten, because it compares against the
		// previous values.
		if (_action_status > 0)
		{
			// A change in either tick marks a new action; since the fields start at 0, the first
			// positive update with nonzero ticks counts as new.
			if (action_start_tick != _action_start_tick || action_end_tick != _action_end_tick)
			{
				isNew = true;
			}

			if (_action_start_tick == PlayInfo.Instance.server_timeid)
			{
				isCasted = true;
			}
			
			if (_action_end_tick == PlayInfo.Instance.server_timeid)
			{
				isEnded = true;
			}
		}
		else if (action_status > 0)
		{
			// Cancel is detected when the stored status was positive and the incoming one is not.
			isCanceled = true;
		}

		action_id = _action_id;
		action_status = _action_status;
		action_owner_type = _action_owner_type;
		action_unit_no = _action_unit_no;
		action_sub_formation_no = _action_sub_formation_no;
		action_unitid = _action_unitid;
		action_skillid = _action_skillid;
		action_prepare_timeid = _action_prepare_timeid;
		action_remain_count = _action_remain_count;
		
		action_target_owner_types = _action_target_owner_types;
		action_target_unit_nos = _action_target_unit_nos;
		
		action_firecount = _action_firecount;
		action_start_tick = _action_start_tick;
		action_end_tick = _action_end_tick;
		action_aim_posx = _action_aim_posx;
		action_aim_posy = _action_aim_posy;

		if (isNew)
		{
			started = false;
			ended = false;

			Prepare();
		}

		if (isCasted && !started)
		{
			started = true;

			StartTick();
		}

		// EffectTick runs on every Init inside [start, end] inclusive: start 10 and end 12 give
		// calls at ticks 10, 11 and 12.
		if (PlayInfo.Instance.server_timeid >= _action_start_tick && PlayInfo.Instance.server_timeid <= _action_end_tick)
		{
			EffectTick();
		}

		// EndTick comes after EffectTick so the last tick's effect is applied first.
		if (isEnded && !ended)
		{
			ended = true;

			EndTick();
		}

		if (isCanceled)
		{
			Cancel();
		}
	}

	public virtual void Prepare()
	{

	}

	public virtual void StartTick()
	{

	}
	
	public virtual void EffectTick()
	{
		
	}

	public virtual void EndTick()
	{

	}

	public virtual void Cancel()
	{

	}

	public virtual void UpdateCallback() 
	{
		// Fallback for updates that skip the end: from end + 2 onward, EndTick fires if it has not
		// yet, and zeroing the status makes this run only once.
		if (action_status > 0 && PlayInfo.Instance.server_timeid > action_end_tick + 1)
		{
			action_status = 0;
			if (!ended)
			{
				ended = true;

				EndTick();
			}
		}
	}

	void Update()
	{
		UpdateCallback();
	}
}

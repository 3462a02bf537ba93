/*
 * Places a marker for one sub-formation and draws a line from the marker to that sub-formation's
 * slot-1 ship each frame. Clicks and drags on the marker set either a map position or a target
 * object for the sub-formation. Init finds its references through fixed child paths and leaves the
 * scaler hidden. StartControl must run before LateUpdate, OnClick and UseActiveSkill do anything.
 * SetTargetPos, SetTargetObject and GetTargetPos change targetSpaceObject and then call
 * SetSelected to keep the sprites in step. RefreshActiveSkill rebuilds playSkillInfos from this
 * sub-formation's attacker ships, and GetSkillUseData reports and clears the skills marked as
 * used.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlaySpaceFormationController : MonoBehaviour {
	public PlaySpaceObject masterShip;
	private PlayScript playScript;
	private PlayUISkillPanel playUISkillPanel;
	private PlaySpaceObject targetSpaceObject;

	public UIDragScrollView dragScrollView;

	public GameObject objScaler;
	public UISprite spLineToTarget;
	public UISprite spCircle1;
	public UISprite spCircle2;
	public UISprite spCircleDeactive;

	public bool isSelected;
	public bool isTargetExist;
	public bool isControllLost;
	public int sub_formation_id=1;

	/// <summary>
	/// Set false by Init and true by StartControl; until then LateUpdate, OnClick and
	/// UseActiveSkill return at once.
	/// </summary>
	private bool startControl;

	/// <summary>
	/// Keyed by active skill id. Ships of this sub-formation that share a skill share one entry,
	/// rebuilt by RefreshActiveSkill.
	/// </summary>
	public Dictionary<int, PlaySkillInfo> playSkillInfos = new Dictionary<int, PlaySkillInfo>();

	public class PlaySkillInfo {
		public int play_skill_id;
		public bool play_skill_usable;
		public int play_skill_prepare_timeid;
		public bool skill_used;
		public bool exist = true;
	}

	/// <summary>
	/// Both playScript and playUISkillPanel are looked up only when still null, so calling Init
	/// again keeps the first references found.
	/// </summary>
	public void Init(int _sub_formation_id) {
		sub_formation_id = _sub_formation_id;
		if(playScript == null) {
			playScript = transform.parent.parent.GetComponent<PlayScript>();
		}
		if(playScript != null) {
			masterShip = playScript.GetPlaySpaceObjectByFormationSlotId(sub_formation_id, 1);
		}

		if(playUISkillPanel == null) {
			playUISkillPanel = transform.parent.parent.Find("UI").Find("SkillPanel").GetComponent<PlayUISkillPanel>();
		}

		dragScrollView = GetComponent<UIDragScrollView>();
		dragScrollView.scrollView = transform.parent.parent.Find("ScrollSpace").GetComponent<UIScrollView>();

		objScaler = transform.Find("Scaler").gameObject;
		spLineToTarget = transform.Find("Scaler").Find("LineToTarget").GetComponent<UISprite>();
		spCircle1 = transform.Find("Scaler").Find("Circle1").GetComponent<UISprite>();
		spCircle2 = transform.Find("Scaler").Find("Circle2").GetComponent<UISprite>();
		spCircleDeactive = transform.Find("Scaler").Find("CircleDeactive").GetComponent<UISprite>();

		if(masterShip != null) {
			transform.position = masterShip.transform.position;
		}

		// SetSelected needs the sprites found above, so it must come after those lookups.
		SetSelected(false);
		isControllLost = false;

		startControl = false;

		gameObject.SetActive(true);

		// The scaler stays hidden until LateUpdate, after StartControl, finds a master ship.
		objScaler.SetActive(false);
	}

	public void StartControl() {
		startControl = true;
		if(masterShip != null) {
			transform.position = masterShip.transform.position;
		}

		// Only the selected marker gets the floating drag controller.
		if(isSelected) {
			Transform trFloatingDragController = transform.parent.Find("FloatingDragController");
			trFloatingDragController.gameObject.SetActive(true);
			trFloatingDragController.GetComponent<PlayFloatingDragController>().Init(this);
		}
	}

	public void SetSelected(bool _isSelected) {
		isSelected = _isSelected;
		// Colliders are on only while the marker is not selected, so only unselected markers can
		// be hit; OnClick also ignores a selected one.
		Collider[] cols = GetComponentsInChildren<Collider>();
		for(int i = 0; i < cols.Length; i++) {
			cols[i].enabled = isSelected ? false : true;
		}
		// With no target object, the scaler is moved down 15 and tilted 55.18 degrees about x.
		// With a target it sits flat at the origin.
		if(targetSpaceObject == null) {
			isTargetExist = false;
			objScaler.transform.localPosition = new Vector3(0, -15, 0);
			objScaler.transform.localRotation = Quaternion.Euler(55.18f,0,0);
			if(isSelected) {
				spLineToTarget.gameObject.SetActive(true);
				spLineToTarget.spriteName = "attack_line_b";

				spCircle1.gameObject.SetActive(true);
				spCircle1.spriteName = "attack_t1";

				spCircle2.gameObject.SetActive(true);
				spCircle2.spriteName = "attack_t2";

				spCircleDeactive.gameObject.SetActive(false);

			} else {
				spLineToTarget.gameObject.SetActive(true);
				spLineToTarget.spriteName = "attack_line_k";
				spCircle1.gameObject.SetActive(false);
				spCircle2.gameObject.SetActive(false);
				spCircleDeactive.gameObject.SetActive(true);
			}
		} else {
			isTargetExist = true;
			objScaler.transform.localPosition = new Vector3(0, 0, 0);
			objScaler.transform.localRotation = Quaternion.Euler(0,0,0);
			if(isSelected) {
				spLineToTarget.gameObject.SetActive(true);
				spLineToTarget.spriteName = "attack_line_k";

				spCircle1.gameObject.SetActive(true);
				spCircle1.spriteName = "attack2_t1";

				spCircle2.gameObject.SetActive(true);
				spCircle2.spriteName = "attack2_t2";
			
				spCircleDeactive.gameObject.SetActive(false);
			} else {
				spLineToTarget.gameObject.SetActive(true);
				spLineToTarget.spriteName = "attack_line_k";
				spCircle1.gameObject.SetActive(false);
				spCircle2.gameObject.SetActive(false);
				spCircleDeactive.gameObject.SetActive(true);
			}
		}
	}

	private void LateUpdate() {
		if(!startControl) {
			return;
		}
		// The cached master is looked up again when it is gone or has left slot 1.
		if((masterShip == null) || (masterShip.GetSubFormationSlotId() != 1)) {
			if(playScript != null) {
				masterShip = playScript.GetPlaySpaceObjectByFormationSlotId(sub_formation_id, 1);
				// Control is lost only when no slot-1 ship is found and the sub-formation has no
				// ships at all. If ships remain, the marker just hides its scaler below.
				if(masterShip == null && playScript.GetPlaySpaceObjectCountByFormation(sub_formation_id) == 0) {
					gameObject.SetActive(false);
					isSelected = false;
					isControllLost = true;
					return;
				}
			}
		}

		if(masterShip == null) {
			objScaler.SetActive(false);
			return;
		} else {
			objScaler.SetActive(true);
			isControllLost = false;
		}

		// A marker with a target object follows that object. Otherwise it stays where it was last
		// placed.
		if(targetSpaceObject != null) {
			transform.position = targetSpaceObject.transform.position;
		}
		// v runs from the marker to the master ship, both in the parent's local space. Its y part
		// is stretched by 1.751313 when there is no target, and by 1 when there is.
		Vector3 targetPos = transform.parent.worldToLocalMatrix.MultiplyPoint3x4(masterShip.transform.position);
		Vector3 v = targetPos-transform.localPosition;
		float scale=1f;
		if(isTargetExist) {
			scale=1f;
		} else {
			scale=1.751313f;
		}
		// Rotating by a-90 turns the sprite's local up axis toward angle a. The y scale is length
		// divided by 8, so a length of 80 gives a y scale of 10.
		float a = Mathf.Atan2(v.y*scale, v.x)*Mathf.Rad2Deg;
        Vector3 v2 = new Vector3(v.x, v.y*scale, 0);
        float dist = v2.magnitude;
		if(spLineToTarget != null) {
			spLineToTarget.transform.localRotation = Quaternion.Euler(0,0,a-90f);
			spLineToTarget.transform.localScale = new Vector3(2, dist/8f, 1);
		}
	}

	public void OnClick() {
		if(!startControl) {
			return;
		}
		if(playScript != null) {
			// While the skill panel waits for a target, a click passes the world point under the
			// mouse at z 0 to the panel instead of selecting.
			if(playScript.playUISkillPanel != null && playScript.playUISkillPanel.IsActiveSkillWaitTarget()) {
				playScript.playUISkillPanel.SkillTargetSelect(0, 0, UICamera.currentCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0)));
			} else {
				if(!isSelected) {
					// If the marker holds a target object and the first other controller found is
					// selected, that controller takes over this target. Voice plays, since
					// autoBattle is false. Otherwise this marker takes focus.
					if(isTargetExist && targetSpaceObject != null) {
						PlaySpaceFormationController sc = null;
						if(playScript.playSpaceFormationController1 != null && playScript.playSpaceFormationController1 != this) {
							sc = playScript.playSpaceFormationController1;
						} else if(playScript.playSpaceFormationController2 != null && playScript.playSpaceFormationController2 != this) {
							sc = playScript.playSpaceFormationController2;
						}
						if(sc != null && sc.isSelected) {
							sc.SetTargetObject(targetSpaceObject, false);
						} else {
							SetFocus();
						}
					} else {
						SetFocus();
					}
				}
			}
		}
	}

	public void SetFocus() {
		SetSelected(true);

		// The true argument includes inactive controllers, so hidden markers are deselected too.
		PlaySpaceFormationController[] cs = transform.parent.GetComponentsInChildren<PlaySpaceFormationController>(true);
		for(int i = 0; i < cs.Length; i++) {
			if(cs[i] != this) {
				cs[i].SetSelected(false);
			}
		}

		// Ships in this sub-formation are highlighted and all others are cleared.
		PlaySpaceObject[] sos = transform.parent.GetComponentsInChildren<PlaySpaceObject>();
		for(int i = 0; i < sos.Length; i++) {
			if(sos[i].GetSubFormationId() == sub_formation_id) {
				sos[i].ShowSelected(true);
			} else {
				sos[i].ShowSelected(false);
			}
		}

		Transform trFloatingDragController = transform.parent.Find("FloatingDragController");
		trFloatingDragController.gameObject.SetActive(true);
		trFloatingDragController.GetComponent<PlayFloatingDragController>().Init(this);

		if(playUISkillPanel != null) {
			playUISkillPanel.Init(this);
		}
	}

	public void SetTargetPos(Vector3 _targetWorldPos) {
		// The point is clamped to map 1's bounds in the parent's local x and y. Without a map 1
		// entry the position is left unchanged, but the target is still cleared.
		if (GameManager.Instance.mapInfos.ContainsKey(1)) {
			Vector3 v = transform.parent.worldToLocalMatrix.MultiplyPoint3x4(_targetWorldPos);
			MapInfo mapInfo = GameManager.Instance.mapInfos [1];
			if (v.x < mapInfo.minx) {
				v.x = mapInfo.minx;
			}
			if (v.x > mapInfo.maxx) {
				v.x = mapInfo.maxx;
			}
			if (v.y < mapInfo.miny) {
				v.y = mapInfo.miny;
			}
			if (v.y > mapInfo.maxy) {
				v.y = mapInfo.maxy;
			}
			transform.position = transform.parent.localToWorldMatrix.MultiplyPoint3x4 (v);
		}

		if(isSelected) {
			Transform trFloatingDragController = transform.parent.Find("FloatingDragController");
			trFloatingDragController.gameObject.SetActive(true);
			trFloatingDragController.GetComponent<PlayFloatingDragController>().Init(this);
		}

		// A position target replaces any target object, so SetSelected switches to the no-target
		// sprites.
		targetSpaceObject = null;
		SetSelected(isSelected);

		// The scaler's tweens restart from the beginning, so each new order plays its animation
		// again.
		UITweener[] tweeners = objScaler.GetComponentsInChildren<UITweener>();
		for(int i = 0; i < tweeners.Length; i++) {
			tweeners[i].ResetToBeginning();
			tweeners[i].enabled = true;
		}

		if(masterShip != null) {
			playScript.PlayShipVoiceSound(masterShip.unitid, false);
		}
	}

	public void SetTargetObject(PlaySpaceObject _targetSpaceObject, bool autoBattle) {
		// A null target changes nothing but can still play the voice.
		if(_targetSpaceObject != null) {
			targetSpaceObject = _targetSpaceObject;
			transform.position = targetSpaceObject.transform.position;

			if(isSelected) {
				Transform trFloatingDragController = transform.parent.Find("FloatingDragController");
				trFloatingDragController.gameObject.SetActive(true);
				trFloatingDragController.GetComponent<PlayFloatingDragController>().Init(this);
			}

			SetSelected(isSelected);

			UITweener[] tweeners = objScaler.GetComponentsInChildren<UITweener>();
			for(int i = 0; i < tweeners.Length; i++) {
				tweeners[i].ResetToBeginning();
				tweeners[i].enabled = true;
			}
		}

		// Auto battle retargeting plays no voice. Player orders pass true, and position orders
		// pass false.
		if(! autoBattle) {
			if(masterShip != null) {
				playScript.PlayShipVoiceSound(masterShip.unitid, true);
			}
		}
	}

	/// <summary>
	/// Coordinates are the marker's parent-local position, rounded. Owner type and unit number are
	/// 0 when there is no live target object.
	/// </summary>
	public void GetTargetPos(out int _tx, out int _ty, out int _target_owner_type, out int _target_unit_no) {
		Vector3 v = transform.parent.worldToLocalMatrix.MultiplyPoint3x4(transform.position);
		_tx = Mathf.RoundToInt(v.x);
		_ty = Mathf.RoundToInt(v.y);
		// A target marked for destruction is dropped here, and the visuals switch back to the
		// no-target look.
		if(targetSpaceObject != null && !targetSpaceObject.will_be_destroyed) {
			_target_owner_type = targetSpaceObject.owner_type;
			_target_unit_no = targetSpaceObject.unitno;
		} else {
			targetSpaceObject = null;
			_target_owner_type = 0;
			_target_unit_no = 0;
			SetSelected(isSelected);
		}
	}

	/// <summary>
	/// A move is refused only when the new point lies outside a bound and the move goes further
	/// outward. For example, with x below minx, a positive x delta is still accepted, so a marker
	/// outside the bounds can be dragged back. The delta is taken in world space, while the bounds
	/// are checked in local space. The method returns false when map 1 is missing.
	/// </summary>
	public bool OnDragByFloatingController(Vector3 pos) {
        if (GameManager.Instance.mapInfos.ContainsKey(1)) {
            Vector3 posLocal = transform.parent.worldToLocalMatrix.MultiplyPoint3x4(pos);
            Vector3 posDelta = pos - transform.position;
            MapInfo mapInfo = GameManager.Instance.mapInfos[1];
            if ((posLocal.x < mapInfo.minx && posDelta.x < 0)
                || (posLocal.x > mapInfo.maxx && posDelta.x > 0)
                || (posLocal.y < mapInfo.miny && posDelta.y < 0)
                || (posLocal.y > mapInfo.maxy && posDelta.y > 0)) {
                return false;
            }
            transform.position = pos;
            return true;
        }
		return false;
	}

	public void RefreshActiveSkill() {
		// Every entry is first marked missing and unusable, with prepare time 999. The skill_used
		// flag is kept.
		foreach(KeyValuePair<int,PlaySkillInfo> pair in playSkillInfos) {
			playSkillInfos[pair.Value.play_skill_id].play_skill_prepare_timeid = 999;
			playSkillInfos[pair.Value.play_skill_id].play_skill_usable = false;
			playSkillInfos[pair.Value.play_skill_id].exist = false;
		}

		if(playScript != null) {
			PlaySpaceObject p = null;
			foreach(KeyValuePair<int, PlaySpaceObject> pair in playScript.attackerPlaySpaceObjects) {
				p = pair.Value;
				// Ships marked for destruction and ships without an active skill do not count.
				if(p.active_skill_id > 0 && !p.will_be_destroyed) {
					if(p.attacker_sub_formation_id == sub_formation_id) {
						if(playSkillInfos.ContainsKey(p.active_skill_id)) {
							PlaySkillInfo ps = playSkillInfos[p.active_skill_id];
							ps.exist = true;
							// Usable if any sharing ship is usable. The prepare time is the
							// smallest among them: from 999, ships reporting 5 and then 3 leave 3.
							if(! ps.play_skill_usable && p.GetActiveSkillUsable(true)) {
								ps.play_skill_usable = true;
							}
							int skillPrepareTimeId = p.GetActiveSkillPrepareTimeid(true);
							if(skillPrepareTimeId < ps.play_skill_prepare_timeid) {
								ps.play_skill_prepare_timeid = skillPrepareTimeId;
							}
							playSkillInfos[p.active_skill_id] = ps;
						} else {
							PlaySkillInfo ps = new PlaySkillInfo();
							{
								ps.play_skill_id = p.active_skill_id;
								ps.play_skill_usable = p.GetActiveSkillUsable(true);
								ps.play_skill_prepare_timeid = p.GetActiveSkillPrepareTimeid(true);
								ps.exist = true;
							}
							playSkillInfos.Add(ps.play_skill_id, ps);
						}
					}
				}
			}
		}

		// Keys are collected first, because removing from the dictionary while enumerating it
		// would throw.
		List<int> removeTargets = new List<int>();
		foreach(KeyValuePair<int,PlaySkillInfo> pair in playSkillInfos) {
			PlaySkillInfo ps = pair.Value;
			if(! ps.exist) {
				removeTargets.Add(ps.play_skill_id);
			}
		}
		for(int i = 0, cnt = removeTargets.Count; i < cnt; i++) {
			playSkillInfos.Remove(removeTargets[i]);
		}

		// The skill panel is refreshed only when this marker is the selected one.
		if(playUISkillPanel != null) {
			if(isSelected) {
				playUISkillPanel.Init(this);
			}
		}
	}

	public void UseActiveSkill(int _active_skill_id) {
		if(!startControl) {
			return;
		}
		// Unknown skill ids are ignored.
		if(playSkillInfos.ContainsKey(_active_skill_id)) {
			PlaySkillInfo ps = playSkillInfos[_active_skill_id];
			ps.skill_used = true;
			playSkillInfos[_active_skill_id] = ps;
		}
	}

	/// <summary>
	/// Returns the id of each used skill followed by a comma, for example "12,30,", or an empty
	/// string if none were used. Each flag is cleared, so a second call returns only skills used in
	/// between.
	/// </summary>
	public string GetSkillUseData() {
		string result = string.Empty;
		foreach(KeyValuePair<int,PlaySkillInfo> pair in playSkillInfos) {
			PlaySkillInfo ps = pair.Value;
			if(ps.skill_used) {
				result+=ps.play_skill_id+",";
				playSkillInfos[ps.play_skill_id].skill_used = false;
			}
		}
		return result;
	}
}

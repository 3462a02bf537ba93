/*
 * Drives one numbered ship production slot in the shipyard popup, bound to entry queueno of
 * UserInfo.producesData. Init must run before anything else: it turns on the per-second Update
 * loop, and UpdateInfo builds the slot's state, including discounted cost and build time, from
 * that entry. PushOneUnit and PopOneUnit change the entry and the player's resources locally at
 * once, and keep the net difference in changeCount. FlushChangeCount later sends that difference
 * to the game server as one produce or cancel request. Selection is kept exclusive by OnClick
 * across sibling ShipBuildQueue objects, and only the selected slot writes the popup's total time
 * label.
 */
using System;

using UnityEngine;

public class ShipBuildQueue : MonoBehaviour {

	/// <summary>
	/// Popup that owns this slot; it receives the server responses and provides lbTotalTime.
	/// </summary>
	private PopupShipyard popupShipyard;

	/// <summary>
	/// Zero-based index into producesData; slots at or beyond produce_queue_max are drawn as
	/// unusable.
	/// </summary>
	public int queueno = 0;

	public UISprite spriteBg;

	public UILabel labelShipCount;
	public UILabel labelShipCountX;

	public UISprite spGaugeBg;
	public UISprite spGauge;

	public UISprite spShipIcon;

	public UILabel labelTimer;
	public UILabel labelNumber;

	public AutoRepeatButton btnSubtract;
	public UISprite spSubtract;

	/// <summary>
	/// Guards Update and UpdateInfo until Init has supplied popupShipyard.
	/// </summary>
	private bool initialized = false;
	private float lastupdatetime = 0f;
	/// <summary>
	/// Limits the shipyard refresh request to once per Init, even though UpdateTimer keeps seeing a
	/// due timer every second.
	/// </summary>
	private bool refresh_called = false;

	private bool emptyQueue = true;
	private bool selectedQueue = false;
	private bool usableQueue = false;

	private int unitid = 0;
	/// <summary>
	/// Net units added (positive) or removed (negative) since the last flush; UpdateInfo reapplies
	/// it to server data that has not yet seen it.
	/// </summary>
	private int changeCount = 0;
	/// <summary>
	/// Count last shown, so SetSelected can recolor the label without rereading producesData.
	/// </summary>
	private int reserveCount = 0;
	private UnitInfo unitInfo;
	private UserUnitData userUnitData;
	private UnitLevelInfo unitLevelInfo;

	/// <summary>
	/// Per-unit costs after discounts; PushOneUnit deducts them and PopOneUnit refunds them.
	/// </summary>
	private int cost_crystal = 0;
	private int cost_gas = 0;
	private int cost_antimatter = 0;
	/// <summary>
	/// Discounted seconds per unit, set only in UpdateInfo, and used by the gauge and the total
	/// time calculations.
	/// </summary>
	private int build_time = 0;

	
	public void Init( PopupShipyard _popupShipyard ) {
		popupShipyard = _popupShipyard;

		// Plain concatenation, not padding: queueno 0 shows "001" but queueno 9 shows "0010".
		labelNumber.text = "00" + (queueno+1);

		refresh_called = false;
		initialized = true;

		// UpdateInfo must run first, because UpdateTimer reads emptyQueue and build_time and
		// SetSelected reads usableQueue.
		UpdateInfo();
		UpdateTimer();

		SetSelected( selectedQueue );

		ResourceManager.Instance.SetSpriteAtlas("ShipyardIconAtlas",spShipIcon,false,1.0f);
	}

	void Update () {
		if( initialized ) {
			// A zero lastupdatetime lets the first frame run at once; after that the timer
			// refreshes at most once per second.
			if( lastupdatetime == 0f || lastupdatetime + 1.0f <= Time.time ) {
				lastupdatetime = Time.time;
				UpdateTimer();
			}
		}
	}

	public void UpdateInfo() {
		if( initialized ) {
			emptyQueue = true;
			usableQueue = false;

			if( queueno < GenericSingleton<UserInfo>.Instance.produce_queue_max ) {
				usableQueue = true;

				if( queueno < GenericSingleton<UserInfo>.Instance.producesData.Count ) {
					UserProduceData produce_data = GenericSingleton<UserInfo>.Instance.producesData[queueno];

					// Pending local changes are folded into the freshly read entry and written
					// back, so other readers of producesData see the same count this slot shows.
					if( 0 != changeCount && 0 != unitid ) {
						produce_data.unitid = unitid;

						if( 0 > produce_data.unitcount + changeCount ) {
							produce_data.unitcount = -changeCount;
						} else if( 100 < produce_data.unitcount + changeCount ) {
							produce_data.unitcount = 100 - changeCount;
						} else {
							produce_data.unitcount += changeCount;
						}

						GenericSingleton<UserInfo>.Instance.producesData[queueno] = produce_data;
					}

					// A count above zero whose unitid has no UnitInfo leaves the slot empty and
					// does not touch the subtract button.
					if( produce_data.unitcount > 0 ) {
                        if (GameManager.Instance.unitInfos.ContainsKey(produce_data.unitid))
                        {
                            unitid = produce_data.unitid;

                            unitInfo = GameManager.Instance.unitInfos[produce_data.unitid];
                            userUnitData = GenericSingleton<UserInfo>.Instance.unitsData[produce_data.unitid];
                            // Level info is indexed by the free level minus one, so level 1 reads
                            // element 0.
                            unitLevelInfo = unitInfo.unitSpecializationInfos[userUnitData.free_unit_specialization_id].unitLevelInfos[userUnitData.free_unit_level - 1];

                            cost_crystal = unitLevelInfo.cost_crystal;
                            cost_gas = unitLevelInfo.cost_gas;
                            cost_antimatter = unitLevelInfo.cost_antimatter;
                            build_time = unitLevelInfo.build_time;

                            // Both reductions are percentages subtracted from 100: cost 200 with
                            // 10 and 5 gives round(200 × 85 × 0.01) = 170.
                            cost_crystal = Mathf.RoundToInt(cost_crystal * (100.0f - GenericSingleton<UserInfo>.Instance.reduce_ship_cost_by_research - GenericSingleton<UserInfo>.Instance.reduce_ship_cost) * 0.01f);
                            cost_gas = Mathf.RoundToInt(cost_gas * (100.0f - GenericSingleton<UserInfo>.Instance.reduce_ship_cost_by_research - GenericSingleton<UserInfo>.Instance.reduce_ship_cost) * 0.01f);
                            cost_antimatter = Mathf.RoundToInt(cost_antimatter * (100.0f - GenericSingleton<UserInfo>.Instance.reduce_ship_cost_by_research - GenericSingleton<UserInfo>.Instance.reduce_ship_cost) * 0.01f);

                            // For example, 600 seconds with reduce_ship_time 20 gives 480.
                            build_time = Mathf.RoundToInt(build_time * (100.0f - GenericSingleton<UserInfo>.Instance.reduce_ship_time) * 0.01f);

                            // Sprite key is unitid × 100 plus the specialization id: unit 101 with
                            // specialization 11 gives "mss_10111".
                            int specialization_id = unitid * 100 + userUnitData.free_unit_specialization_id;
                            UnitSpecializationInfo unitinspec_info = GameManager.Instance.unitInfos[unitid].unitSpecializationInfos[userUnitData.free_unit_specialization_id];

                            emptyQueue = false;
                            reserveCount = produce_data.unitcount;

                            if (selectedQueue)
                            {
                                // NGUI color tags; the blue tone marks the selected slot and the
                                // gray tone any other, and 1234 formats as "1,234".
                                labelShipCount.text = string.Format("[367c8f]{0:#,##0}[-]", produce_data.unitcount);
                                labelShipCountX.text = "[367c8f]x[-]";
                            }
                            else
                            {
                                labelShipCount.text = string.Format("[878787]{0:#,##0}[-]", produce_data.unitcount);
                                labelShipCountX.text = "[878787]x[-]";
                            }
                            labelTimer.gameObject.SetActive(true);
                            spGaugeBg.gameObject.SetActive(true);
                            spShipIcon.gameObject.SetActive(true);

                            spShipIcon.spriteName = "mss_" + specialization_id;

                            labelNumber.gameObject.SetActive(false);

                            btnSubtract.SetEnabled(true);
                            spSubtract.alpha = 1.0f;
                        }
					} else {
						btnSubtract.SetEnabled(false);
						spSubtract.alpha = 0.01f;
						labelNumber.gameObject.SetActive(true);
					}
				}
			} else {
				btnSubtract.SetEnabled(false);
				spSubtract.alpha = 0.01f;
				labelNumber.gameObject.SetActive(false);
			}

			// Every path that found no queued units ends here, so the count, timer, gauge and icon
			// are always cleared together.
			if( emptyQueue ) {
				labelShipCount.text = string.Empty;
				labelShipCountX.text = string.Empty;
				labelTimer.gameObject.SetActive(false);
				spGaugeBg.gameObject.SetActive(false);
				spShipIcon.gameObject.SetActive(false);
			}
		}
	}

	public void UpdateTimer() {
		if( !emptyQueue ) {
			UserProduceData produce_data = GenericSingleton<UserInfo>.Instance.producesData[queueno];
			// A positive next_produce_time means the front unit is in production; zero means
			// production has not started.
			if( produce_data.next_produce_time > 0 ) {
				DateTime next_time = GameUtils.ToDateTime(produce_data.next_produce_time);
				int timespan = (int)(next_time - DateTime.Now).TotalSeconds;

				// An overdue timer shows 0 and, if the entry is not blocked, asks the server once
				// for fresh shipyard data; visit mode, or showMessageMode being off, skips the
				// request.
				if( 0 > timespan ) {
					timespan = 0;

					if( produce_data.blocked == 0 && false == refresh_called ) {
						refresh_called = true;

						if( false == GameManager.Instance.isVisitMode && GameManager.Instance.showMessageMode ) {
							WWWForm form = new WWWForm();
							form.AddField("refresh", 0);		// 그냥 리프레시 불러주기
							NetworkManager.Instance.SendPacketToGameServer(popupShipyard, "get_shipyard_data", form, false);
						}
					}
				}

				if( null != labelTimer ) {
					labelTimer.text = GameUtils.SecondsToTimeString(timespan, true);
				}

				if( null != spGauge && 0 < build_time ) {
					// Gauge width is the elapsed fraction of one unit: build_time 300 with 120
					// seconds left gives 1 − 0.4 = 0.6; the build_time check avoids dividing by
					// zero.
					spGauge.transform.localScale = new Vector3(1.0f - ((float)timespan / (float)build_time), 1.0f, 1.0f);
				}

				if( selectedQueue && null != popupShipyard && null != popupShipyard.lbTotalTime ) {
					if( 1 == produce_data.unitcount ) {
						int total_time = timespan;
						popupShipyard.lbTotalTime.text = GameUtils.SecondsToTimeString(total_time, true);
					} else if( 1 < produce_data.unitcount ) {
						// The running unit's remainder plus full build times for the rest: 4
						// units, 120 seconds left and 300 per unit give 1020.
						int total_time = timespan + build_time * (produce_data.unitcount - 1);
						popupShipyard.lbTotalTime.text = GameUtils.SecondsToTimeString(total_time, true);
					} else {
						popupShipyard.lbTotalTime.text = string.Empty;
					}
				}
			} else {
				if( null != labelTimer ) {
					labelTimer.gameObject.SetActive(false);
				}

				if( null != spGauge ) {
					spGauge.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
				}

				if( selectedQueue && null != popupShipyard && null != popupShipyard.lbTotalTime ) {
					// Nothing has started, so the total is the full time for every unit, for
					// example 3 × 300 = 900.
					int total_time = build_time * produce_data.unitcount;
					popupShipyard.lbTotalTime.text = GameUtils.SecondsToTimeString(total_time, true);
				}
			}
		} else {
			if( selectedQueue && null != popupShipyard && null != popupShipyard.lbTotalTime ) {
				popupShipyard.lbTotalTime.text = string.Empty;
			}
		}
	}

	public int GetQueueNo() {
		return queueno;
	}

	public bool GetSelected() {
		return selectedQueue;
	}

	/// <summary>
	/// Sets the background for the usable, selected or unselected state, reruns the timer so the
	/// selected slot takes over lbTotalTime, and recolors the count from reserveCount.
	/// </summary>
	public void SetSelected( bool _selected ) {
		selectedQueue = _selected;

		if( usableQueue ) {
			if( selectedQueue ) {
				spriteBg.spriteName = "fleet_pan1";
			} else {
				spriteBg.spriteName = "fleet_pan2";
			}
		} else {
			spriteBg.spriteName = "fleet_pan3";
		}

		if( selectedQueue ) {
			UpdateTimer();
		}

		if( !emptyQueue ) {
			if( selectedQueue ) {
				labelShipCount.text = string.Format("[367c8f]{0:#,##0}[-]", reserveCount);
				labelShipCountX.text = "[367c8f]x[-]";
			} else {
				labelShipCount.text = string.Format("[878787]{0:#,##0}[-]", reserveCount);
				labelShipCountX.text = "[878787]x[-]";
			}
		} else {
			labelShipCount.text = string.Empty;
			labelShipCountX.text = string.Empty;
		}
	}

	public void OnClick() {
		if( usableQueue ) {
			// 버튼 칠하기.
			ShipBuildQueue[] queue_buttons = this.transform.parent.GetComponentsInChildren<ShipBuildQueue>(true);
			for( int i=0; i<queue_buttons.Length; i++ ) {
				if( i != queueno ) {
					queue_buttons[i].SetSelected(false);
				}
			}

			// The selection sound plays only when the selection actually changes.
			if( false == selectedQueue ) {
				SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
			}

			SetSelected(true);
		}
	}

	/// <summary>
	/// Queues one unit locally and returns a status: 1 added, 0 no unit, −1 a different unit
	/// already occupies the slot, −2 reserve limit reached, −3/−4/−5 short of crystal, gas or
	/// antimatter, −6 unit level below 1, −8 over population capacity.
	/// </summary>
	public int PushOneUnit( int _unitid ) {
		UserProduceData produce_data = GenericSingleton<UserInfo>.Instance.producesData[queueno];

		UnitInfo _unitInfo = GameManager.Instance.unitInfos[_unitid];
		UserUnitData _userUnitData = GenericSingleton<UserInfo>.Instance.unitsData[_unitid];
		// Rejecting level 0 here keeps the level index below from becoming −1.
		if (_userUnitData.free_unit_level < 1)
			return -6;

		// An empty slot adopts whatever unit is requested; an occupied slot accepts only the same
		// unit.
		if( emptyQueue || produce_data.unitcount == 0 ) {
			unitid = _unitid;
			unitInfo = _unitInfo;
			userUnitData = _userUnitData;
			unitLevelInfo = unitInfo.unitSpecializationInfos[userUnitData.free_unit_specialization_id].unitLevelInfos[userUnitData.free_unit_level - 1];
		} else {
			if( 0 != unitid && unitid != _unitid ) {
				return -1;	// '이미 유닛 생산중인 칸에이므로, 다른 유닛은 생산할 수 없습니다.'
			}

			if( produce_data.unitcount >= GenericSingleton<UserInfo>.Instance.produce_queue_max_reserve ) {
				UIManager.Instance.sceneBase.SetTutorialEvent("clickshipbuildmax", null, 0);
				return -2;
			}

			unitid = _unitid;
			unitInfo = _unitInfo;
			userUnitData = _userUnitData;
			unitLevelInfo = unitInfo.unitSpecializationInfos[userUnitData.free_unit_specialization_id].unitLevelInfos[userUnitData.free_unit_level - 1];
		}

		if( 0 < unitid ) {
			cost_crystal = unitLevelInfo.cost_crystal;
			cost_gas = unitLevelInfo.cost_gas;
			cost_antimatter = unitLevelInfo.cost_antimatter;

			cost_crystal = Mathf.RoundToInt(cost_crystal * (100.0f - GenericSingleton<UserInfo>.Instance.reduce_ship_cost_by_research - GenericSingleton<UserInfo>.Instance.reduce_ship_cost) * 0.01f);
			cost_gas = Mathf.RoundToInt(cost_gas * (100.0f - GenericSingleton<UserInfo>.Instance.reduce_ship_cost_by_research - GenericSingleton<UserInfo>.Instance.reduce_ship_cost) * 0.01f);
			cost_antimatter = Mathf.RoundToInt(cost_antimatter * (100.0f - GenericSingleton<UserInfo>.Instance.reduce_ship_cost_by_research - GenericSingleton<UserInfo>.Instance.reduce_ship_cost) * 0.01f);

			int specialization_id = unitid * 100 + userUnitData.free_unit_specialization_id;
			UnitSpecializationInfo unitinspec_info = GameManager.Instance.unitInfos[unitid].unitSpecializationInfos[userUnitData.free_unit_specialization_id];

			// 자원이 충분한가?
			if( cost_crystal > 0 && GenericSingleton<UserInfo>.Instance.crystal_updater.GetSatisfyTime(cost_crystal) > 0 ) {
				UIManager.Instance.sceneBase.SetTutorialEvent("clickshipbuildmax", null, 0);
				return -3;	// '크리스탈 수량이 부족합니다.'
			}

			if( cost_gas > 0 && GenericSingleton<UserInfo>.Instance.gas_updater.GetSatisfyTime(cost_gas) > 0 ) {
				UIManager.Instance.sceneBase.SetTutorialEvent("clickshipbuildmax", null, 0);
				return -4;	// '가스 수량이 부족합니다.'
			}

			if( cost_antimatter > 0 && GenericSingleton<UserInfo>.Instance.antimatter_updater.GetSatisfyTime(cost_antimatter) > 0 ) {
				return -5;	// '반물질 수량이 부족합니다.'
			}

			// 우주선 병력이 충분한가?
			int population = GenericSingleton<UserInfo>.Instance.starport_population_use;
			for( int i=0, icnt=GenericSingleton<UserInfo>.Instance.producesData.Count; i<icnt; i++ ) {
				UserProduceData loop_produce_data = GenericSingleton<UserInfo>.Instance.producesData[i];
				if( loop_produce_data.unitcount > 0 && loop_produce_data.unitid > 0 ) {
					population += (GameManager.Instance.unitInfos[loop_produce_data.unitid].population * loop_produce_data.unitcount);
				}
			}

			if( population + GameManager.Instance.unitInfos[unitid].population > (GenericSingleton<UserInfo>.Instance.starport_population_max + GenericSingleton<UserInfo>.Instance.starport_population_max_add) ) {
				UIManager.Instance.sceneBase.SetTutorialEvent("clickshipbuildmax", null, 0);
				return -8;	// '본부의 함대 수용 한도를 초과했습니다.'
			}

			// 생성!
			produce_data.unitid = unitid;
			produce_data.unitcount += 1;

			// A first unit starts with no production time, so UpdateTimer shows it as not yet
			// started.
			if( produce_data.unitcount == 1 ) {
				produce_data.next_produce_time = 0;
			}
			
			GenericSingleton<UserInfo>.Instance.producesData[queueno] = produce_data;

			// Reaching 10 reserved units of unit 101 or 102 triggers the tutorial event.
			if( produce_data.unitid == 101 || produce_data.unitid == 102 ) {
				if( produce_data.unitcount == 10 ) {
					UIManager.Instance.sceneBase.SetTutorialEvent("clickshipbuildmax", null, 0);
				}
			}

			emptyQueue = false;
			reserveCount = produce_data.unitcount;

			if (selectedQueue)
            {
				labelShipCount.text = string.Format("[367c8f]{0:#,##0}[-]", produce_data.unitcount);
				labelShipCountX.text = "[367c8f]x[-]";
			}
            else
            {
				labelShipCount.text = string.Format("[878787]{0:#,##0}[-]", produce_data.unitcount);
				labelShipCountX.text = "[878787]x[-]";
			}
			
			spGaugeBg.gameObject.SetActive(true);

			spShipIcon.gameObject.SetActive(true);
			spShipIcon.spriteName = "mss_" + specialization_id;

			btnSubtract.SetEnabled(true);
			spSubtract.alpha = 1.0f;
			labelNumber.gameObject.SetActive(false);

			// Resources are spent on the client at once; the server only learns of the change when
			// FlushChangeCount runs.
			GenericSingleton<UserInfo>.Instance.crystal -= cost_crystal;
			GenericSingleton<UserInfo>.Instance.gas -= cost_gas;
			GenericSingleton<UserInfo>.Instance.antimatter -= cost_antimatter;

			GenericSingleton<UserInfo>.Instance.RefreshResource();

			SetSelected(selectedQueue);
			changeCount++;
			return 1;	// 'OK'
		}

		return 0;	// '뭘 생산하라고 하신거죠?'
	}

	/// <summary>
	/// Removes one unit locally and refunds its cost at the current discount rates; returns 1 on
	/// success, or 0 when the slot holds nothing.
	/// </summary>
	public int PopOneUnit() {
		UserProduceData produce_data = GenericSingleton<UserInfo>.Instance.producesData[queueno];

		if( emptyQueue || produce_data.unitcount <= 0 || unitid == 0 ) {
			return 0;
		}

		unitInfo = GameManager.Instance.unitInfos[unitid];
		userUnitData = GenericSingleton<UserInfo>.Instance.unitsData[unitid];
		unitLevelInfo = unitInfo.unitSpecializationInfos[userUnitData.free_unit_specialization_id].unitLevelInfos[userUnitData.free_unit_level - 1];

		cost_crystal = unitLevelInfo.cost_crystal;
		cost_gas = unitLevelInfo.cost_gas;
		cost_antimatter = unitLevelInfo.cost_antimatter;

		cost_crystal = Mathf.RoundToInt(cost_crystal * (100.0f - GenericSingleton<UserInfo>.Instance.reduce_ship_cost_by_research - GenericSingleton<UserInfo>.Instance.reduce_ship_cost) * 0.01f);
		cost_gas = Mathf.RoundToInt(cost_gas * (100.0f - GenericSingleton<UserInfo>.Instance.reduce_ship_cost_by_research - GenericSingleton<UserInfo>.Instance.reduce_ship_cost) * 0.01f);
		cost_antimatter = Mathf.RoundToInt(cost_antimatter * (100.0f - GenericSingleton<UserInfo>.Instance.reduce_ship_cost_by_research - GenericSingleton<UserInfo>.Instance.reduce_ship_cost) * 0.01f);

		int specialization_id = unitid * 100 + userUnitData.free_unit_specialization_id;
		UnitSpecializationInfo unitinspec_info = GameManager.Instance.unitInfos[unitid].unitSpecializationInfos[userUnitData.free_unit_specialization_id];

		produce_data.unitid = unitid;
		produce_data.unitcount -= 1;

		// Removing the last unit clears the timer and puts the slot back in its empty layout.
		if( produce_data.unitcount == 0 ) {
			produce_data.next_produce_time = 0;
			labelShipCount.text = string.Empty;
			labelShipCountX.text = string.Empty;
			labelTimer.gameObject.SetActive(false);
			emptyQueue = true;
			spGaugeBg.gameObject.SetActive(false);
			spShipIcon.gameObject.SetActive(false);
			btnSubtract.SetEnabled(false);
			spSubtract.alpha = 0.01f;
			labelNumber.gameObject.SetActive(true);
		} else {
			if (selectedQueue)
            {
				labelShipCount.text = string.Format("[367c8f]{0:#,##0}[-]", produce_data.unitcount);
				labelShipCountX.text = "[367c8f]x[-]";
			}
            else
            {
				labelShipCount.text = string.Format("[878787]{0:#,##0}[-]", produce_data.unitcount);
				labelShipCountX.text = "[878787]x[-]";
			}
			
			emptyQueue = false;
			reserveCount = produce_data.unitcount;
		}
		
		GenericSingleton<UserInfo>.Instance.producesData[queueno] = produce_data;
		GenericSingleton<UserInfo>.Instance.crystal += cost_crystal;
		GenericSingleton<UserInfo>.Instance.gas += cost_gas;
		GenericSingleton<UserInfo>.Instance.antimatter += cost_antimatter;

		GenericSingleton<UserInfo>.Instance.RefreshResource();

		SetSelected(selectedQueue);
		changeCount--;
		return 1;	// 'OK'
	}

	public void FlushChangeCount() {
		// Only the net change is sent: five additions then two removals send a single produce_ship
		// with count 3, and a zero net change sends nothing.
		if( changeCount > 0 ) {
			WWWForm form = new WWWForm();
			form.AddField("queueno", queueno);
			form.AddField("unitid", unitid);
			form.AddField("count", changeCount);
			// The prefix += increments last_produce_packet and sends the new value, so each
			// request gets a fresh id.
			form.AddField("packetid", GenericSingleton<UserInfo>.Instance.last_produce_packet += 1);
			NetworkManager.Instance.SendPacketToGameServer(popupShipyard, "produce_ship", form, false);
			// Reset after sending so UpdateInfo stops reapplying the change and it is not sent
			// again.
			changeCount = 0;
		} else if( changeCount < 0 ) {
			WWWForm form = new WWWForm();
			form.AddField("queueno", queueno);
			form.AddField("unitid", unitid);
			form.AddField("count", -changeCount);
			form.AddField("packetid", GenericSingleton<UserInfo>.Instance.last_produce_packet += 1);
			NetworkManager.Instance.SendPacketToGameServer(popupShipyard, "produce_ship_cancel", form, false);
			changeCount = 0;
		}
	}

	/// <summary>
	/// On an unselected slot, a press only selects it; on a selected slot, each repeat removes one
	/// unit and updates every ship panel's resource requirements.
	/// </summary>
	public void OnRepeatClick() {
		if( false == selectedQueue ) {
			OnClick();
		} else {
			if( 1 == PopOneUnit() ) {
				SoundManager.Instance.PlayUISound("조선소 - 함선 생산취소");

				if( null != popupShipyard && null != popupShipyard.shipSelectScrollView ) {
					ShipBuildPanel[] panels = popupShipyard.shipSelectScrollView.GetComponentsInChildren<ShipBuildPanel>(true);
					for( int i=0; i<panels.Length; i++ ) {
						panels[i].RefreshResourceRequired();
					}
				}

				UpdateTimer();
			}
		}
	}

	/// <summary>
	/// A held removal sequence is sent to the server as a single cancel request when it ends.
	/// </summary>
	public void OnEndOfRepeatClick() {
		FlushChangeCount();
	}

	public void BuildShipNow() {
		if( queueno < GenericSingleton<UserInfo>.Instance.producesData.Count ) {
			UserProduceData produce_data = GenericSingleton<UserInfo>.Instance.producesData[queueno];
			if( unitid > 0 && produce_data.unitcount > 0 ) {
				// The star credit price is whole minutes plus one, taken from full build times for
				// the whole queue: 3 units × 300 seconds = 900 seconds, which costs 16.
				int total_time_sec = build_time * produce_data.unitcount;
				int total_population = unitInfo.population * produce_data.unitcount;

				// Checks the full queued population against capacity before offering to finish
				// instantly.
				if( (GenericSingleton<UserInfo>.Instance.starport_population_use + total_population) >
					(GenericSingleton<UserInfo>.Instance.starport_population_max + GenericSingleton<UserInfo>.Instance.starport_population_max_add) )
				{
					GameObject go = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true );
					if( go != null ) {
						go.GetComponent<ConfirmPopup>().Init(null, null, "너무 많이 예약되어 있습니다. 본부의 함대 수용량을 초과합니다." );
						go.SetActive( true );
					}
				} else if( GenericSingleton<UserInfo>.Instance.starcredit + GenericSingleton<UserInfo>.Instance.starcredit_gift < (total_time_sec / 60) + 1 ) {
					// 스타크레딧 부족
					GameObject go = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true );
					if( go != null ) {
						go.GetComponent<ConfirmPopup>().Init(null, null, "스타크레딧이 부족합니다." );
						go.SetActive( true );
					}
				} else {
					// 사용하기
					GameObject popupObj = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true );
					if( popupObj != null) {
						// The popup is handed this GameObject and the name "BuildShipNowOk", which
						// it is expected to call when the player confirms.
						popupObj.GetComponent<OkCancelPopup>().Init( gameObject, "BuildShipNowOk", null, String.Format("[ff0079][b]{0:#,##0}[/b] 스타크레딧[-]을 소모하여 함선을 즉시 생산합니다.", (total_time_sec / 60) + 1) );
						popupObj.SetActive( true );
					}
				}
			}
		}
	}

	public void BuildShipNowOk() {
		// Checks the slot again, because the queue can change while the confirmation is open, then
		// asks the server to finish every queued unit.
		if( queueno < GenericSingleton<UserInfo>.Instance.producesData.Count ) {
			UserProduceData produce_data = GenericSingleton<UserInfo>.Instance.producesData[queueno];
			if( unitid > 0 && produce_data.unitcount > 0 ) {
				WWWForm form = new WWWForm();
				form.AddField("queueno", queueno );
				form.AddField("unitid", unitid );
				form.AddField("count", produce_data.unitcount);
				form.AddField("packetid", GenericSingleton<UserInfo>.Instance.last_produce_packet += 1);

				NetworkManager.Instance.SendPacketToGameServer(popupShipyard, "produce_ship_now", form, false);
			}
		}
	}

}

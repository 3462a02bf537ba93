/*
 * Drives one card in the shipyard's ship list: Init places the card by slot, reads the player's
 * unit level and specialization, works out the reduced build costs and styles the card as
 * researched or unresearched. OnRepeatClick pushes one unit into whichever build queue is selected
 * and stores the result in errorCode. OnEndOfRepeatClick reads that stored code to show at most
 * one message, then flushes the selected queue. RefreshResourceRequired colours the two cost
 * labels by affordability and runs from Init and, after a successful push, on every card in the
 * scroll view.
 */
using UnityEngine;

public class ShipBuildPanel : MonoBehaviour {
	PopupShipyard popupShipyard;
	public int slotid = 0;
	public int unitid = 0;
	
	/// <summary>
	/// Last result of PushOneUnit, kept between OnRepeatClick and OnEndOfRepeatClick; codes -1 and
	/// -2 are reset to 0 so they produce no message, and the value is not cleared after being
	/// reported.
	/// </summary>
	int errorCode = 0;

	public UISprite spBg;
	public UISprite spShipPicture;
	public UISprite spShipPictureGray;
	public UILabel lbShipLevel;
	public UILabel labelShipName;
	public UISprite spNew;
	public UILabel lbNewLabel;
	public UILabel labelResearchAlert;
	public UILabel labelPopCount;
	public UISprite spTypeBg;
	public UILabel lbTypeLabel;
	public UISprite spInfoIcon;
	public UIButton btnInfoIcon;
	public UILabel labelRes1;
	public UISprite spRes1;
	public UILabel labelRes2;
	public UISprite spRes2;
	public AutoRepeatButton btnBuildShip;
	
	/// <summary>
	/// True only when free_unit_level is above zero; it picks grey text and the "-2" icon variants
	/// in RefreshResourceRequired.
	/// </summary>
	bool researched;
	/// <summary>
	/// These three costs are written only in Init, and only when unitid is found in unitInfos.
	/// </summary>
	int cost_crystal;
	int cost_gas;
	int cost_antimatter;
	
	public void Init(PopupShipyard _popupShipyard, int _slotid, int _unitid)
	{
		popupShipyard = _popupShipyard;
		researched = false;
		slotid = _slotid;
		unitid = _unitid;

		GameManager.Instance.Log ("slotid:" + slotid + ", unitid:" + unitid);
		
		// Cards are spaced 220 units apart, so slot 0 sits at x = -345 and slot 2 at x = 95.
		gameObject.transform.localPosition = new Vector3(-345f + 220f*slotid,-40f,0f);
		if (GameManager.Instance.unitInfos.ContainsKey(unitid))
		{
			UnitInfo unitInfo = GameManager.Instance.unitInfos[unitid];
			// Only unitInfos is checked above, so this lookup expects unitsData to hold the same
			// unitid.
			UserUnitData userUnitData = GenericSingleton<UserInfo>.Instance.unitsData[unitid];
			UnitLevelInfo unitLevelInfo;
			int level = userUnitData.free_unit_level;
			// Level 0 means not yet researched; level 0 falls back to the first level entry so
			// costs can still be shown, while level 3 reads index 2.
			if (userUnitData.free_unit_level>0) 
			{
				unitLevelInfo = unitInfo.unitSpecializationInfos[userUnitData.free_unit_specialization_id].unitLevelInfos[userUnitData.free_unit_level-1];
			}
			else 
			{
				unitLevelInfo = unitInfo.unitSpecializationInfos[userUnitData.free_unit_specialization_id].unitLevelInfos[0];
			}

			// The next lines subtract both reduction percentages before rounding, e.g. base 1000
			// with 10 from research and 5 from the other bonus gives round(1000 × 85 × 0.01) =
			// 850.
			cost_crystal = unitLevelInfo.cost_crystal;
			cost_gas = unitLevelInfo.cost_gas;
			cost_antimatter = unitLevelInfo.cost_antimatter;

			// 연구에 의한 비용 감소
			cost_crystal = Mathf.RoundToInt(cost_crystal*(100f-GenericSingleton<UserInfo>.Instance.reduce_ship_cost_by_research-GenericSingleton<UserInfo>.Instance.reduce_ship_cost)*0.01f);
			cost_gas = Mathf.RoundToInt(cost_gas*(100f-GenericSingleton<UserInfo>.Instance.reduce_ship_cost_by_research-GenericSingleton<UserInfo>.Instance.reduce_ship_cost)*0.01f);
			cost_antimatter = Mathf.RoundToInt(cost_antimatter*(100f-GenericSingleton<UserInfo>.Instance.reduce_ship_cost_by_research-GenericSingleton<UserInfo>.Instance.reduce_ship_cost)*0.01f);
			
			// Sprite id is unitid × 100 plus the specialization id, e.g. unit 5 with
			// specialization 21 gives "msb_521".
			int unitphoto = unitid*100+userUnitData.free_unit_specialization_id;
			UnitSpecializationInfo unitSpecializationInfo = GameManager.Instance.unitInfos[unitid].unitSpecializationInfos[userUnitData.free_unit_specialization_id];
			
			spShipPicture.spriteName = "msb_"+unitphoto;
			spShipPictureGray.spriteName = "msb_"+unitphoto;
			
			// Both the colour and grey pictures get the same sprite name from different atlases;
			// the branches below show only one of them.
			ResourceManager.Instance.SetSpriteAtlas("ShipyardIconAtlas", spShipPicture, false, 1f);
			ResourceManager.Instance.SetSpriteAtlas("ShipyardIconAtlasGrayRef", spShipPictureGray, false, 1f);
			
			if (userUnitData.free_unit_level>0)
			{
				researched = true;

				spBg.spriteName = "fleet_fleet1";
				spShipPicture.gameObject.SetActive(true);
				spShipPictureGray.gameObject.SetActive(false);
				lbShipLevel.gameObject.SetActive(true);
				// Levels 1 to 4 each get their own tint; level 5 and above share the last one.
				if (unitLevelInfo.level==1)
				{
					lbShipLevel.text = "[60e5b5]LV. "+unitLevelInfo.level+"[-]";
				}
				else if (unitLevelInfo.level==2)
				{
					lbShipLevel.text = "[60e5c5]LV. "+unitLevelInfo.level+"[-]";
				}
				else if (unitLevelInfo.level==3)
				{
					lbShipLevel.text = "[60e5d5]LV. "+unitLevelInfo.level+"[-]";
				}
				else if (unitLevelInfo.level==4)
				{
					lbShipLevel.text = "[60e5e5]LV. "+unitLevelInfo.level+"[-]";
				}
				else
				{
					lbShipLevel.text = "[60e5f5]LV. "+unitLevelInfo.level+"[-]";
				}
				labelPopCount.text = string.Format("{0:#,##0}", unitInfo.population);
				
				// Specialization 11 and the ranges 21–29 and 31–39 are handled; any other id
				// leaves the type sprite and label as they were.
				if (userUnitData.free_unit_specialization_id==11)
				{
					spTypeBg.spriteName = "fleet_upgrade1";
					lbTypeLabel.text = "[729598]기본형[-]";
				}
				else if (userUnitData.free_unit_specialization_id>=21 && userUnitData.free_unit_specialization_id<=29)
				{
					spTypeBg.spriteName = "fleet_upgrade2";
					lbTypeLabel.text = "[6891be]개량형[-]";
				}
				else if (userUnitData.free_unit_specialization_id>=31 && userUnitData.free_unit_specialization_id<=39)
				{
					spTypeBg.spriteName = "fleet_upgrade3";
					lbTypeLabel.text = "[a07e9a]최종형[-]";
				}
				// The info icon and its button colours are fully opaque here and set to half alpha
				// in the unresearched branch.
				spInfoIcon.alpha = 1f;
				btnInfoIcon.defaultColor = new Color(1f,1f,1f,1f);
				btnInfoIcon.hover = new Color(1f,1f,1f,1f);
				btnInfoIcon.pressed = new Color(1f,1f,1f,1f);

				labelShipName.text = "[ffffff]"+unitSpecializationInfo.specialization_unitname+"[-]";
				
				labelResearchAlert.gameObject.SetActive(false);
				btnBuildShip.SetEnabled(true);
				labelRes1.gameObject.SetActive(true);
				labelRes2.gameObject.SetActive(true);

				// NEW 표시
				if (GameManager.Instance.IsNewShipSpecializationAvailable(unitid))
				{
					spNew.gameObject.SetActive(true);
					lbNewLabel.text = "NEW";
				}
				else
				{
					spNew.gameObject.SetActive(false);
				}

				// Only the researched branch fills the cost labels; the unresearched branch hides
				// them instead.
				RefreshResourceRequired();
			}
			else
			{
				spBg.spriteName = "fleet_fleet2";
				spShipPicture.gameObject.SetActive(false);
				spShipPictureGray.gameObject.SetActive(true);
				lbShipLevel.gameObject.SetActive(false);
				labelPopCount.text = string.Format("{0:#,##0}", unitInfo.population);
				
				spTypeBg.spriteName = "fleet_upgrade4";
				lbTypeLabel.text = "[575757]미개발[-]";
				spInfoIcon.alpha = 0.5f;
				btnInfoIcon.defaultColor = new Color(1f,1f,1f,0.5f);
				btnInfoIcon.hover = new Color(1f,1f,1f,0.5f);
				btnInfoIcon.pressed = new Color(1f,1f,1f,0.5f);

				labelShipName.text = "[888888]"+unitSpecializationInfo.specialization_unitname+"[-]";
				
				labelResearchAlert.gameObject.SetActive(true);
				labelResearchAlert.text = "[ff0000]함선 연구 필요[-]";
				// Disabling the build button keeps unresearched ships from being queued from this
				// card.
				btnBuildShip.SetEnabled(false);
				labelRes1.gameObject.SetActive(false);
				labelRes2.gameObject.SetActive(false);
				spNew.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Searches every ShipBuildQueue under the build window, inactive ones included, and acts only
	/// on the first selected one. Code 1 counts as success. Codes -1 and -2 move the selection to
	/// the next queue and flush the current one. Any other code stays in errorCode for
	/// OnEndOfRepeatClick.
	/// </summary>
	public void OnRepeatClick() 
	{
		GameManager.Instance.Log("ShipBuildPanel::OnRepeatClick()...."+"slotid:"+slotid+", unitid:"+unitid);
		SoundManager.Instance.PlayUISound("조선소 - 함선 생산");
		
		bool usedShipSlot = false;
		if (popupShipyard!=null && popupShipyard.trBuildWindow!=null)
		{
			ShipBuildQueue[] shipBuildQueues = popupShipyard.trBuildWindow.GetComponentsInChildren<ShipBuildQueue>(true);
			for(int i=0;i<shipBuildQueues.Length;i++)
			{
				if (shipBuildQueues[i].GetSelected())
				{
					errorCode = shipBuildQueues[i].PushOneUnit(unitid);
					
					if (errorCode==1)
					{
						usedShipSlot = true;
					}
					else if (errorCode==-1 || errorCode==-2) 
					{
						errorCode = 0; // 에러 메시지는 빼자
						
						// 다음 슬롯으로 넘기자
						if(GenericSingleton<UserInfo>.Instance.produce_queue_max>0)
						{
							shipBuildQueues[i].SetSelected(false);
							// Wraps by produce_queue_max, e.g. with a maximum of 3 and i = 2 the
							// selection moves to queue 0; this indexes the array, so it needs at
							// least that many queues.
							shipBuildQueues[(i+1)%GenericSingleton<UserInfo>.Instance.produce_queue_max].SetSelected(true);
						}
						shipBuildQueues[i].FlushChangeCount();
					}
					
					break;
				}
			}
			
			// A successful push changes the player's resources, so every card re-checks its
			// affordability colours, not just this one.
			if (usedShipSlot)
			{
				ShipBuildPanel[] shipBuildPanels;
				shipBuildPanels = popupShipyard.shipSelectScrollView.GetComponentsInChildren<ShipBuildPanel>(true);
				for(int i=0;i<shipBuildPanels.Length;i++)
				{
					shipBuildPanels[i].RefreshResourceRequired();
				}
			}
		}
	}
	
	/// <summary>
	/// Shows one timed message for codes -3 to -8 except -7, which stays silent; -8 is shown for 4
	/// seconds instead of 2.
	/// </summary>
	public void OnEndOfRepeatClick()
	{
		if (errorCode<0)
		{
			switch(errorCode)
			{
			case -3:
				UIManager.Instance.ShowInstantMessage("수정이 부족합니다.", 2);
				break;
			case -4:
				UIManager.Instance.ShowInstantMessage("가스가 부족합니다.", 2);
				break;
			case -5:
				UIManager.Instance.ShowInstantMessage("반물질이 부족합니다.", 2);
				break;
			case -6:
				UIManager.Instance.ShowInstantMessage("함선 생산을 하려면 함선 설계도를 먼저 연구해야합니다.", 2);
				break;
			case -7:
				break;
			case -8:
				UIManager.Instance.ShowInstantMessage("보유 가능한 함대 인구수를 초과합니다.\n함대 인구수를 증가시키려면 [방어]에서 [본부]를 업그레이드하세요."	, 4);
				break;
			}
		}
		
		// If OnRepeatClick moved the selection after -1 or -2, this flushes the newly selected
		// queue, not the one that refused the unit.
		if (popupShipyard!=null && popupShipyard.trBuildWindow!=null)
		{
			ShipBuildQueue[] shipBuildQueues = popupShipyard.trBuildWindow.GetComponentsInChildren<ShipBuildQueue>(true);
			for(int i=0;i<shipBuildQueues.Length;i++)
			{
				if (shipBuildQueues[i].GetSelected())
				{
					shipBuildQueues[i].FlushChangeCount();
					break;
				}
			}
		}
		// Sends the tutorial event after every press ends, whether or not a unit was queued.
		UIManager.Instance.sceneBase.SetTutorialEvent("clickshipbuild", null, 0);
	}
	
	/// <summary>
	/// Shows exactly two costs, handling only three cases where two costs are positive and the
	/// third is zero. Red marks a resource whose GetSatisfyTime is positive; that check comes
	/// first, so an unaffordable cost on an unresearched card is red, not grey.
	/// </summary>
	public void RefreshResourceRequired()
	{
		string strDisable = string.Empty;
		if (!researched)
		{
			// The "-2" suffix selects the disabled variant of each resource icon sprite.
			strDisable = "-2";
		}
		
		if (cost_crystal>0 && cost_gas>0 && cost_antimatter==0)
		{
			if (GenericSingleton<UserInfo>.Instance.crystal_updater.GetSatisfyTime(cost_crystal)>0 )
			{
				labelRes1.text = string.Format("[ff0000]{0:#,##0}[-]", cost_crystal);
			}
			else if (!researched)
			{
				labelRes1.text = string.Format("[939393]{0:#,##0}[-]", cost_crystal);
			}
			else
			{
				labelRes1.text = string.Format("{0:#,##0}", cost_crystal);
			}
			spRes1.spriteName = "icon_resoure2"+strDisable;
			
			if (GenericSingleton<UserInfo>.Instance.gas_updater.GetSatisfyTime(cost_gas)>0)
			{
				labelRes2.text = string.Format("[ff0000]{0:#,##0}[-]", cost_gas);
			}
			else if (!researched)
			{
				labelRes2.text = string.Format("[939393]{0:#,##0}[-]", cost_gas);
			}
			else
			{
				labelRes2.text = string.Format("{0:#,##0}", cost_gas);
			}
			spRes2.spriteName = "icon_resoure3"+strDisable;
		}
		else if (cost_crystal>0 && cost_antimatter>0 && cost_gas==0)
		{
			if (GenericSingleton<UserInfo>.Instance.crystal_updater.GetSatisfyTime(cost_crystal)>0 )
			{
				labelRes1.text = string.Format("[ff0000]{0:#,##0}[-]", cost_crystal);
			}
			else if (!researched)
			{
				labelRes1.text = string.Format("[939393]{0:#,##0}[-]", cost_crystal);
			}
			else
			{
				labelRes1.text = string.Format("{0:#,##0}", cost_crystal);
			}
			spRes1.spriteName = "icon_resoure2"+strDisable;
			
			if (GenericSingleton<UserInfo>.Instance.antimatter_updater.GetSatisfyTime(cost_antimatter)>0)
			{
				labelRes2.text = string.Format("[ff0000]{0:#,##0}[-]", cost_antimatter);
			}
			else if (!researched)
			{
				labelRes2.text = string.Format("[939393]{0:#,##0}[-]", cost_antimatter);
			}
			else
			{
				labelRes2.text = string.Format("{0:#,##0}", cost_antimatter);
			}
			spRes2.spriteName = "icon_resoure4"+strDisable;
		}
		else if (cost_gas>0 && cost_antimatter>0 && cost_crystal==0)
		{
			if (GenericSingleton<UserInfo>.Instance.gas_updater.GetSatisfyTime(cost_gas)>0)
			{
				labelRes1.text = string.Format("[ff0000]{0:#,##0}[-]", cost_gas);
			}
			else if (!researched)
			{
				labelRes1.text = string.Format("[939393]{0:#,##0}[-]", cost_gas);
			}
			else
			{
				labelRes1.text = string.Format("{0:#,##0}", cost_gas);
			}
			spRes1.spriteName = "icon_resoure3"+strDisable;
			
			if (GenericSingleton<UserInfo>.Instance.antimatter_updater.GetSatisfyTime(cost_antimatter)>0)
			{
				labelRes2.text = string.Format("[ff0000]{0:#,##0}[-]", cost_antimatter);
			}
			else if (!researched)
			{
				labelRes2.text = string.Format("[939393]{0:#,##0}[-]", cost_antimatter);
			}
			else
			{
				labelRes2.text = string.Format("{0:#,##0}", cost_antimatter);
			}
			spRes2.spriteName = "icon_resoure4"+strDisable;
		}
		else
		{
			labelRes1.text = string.Empty;
			labelRes2.text = string.Empty;
		}
	}
	
	/// <summary>
	/// Does nothing when Init has not supplied a shipyard. Otherwise it opens page 1 for this unit,
	/// marks the ship as known and refreshes the scene, then fires the tutorial event.
	/// </summary>
	public void OnClickShipIcon()
	{
		if (popupShipyard!=null)
		{
			popupShipyard.ShowShipyardPage(1, unitid);
			GameManager.Instance.SetKnownShip(unitid);
			UIManager.Instance.sceneBase.Refresh(false);
			UIManager.Instance.sceneBase.SetTutorialEvent("clickshippanel", null, 0);
			SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
		}
	}
}

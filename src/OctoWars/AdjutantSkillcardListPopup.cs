/*
 * Drives a popup that lists the player's skill cards and, depending on the category string, shows
 * them all, picks one to equip into an adjutant slot, shows a catalogue of every card at its
 * highest class, or fills material slots for enhancement or combination. Init reads the saved sort
 * method and the pending new-card list from PlayerPrefs, sets up the tabs, draws an empty layout,
 * then sends a data request. Refresh rebuilds the grid from user or game data, reusing existing
 * item objects and queuing any overflow in skillcarditems. Update creates queued items a row at a
 * time as the scroll view nears the bottom, and animates the add-card button light. Tab, sort,
 * slot and card clicks change the category or compositeSlotSkillcards and call Refresh again,
 * while OnClickUpgrade validates, asks for confirmation and lets the confirm handlers send the
 * server request.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AdjutantSkillcardListPopup : MonoBehaviour
{
	/// <summary>
	/// Category that picks layout and filter in Refresh: "showall", "select", "gather", "enhance"
	/// or "composite"; any other value leaves both layout branches untouched.
	/// </summary>
	private string cate = "showall";
	/// <summary>
	/// Sort key for owned cards: "byclass", "byreverseclass" or "bytime"; any other value falls
	/// back to time order in Refresh.
	/// </summary>
	private string sorting = "bytime";
	public GameObject objFullScrollBg;
	public GameObject objRightScrollBg;
	public UIScrollView svFullScrollView;
	public UIScrollView svRightScrollView;
	public GameObject objEnhanceBg;
	public GameObject objCompositeBg;
	public GameObject objBtnUpgrade;
	public UILabel lbBtnUpgrade;
	public UILabel lbBtnUpgradeCost;
	int selected_adjutant = 0;
	int selected_adjutant_slot = 0;
	/// <summary>
	/// Role letter of the slot being filled; in "select" mode only 'A', 'I' or 'P' filter cards by
	/// role, any other value shows every unequipped card.
	/// </summary>
	char selected_slot_role = '-';
	public UILabel lbTitle;
	public UILabel lbTitleCount;
	public UILabel lbTitleCountBracket;
	public UILabel lbNoCard;
	/// <summary>
	/// Forces a scroll reset on the first Refresh that actually lists cards; it is cleared only
	/// when showEmpty is false.
	/// </summary>
	bool first_refresh = true;
	/// <summary>
	/// Skill card numbers read once in Init from PlayerPrefs and used to flag list items as new.
	/// </summary>
	List<int> newCardList = new List<int>();
	public UISprite spAddSkillCardBtn;
	public UISprite spAddSkillCardBtnLight;
	/// <summary>
	/// Seconds since the light last restarted; Update restarts the light every 3 seconds.
	/// </summary>
	float addSkillCardBtnLightTimer;
	public AdjutantSkillcardListPopupSortOrderBox sortOrderBox;
	int enhance_skillcard_no = 0;
	/// <summary>
	/// Maps material slot id to the chosen skill card number; enhance uses slots 0 and 1, composite
	/// slots 0 to 5.
	/// </summary>
	Dictionary<int, int> compositeSlotSkillcards = new Dictionary<int, int>();
	/// <summary>
	/// Refresh resets this to false and sets it again only in enhance or composite mode when the
	/// gas cost cannot be met; OnClickUpgrade refuses to proceed while it is true.
	/// </summary>
	bool not_enough_resource = true;
	
	/// <summary>
	/// The default role ' ' means no role filter; a nonzero adjutant hides the tabs so the popup
	/// stays on the given category.
	/// </summary>
	public void Init(string _cate, int _selected_adjutant = 0, int _selected_adjutant_slot = 0, char _selected_slot_role = ' ', int _enhance_skillcard_no = 0)
	{
		cate = _cate;
		selected_adjutant = _selected_adjutant;
		selected_adjutant_slot = _selected_adjutant_slot;
		selected_slot_role = _selected_slot_role;
		enhance_skillcard_no = _enhance_skillcard_no;	// 강화창에서 선택화면으로 넘어온 경우 현재 강화하려는 스킬 카드 넘버
		
		addSkillCardBtnLightTimer = 0f;
		spAddSkillCardBtnLight.gameObject.SetActive(true);
		
		// A saved sort method overrides the default and is handed to sortOrderBox so its display
		// matches the list order.
		string strKey = string.Format("SkillcardSortingMethod");
		if(PlayerPrefs.HasKey(strKey) == true)
		{
			sorting = PlayerPrefs.GetString(strKey);
		}
		else
		{
			sorting = "bytime";
		}
		
		sortOrderBox.Init(this, sorting);
		
		newCardList.Clear();
		strKey = "NewSkillcardArray";
		if(PlayerPrefs.HasKey(strKey) == true)
		{
			string list_str = PlayerPrefs.GetString(strKey);
			if(list_str != string.Empty)
			{
				// Leading and trailing commas are trimmed before splitting, so ",12,34," yields 12
				// and 34; each remaining piece must parse as an integer.
				string[] card_list = list_str.TrimStart(',').TrimEnd(',').Split(',');
				for(int i=0;i<card_list.Length;i++)
				{
					newCardList.Add(int.Parse(card_list[i]));
				}
			}
		}
		// Emptying the stored list after reading means each card shows the NEW mark only in this
		// one opening of the popup.
		PlayerPrefs.SetString(strKey, string.Empty);
		PlayerPrefs.Save();		// 한번 본 것은 더이상 NEW가 표시되지 않도록
		
		// Inactive tab buttons are included so tabs hidden by an earlier adjutant selection can be
		// shown again.
		TabButton[] tabButtons = GetComponentsInChildren<TabButton>(true);
		if(_selected_adjutant > 0)
		{
			for(int i=0,i_max=tabButtons.Length;i<i_max;i++)
			{
				tabButtons[i].gameObject.SetActive(false);
			}
		}
		else
		{
			for(int i=0,i_max=tabButtons.Length;i<i_max;i++)
			{
				tabButtons[i].Init();
				tabButtons[i].SetSelected((i==0)?true:false);
				tabButtons[i].gameObject.SetActive(true);
			}
		}
		
		// With showEmpty true no card list is built, every pooled item is hidden and the scroll
		// resets, so the panel appears before any data is filled in.
		Refresh(true, true);
		
		// Marks the popup as open for the tutorial system; OnDisable sets the same condition back
		// to false.
		UIManager.Instance.sceneBase.SetTutorialCondition("skillcardlistpopup", "true");
		
		StartCoroutine(NetworkInit());
	}
	
	/// <summary>
	/// Requests card data for the card being enhanced, blocks upgrade clicks via network_waiting
	/// until the next Refresh clears it, then loads the card asset bundle.
	/// </summary>
	IEnumerator NetworkInit()
	{
		WWWForm form = new WWWForm();
		form.AddField("enhance_skillcard_no", this.enhance_skillcard_no);

		NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "get_adjutant_skillcard_data", form, true);
		
		network_waiting = true;
		
		yield return StartCoroutine(ResourceManager.Instance.CoLoadBundleFile("adjutantskillcard", false));
	}

	/// <summary>
	/// Rebuilds the list: showEmpty skips collecting cards, and resetPosition scrolls back to the
	/// top instead of keeping the current offset.
	/// </summary>
	public void Refresh(bool showEmpty, bool resetPosition)
	{
		// Any Refresh re-enables the upgrade button, since the flag set by a request is cleared
		// here.
		network_waiting = false;
		not_enough_resource = false;
		
		List<UserAdjutantSkillcardData> listSkillcards = new List<UserAdjutantSkillcardData>();
		
		// Drops queued items from an earlier layout so Update does not create stale entries.
		skillcarditems.Clear();
		
		if(showEmpty == false)
		{
			// Every mode but "gather" lists owned cards; "gather" builds catalogue entries from
			// game data instead.
			if(cate != "gather")
			{
				foreach(KeyValuePair<int, UserAdjutantSkillcardData> item in GenericSingleton<UserInfo>.Instance.adjutantSkillcardsData)
				{
					listSkillcards.Add(item.Value);
				}
				
				if(sorting == "byclass")
				{
					listSkillcards.Sort(SortByClass);
				}
				else if(sorting == "byreverseclass")
				{
					listSkillcards.Sort(SortByReverseClass);
				}
				else if(sorting == "bytime")
				{
					listSkillcards.Sort(SortByTime);
				}
				else
				{
					listSkillcards.Sort(SortByTime);
				}
			}
			else
			{
				// For each card type the highest class present, searched from 5 down to 1, becomes
				// one entry; classes {1,2,3} yield a class-3 entry, and a type with no class in
				// 1..5 is skipped.
				foreach(KeyValuePair<int, AdjutantSkillcardInfo> item in GameManager.Instance.adjutantSkillcardInfos)
				{
					AdjutantSkillcardInfo adjutantSkillcardInfo = item.Value;
					if(adjutantSkillcardInfo.adjutantSkillcardClassInfos.Count > 0)
					{
						int max_classno = 0;
						for(int i=5;i>0;i--)
						{
							if(adjutantSkillcardInfo.adjutantSkillcardClassInfos.ContainsKey(i))
							{
								max_classno = i;
								break;
							}
						}
						if(max_classno > 0)
						{
							AdjutantSkillcardClassInfo cardClassInfo = adjutantSkillcardInfo.adjutantSkillcardClassInfos[max_classno];
							UserAdjutantSkillcardData userCard = new UserAdjutantSkillcardData();
							// Catalogue entries carry zero card number, time and equip data
							// because no owned card backs them.
							userCard.skillcardno = 0;
							userCard.skillcardid = adjutantSkillcardInfo.skillcard_id;
							userCard.skillcardclass = cardClassInfo.classno;
							userCard.regtime = 0;
							userCard.equipped_adjutantid = 0;
							userCard.equipped_adjutantslot = 0;
							listSkillcards.Add(userCard);
						}
					}
				}
			}
		}
		
		// 합성/강화일 경우 > 이미 장착된 카드는 필요 없음.
		
		if(cate == "enhance")
		{
			// Counts unequipped copies per type and class under code id*10+class, so id 37 class 2
			// gives 372; the later filter uses this to hide types with no duplicate.
			skillcardCounts.Clear();
			int skillcardcode = 0;
			for(int i=0,i_max=listSkillcards.Count;i<i_max;i++)
			{
				UserAdjutantSkillcardData listitem = listSkillcards[i];
				if(listitem.equipped_adjutantid > 0) continue;
				
				skillcardcode = listitem.skillcardid * 10 + listitem.skillcardclass;
				if(skillcardCounts.ContainsKey(skillcardcode))
				{
					skillcardCounts[skillcardcode].count++;
				}
				else
				{
					SkillcardCountData countData = new SkillcardCountData();
					countData.skillcardcode = skillcardcode;
					countData.count = 1;
					skillcardCounts.Add(skillcardcode, countData);
				}
			}
		}
		
		// Material modes use the right-hand scroll view with four columns and show the upgrade
		// button.
		if(cate == "enhance" || cate == "composite")
		{
			int sameSkillcardCount = 0;
			
			objFullScrollBg.SetActive(false);
			objRightScrollBg.SetActive(true);
			objBtnUpgrade.SetActive(true);
			
			if(cate == "enhance")
			{
				lbBtnUpgrade.text = "강화하기";
				objEnhanceBg.SetActive(true);
				objCompositeBg.SetActive(false);
				
				lbTitle.text = "강화 재료 선택";
				lbTitleCount.text = string.Empty;
				lbTitleCountBracket.text = string.Empty;

				// cost 표시
				int cost = 0;
				int cardclass = 0;
				foreach(KeyValuePair<int, int> item in compositeSlotSkillcards)
				{
					if(GenericSingleton<UserInfo>.Instance.adjutantSkillcardsData.ContainsKey(item.Value))
					{
						cardclass = GenericSingleton<UserInfo>.Instance.adjutantSkillcardsData[item.Value].skillcardclass;
					}
					if(cardclass == 1) cost += 500;
					else if(cardclass == 2) cost += 2500;
					else if(cardclass == 3) cost += 5000;
					else if(cardclass == 4) cost += 25000;
					else if(cardclass == 5) cost += 50000;
				}

				// A positive GetSatisfyTime for the cost blocks the upgrade and shows the cost in
				// red using an NGUI color tag.
				if(GenericSingleton<UserInfo>.Instance.gas_updater.GetSatisfyTime(cost) > 0)
				{
					not_enough_resource = true;
					lbBtnUpgradeCost.text = string.Format("[ff0000]{0:#,##0}[-]", cost);
				}
				else
				{
					lbBtnUpgradeCost.text = string.Format("{0:#,##0}", cost);
				}
			}
			else if(cate == "composite")
			{
				lbBtnUpgrade.text = "조합하기";
				objEnhanceBg.SetActive(false);
				objCompositeBg.SetActive(true);

				lbTitle.text = "조합 재료 선택";
				lbTitleCount.text = string.Empty;
				lbTitleCountBracket.text = string.Empty;

				// cost 표시
				int cost = 0;
				int cardclass = 0;
				foreach(KeyValuePair<int, int> item in compositeSlotSkillcards)
				{
					if(GenericSingleton<UserInfo>.Instance.adjutantSkillcardsData.ContainsKey(item.Value))
					{
						cardclass = GenericSingleton<UserInfo>.Instance.adjutantSkillcardsData[item.Value].skillcardclass;
					}
					if(cardclass == 1) cost += 1000;
					else if(cardclass == 2) cost += 2000;
					else if(cardclass == 3) cost += 5000;
					else if(cardclass == 4) cost += 10000;
					else if(cardclass == 5) cost += 50000;
				}

				if(GenericSingleton<UserInfo>.Instance.gas_updater.GetSatisfyTime(cost) > 0)
				{
					not_enough_resource = true;
					lbBtnUpgradeCost.text = string.Format("[ff0000]{0:#,##0}[-]", cost);
				}
				else
				{
					lbBtnUpgradeCost.text = string.Format("{0:#,##0}", cost);
				}
			}
			
			// Title, add button and sort box move to fit the narrower right-hand layout.
			lbTitle.transform.localPosition = new Vector3(61f, 173f, 0f);
			spAddSkillCardBtn.transform.localPosition = new Vector3(-161f, 173f, 0f);
			sortOrderBox.transform.localPosition = new Vector3(371f, 173f, 0f);
			
			lbNoCard.transform.localPosition = new Vector3(100f, -40f, 0f);	// 오른쪽 기준
			
			svCurrentScrollView = svRightScrollView;
			// Grid of 4 columns, 162 units apart starting at x=-245, rows 235 units down; index 5
			// lands at column 1, row 1, i.e. (-83, -235).
			scroll_column_count = 4;
			last_y = 0;
			
			// Existing item objects, inactive ones included, serve as a pool; entries beyond the
			// pool size are queued for Update to create.
			AdjutantSkillcardListPopupItem[] itemlist = svRightScrollView.GetComponentsInChildren<AdjutantSkillcardListPopupItem>(true);
			int active_index = 0;
			int lastIndex = 0;
			
			if(showEmpty == false)
			{
				for(int i=0,i_max=listSkillcards.Count;i<i_max;i++)
				{
					UserAdjutantSkillcardData listitem = listSkillcards[i];

					// A card already placed in a slot still counts toward sameSkillcardCount but
					// is not listed again.
					bool included = false;
					foreach(KeyValuePair<int, int> item in compositeSlotSkillcards)
					{
						if(item.Value == listitem.skillcardno)
						{
							included = true;
							break;
						}
					}
					
					if(cate == "enhance")
					{
						// Once a main card is chosen only cards of the same type and class are
						// listed, and sameSkillcardCount counts the slotted ones plus unequipped
						// copies.
						if(enhance_main_skillid > 0)
						{
							if(listitem.skillcardid != enhance_main_skillid || listitem.skillcardclass != enhance_main_skillclass) continue;
							
							if(included == true)
							{
								sameSkillcardCount++;
							}
							else if(listitem.equipped_adjutantid == 0)
							{
								sameSkillcardCount++;
							}
						}
						else
						{
							// Before a main card is chosen, types with fewer than two unequipped
							// copies are hidden since enhancement needs two identical cards;
							// equipped cards are dropped just below anyway.
							int skillcardcode = listitem.skillcardid * 10 + listitem.skillcardclass;
							if(skillcardCounts.ContainsKey(skillcardcode))
							{
								if(skillcardCounts[skillcardcode].count < 2)
								{
									continue;
								}
							}
						}
					}
					
					if(included == true) continue;
					if(listitem.equipped_adjutantid > 0) continue;
					
					// Fill a pooled object while any remain, otherwise store the entry with its
					// precomputed position.
					if(active_index < itemlist.Length)
					{
						bool is_new = false;
						for(int k=0,k_max=newCardList.Count;k<k_max;k++)
						{
							if(newCardList[k] == listitem.skillcardno)
							{
								is_new = true;
								break;
							}
						}
						
						AdjutantSkillcardListPopupItem item = itemlist[active_index];
						item.gameObject.SetActive(true);
						item.transform.localPosition = new Vector3(-245f + 162f * (active_index%scroll_column_count), -235f * (active_index/scroll_column_count), 0f);
						item.Init(listitem.skillcardno, listitem.skillcardid, listitem.skillcardclass, listitem.equipped_adjutantid, listitem.equipped_adjutantslot, cate, this.selected_adjutant, this.selected_adjutant_slot, is_new);
						
						lastIndex++;
						// last_y tracks the y of the lowest placed row; it positions the padding
						// object and drives Update's trigger.
						last_y = (int)(-235f * (active_index/scroll_column_count));
					}
					else
					{
						// Overflow entries keep their grid position so Update can place them
						// without recomputing the layout.
						SkillcardListPopupItemData itemData = new SkillcardListPopupItemData();
						itemData.skillcardno = listitem.skillcardno;
						itemData.skillcardid = listitem.skillcardid;
						itemData.skillcardclass = listitem.skillcardclass;
						itemData.regtime = listitem.regtime;
						itemData.equipped_adjutantid = listitem.equipped_adjutantid;
						itemData.equipped_adjutantslot = listitem.equipped_adjutantslot;
						itemData.pos = new Vector3(-245f + 162f * (active_index%scroll_column_count), -235f * (active_index/scroll_column_count), 0f);
						itemData.is_new = false;
						for(int k=0,k_max=newCardList.Count;k<k_max;k++)
						{
							if(newCardList[k] == listitem.skillcardno)
							{
								itemData.is_new = true;
								break;
							}
						}
						skillcarditems.Add(itemData);
					}
					
					active_index++;
				}
			}
			
			// With a main card chosen, fewer than two matching cards, counting the slotted ones,
			// shows the no-matching-card notice.
			if(cate == "enhance" && enhance_main_skillid > 0)
			{
				if(sameSkillcardCount < 2)
				{
					lbNoCard.gameObject.SetActive(true);
					lbNoCard.text = "[696969]종류와 등급이 일치하는 카드가 없습니다.[-]";
				}
				else
				{
					lbNoCard.gameObject.SetActive(false);
				}
			}
			else
			{
				lbNoCard.gameObject.SetActive(false);
			}
			// Pooled objects past the last used index are hidden.
			for(int i=active_index;i<itemlist.Length;i++)
			{
				itemlist[i].gameObject.SetActive(false);
			}
			
			// Moving the padding object to the lowest row keeps the scroll view's bounds covering
			// every placed item.
			svRightScrollView.transform.Find("dummyPaddingBg").localPosition = new Vector3(0f, (float)last_y, 0f);
			
			// A reset scrolls to the top on tab changes or the first real fill; otherwise
			// UpdatePosition keeps the current scroll so picking a card does not jump the list.
			if(resetPosition == true || this.first_refresh == true)
			{
				this.svRightScrollView.gameObject.SetActive(false);
				this.svRightScrollView.gameObject.SetActive(true);
				this.svRightScrollView.ResetPosition();
			}
			else
			{
				this.svRightScrollView.UpdatePosition();
			}
			
			// 재료칸
			if(cate == "enhance")
			{
				// Each slot shows its chosen card, or 0 for empty, and the currently selected slot
				// is highlighted.
				AdjutantSkillcardListPopupCompositeSlot[] slots = objEnhanceBg.GetComponentsInChildren<AdjutantSkillcardListPopupCompositeSlot>();
				for(int i=0,i_max=slots.Length;i<i_max;i++)
				{
					if(compositeSlotSkillcards.ContainsKey(slots[i].slotid))
					{
						slots[i].SetSkillcardNo(compositeSlotSkillcards[slots[i].slotid]);
					}
					else
					{
						slots[i].SetSkillcardNo(0);
					}
					if(this.selectedCompositeSlot == slots[i].slotid)
					{
						slots[i].SetSelected(true);
					}
					else
					{
						slots[i].SetSelected(false);
					}
				}
			}
			else if(cate == "composite")
			{
				AdjutantSkillcardListPopupCompositeSlot[] slots = objCompositeBg.GetComponentsInChildren<AdjutantSkillcardListPopupCompositeSlot>();
				for(int i=0,i_max=slots.Length;i<i_max;i++)
				{
					if(compositeSlotSkillcards.ContainsKey(slots[i].slotid))
					{
						slots[i].SetSkillcardNo(compositeSlotSkillcards[slots[i].slotid]);
					}
					else
					{
						slots[i].SetSkillcardNo(0);
					}
					if(this.selectedCompositeSlot == slots[i].slotid)
					{
						slots[i].SetSelected(true);
					}
					else
					{
						slots[i].SetSelected(false);
					}
				}
			}
		}
		else if(cate == "select" || cate == "showall" || cate == "gather")
		{
			objEnhanceBg.SetActive(false);
			objCompositeBg.SetActive(false);
			objFullScrollBg.SetActive(true);
			objRightScrollBg.SetActive(false);
			objBtnUpgrade.SetActive(false);
			
			lbNoCard.gameObject.SetActive(false);
			
			if(cate == "showall")
			{
				lbTitle.text = "스킬 카드 (";
				lbTitleCount.text = string.Format("{0} / {1}", GenericSingleton<UserInfo>.Instance.current_skillcard_count, GenericSingleton<UserInfo>.Instance.max_skillcard_count);
				lbTitleCountBracket.text = ")";
			}
			else if(cate == "select")
			{
				lbTitle.text = "장착할 카드 선택";
				lbTitleCount.text = string.Empty;
				lbTitleCountBracket.text = string.Empty;
			}
			else
			{
				lbTitle.text = "카드 도감 (";
				// The catalogue lists every card type, so the count shows the same number on both
				// sides.
				lbTitleCount.text = string.Format("{0} / {1}", listSkillcards.Count, listSkillcards.Count);
				lbTitleCountBracket.text = ")";
			}
			
			lbTitle.transform.localPosition = new Vector3(-20f, 173f, 0f);
			spAddSkillCardBtn.transform.localPosition = new Vector3(-383f, 173f, 0f);
			sortOrderBox.transform.localPosition = new Vector3(373f, 173f, 0f);
			
			lbNoCard.transform.localPosition = new Vector3(0f, -40f, 0f);
			
			svCurrentScrollView = svFullScrollView;
			// Five columns starting at x=-325; index 7 lands at column 2, row 1, i.e. (-1, -235).
			scroll_column_count = 5;
			last_y = 0;
			
			AdjutantSkillcardListPopupItem[] itemlist = svFullScrollView.GetComponentsInChildren<AdjutantSkillcardListPopupItem>(true);
			int active_index = 0;
			int lastIndex = 0;
			if(showEmpty == false)
			{
				for(int i=0,i_max=listSkillcards.Count;i<i_max;i++)
				{
					UserAdjutantSkillcardData listitem = listSkillcards[i];
					
					if(cate == "select")
					{
						if(listitem.equipped_adjutantid > 0) continue;
						
						if(this.selected_slot_role == 'A' || this.selected_slot_role == 'I' || this.selected_slot_role == 'P')
						{
							if(GameManager.Instance.adjutantSkillcardInfos.ContainsKey(listitem.skillcardid) == true)
							{
								AdjutantSkillcardInfo adjutantSkillcardInfo = GameManager.Instance.adjutantSkillcardInfos[listitem.skillcardid];
								if(adjutantSkillcardInfo.role_type != this.selected_slot_role) continue;
							}
						}
					}
					else if(cate == "gather")
					{
					}
					
					if(active_index < itemlist.Length)
					{
						bool is_new = false;
						for(int k=0,k_max=newCardList.Count;k<k_max;k++)
						{
							if(newCardList[k] == listitem.skillcardno)
							{
								is_new = true;
								break;
							}
						}
						
						AdjutantSkillcardListPopupItem item = itemlist[active_index];
						item.gameObject.SetActive(true);
						item.transform.localPosition = new Vector3(-325f + 162f * (active_index%scroll_column_count), -235f * (active_index/scroll_column_count), 0f);
						item.Init(listitem.skillcardno, listitem.skillcardid, listitem.skillcardclass, listitem.equipped_adjutantid, listitem.equipped_adjutantslot, cate, this.selected_adjutant, this.selected_adjutant_slot, is_new);
						
						lastIndex++;
						last_y = (int)(-235f * (active_index/scroll_column_count));
					}
					else
					{
						SkillcardListPopupItemData itemData = new SkillcardListPopupItemData();
						itemData.skillcardno = listitem.skillcardno;
						itemData.skillcardid = listitem.skillcardid;
						itemData.skillcardclass = listitem.skillcardclass;
						itemData.regtime = listitem.regtime;
						itemData.equipped_adjutantid = listitem.equipped_adjutantid;
						itemData.equipped_adjutantslot = listitem.equipped_adjutantslot;
						itemData.pos = new Vector3(-325f + 162f * (active_index%scroll_column_count), -235f * (active_index/scroll_column_count), 0f);
						itemData.is_new = false;
						for(int k=0,k_max=newCardList.Count;k<k_max;k++)
						{
							if(newCardList[k] == listitem.skillcardno)
							{
								itemData.is_new = true;
								break;
							}
						}
						skillcarditems.Add(itemData);
					}
					
					active_index++;
				}
			}
			// lastIndex equals the number of pooled objects filled, so the rest are hidden.
			for(int i=lastIndex;i<itemlist.Length;i++)
			{
				itemlist[i].gameObject.SetActive(false);
			}
			
			svFullScrollView.transform.Find("dummyPaddingBg").localPosition = new Vector3(0f, (float)last_y, 0f);
			
			if(resetPosition == true || this.first_refresh == true)
			{
				this.svFullScrollView.gameObject.SetActive(false);
				this.svFullScrollView.gameObject.SetActive(true);
				this.svFullScrollView.ResetPosition();
			}
			else
			{
				this.svFullScrollView.UpdatePosition();
			}
		}
		
		// first_refresh stays true until a Refresh actually builds the list.
		if(showEmpty == false)
		{
			this.first_refresh = false;
		}
	}
	
	
	/// <summary>
	/// Tab ids 1 to 4 map to the categories; any other id keeps the category but still clears slots
	/// and refreshes with a scroll reset.
	/// </summary>
	public void SelectTabButton(int _tabId)
	{
		if(_tabId == 1)	// 카드 도감
		{
			cate = "showall";
		}
		else if(_tabId == 2)	// 카드 강화
		{
			cate = "enhance";
		}
		else if(_tabId == 3)	// 카드 조합
		{
			cate = "composite";
		}
		else if(_tabId == 4)	// 카드 수집
		{
			cate = "gather";
		}
		
		ClearSlot();
		Refresh(false, true);
	}
	
	/// <summary>
	/// Closes the sort dropdown and empties every material slot and the main card, so a mode switch
	/// starts clean.
	/// </summary>
	public void ClearSlot()
	{
		sortOrderBox.CloseItems();
		
		compositeSlotSkillcards.Clear();
		selectedCompositeSlot = 0;
		enhance_main_skillid = 0;
		enhance_main_skillclass = 0;
	}
	
	int selectedCompositeSlot = 0;
	int enhance_main_skillid = 0;	// 강화 재료 선택 시 기준이 되는 카드의 종류
	int enhance_main_skillclass = 0;	// 강화 재료 선택 시 기준이 되는 카드의 등급
	/// <summary>
	/// Clicking a slot selects it and empties it; in enhance mode emptying the last slot clears the
	/// main card so every duplicated type reappears.
	/// </summary>
	public void SetSelectedSlot(int slotid)
	{
		sortOrderBox.CloseItems();
		
		if(cate == "enhance")
		{
			selectedCompositeSlot = slotid;
			// 다시 슬롯 선택시 이미 선택된 스킬 카드는 지운상태로
			if(compositeSlotSkillcards.ContainsKey(selectedCompositeSlot))
			{
				compositeSlotSkillcards.Remove(selectedCompositeSlot);
			}
			// 다른 요소가 다 삭제되면 강화 재료 기준이 되는 카드를 초기화
			if(compositeSlotSkillcards.Count == 0)
			{
				enhance_main_skillid = 0;
				enhance_main_skillclass = 0;
			}
			Refresh(false, false);
		}
		else if(cate == "composite")
		{
			selectedCompositeSlot = slotid;
			// 다시 슬롯 선택시 이미 선택된 스킬 카드는 지운상태로
			if(compositeSlotSkillcards.ContainsKey(selectedCompositeSlot))
			{
				compositeSlotSkillcards.Remove(selectedCompositeSlot);
			}
			Refresh(false, false);
		}
	}
	
	/// <summary>
	/// Opens the shop popup on its skill card page.
	/// </summary>
	public void OnClickAddCard()
	{
		GameObject popupObj = UIManager.Instance.GetInstantPanelPopup("UI", "PopupShop", true);
		if(popupObj != null)
		{
			popupObj.SetActive(true);
			PopupShop popupShop = popupObj.GetComponent<PopupShop>();
			popupShop.Init("skillcard", 0);
		}
	}

	/// <summary>
	/// Puts the card in the selected slot, then moves the selection to the next empty slot
	/// cyclically; with six composite slots, slot 2 selected and 0 to 3 filled, slot 3 is skipped
	/// and 4 is chosen; if all are full the selection stays.
	/// </summary>
	public void SetSelectedCard(int _skillcard_no)
	{
		if(compositeSlotSkillcards.ContainsKey(this.selectedCompositeSlot))
		{
			compositeSlotSkillcards[this.selectedCompositeSlot] = _skillcard_no;
		}
		else
		{
			compositeSlotSkillcards.Add(this.selectedCompositeSlot, _skillcard_no);
		}
		
		if(this.cate == "enhance" || this.cate == "composite")
		{
			int slot_count = 2;
			
			if(cate == "enhance")
			{
				slot_count = 2;
			}
			else if(cate == "composite")
			{
				slot_count = 6;
			}
				
			for(int i=1;i<=slot_count;i++)
			{
				int slotIndex = (this.selectedCompositeSlot+i)%slot_count;
				if(compositeSlotSkillcards.ContainsKey(slotIndex) == false)
				{
					this.selectedCompositeSlot = slotIndex;
					break;
				}
			}
		}
		
		// The first card in enhance mode sets the main type and class and resets the scroll, since
		// the list then shrinks to matching cards.
		bool resetPosition = false;
		if(cate == "enhance")
		{
			if(GenericSingleton<UserInfo>.Instance.adjutantSkillcardsData.ContainsKey(_skillcard_no))
			{
				UserAdjutantSkillcardData cardData = GenericSingleton<UserInfo>.Instance.adjutantSkillcardsData[_skillcard_no];
				
				if(enhance_main_skillid == 0)
				{
					resetPosition = true;
				}
				
				enhance_main_skillid = cardData.skillcardid;
				enhance_main_skillclass = cardData.skillcardclass;
			}
		}
		
		Refresh(false, resetPosition);
	}
	
	/// <summary>
	/// Refreshes only on an actual change and keeps the scroll position.
	/// </summary>
	public void SetSortOrder(string _sorting)
	{
		if(this.sorting != _sorting)
		{
			this.sorting = _sorting;
			
			Refresh(false, false);
		}
	}
	
	/// <summary>
	/// Higher class first, ties broken by higher card id.
	/// </summary>
	public static int SortByClass(UserAdjutantSkillcardData a, UserAdjutantSkillcardData b)
	{
		int c = b.skillcardclass.CompareTo(a.skillcardclass);
		if(c == 0)
		{
			return b.skillcardid.CompareTo(a.skillcardid);
		}
		else
		{
			return c;
		}
	}
	
	/// <summary>
	/// Lower class first, ties broken by higher card id.
	/// </summary>
	public static int SortByReverseClass(UserAdjutantSkillcardData a, UserAdjutantSkillcardData b)
	{
		int c = a.skillcardclass.CompareTo(b.skillcardclass);
		if(c == 0)
		{
			return b.skillcardid.CompareTo(a.skillcardid);
		}
		else
		{
			return c;
		}
	}
	
	/// <summary>
	/// Newest registration time first, ties broken by higher card id.
	/// </summary>
	public static int SortByTime(UserAdjutantSkillcardData a, UserAdjutantSkillcardData b)
	{
		int c = b.regtime.CompareTo(a.regtime);
		if(c == 0)
		{
			return b.skillcardid.CompareTo(a.skillcardid);
		}
		else
		{
			return c;
		}
	}
	
	/// <summary>
	/// Set when a request is sent; upgrade clicks are ignored until the next Refresh clears it.
	/// </summary>
	bool network_waiting = false;
	public void OnClickUpgrade()
	{
		if(network_waiting == true) return;
		
		if(cate == "enhance")
		{
			// Enhancement needs both material slots filled, and combination at least two of its
			// six.
			if(compositeSlotSkillcards.Count < 2)
			{
				UIManager.Instance.ShowInstantMessage("강화에는 동일한 카드 2장이 필요합니다.", 3);
			}
			else if(not_enough_resource == true)
			{
				UIManager.Instance.ShowInstantMessage("가스가 부족합니다.", 3);
			}
			else
			{
				GameObject popupObj = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
				if(popupObj != null)
				{
					// The displayed success rate is 70 minus ten per class: class 1 shows 60%,
					// class 3 shows 40%.
					string strMsg = string.Format("가스를 소모하여 강화를 실행하시겠습니까?\n실패 시 카드 한장을 잃게 됩니다. (성공 확률 {0}%)", 70-enhance_main_skillclass*10);					
					// The confirm popup is given this object and the handler name to run on OK.
					popupObj.GetComponent<OkCancelPopup>().Init(this.gameObject, "OnClickUpgradeEnhanceOk", null, strMsg);
					popupObj.SetActive(true);
				}
			}
		}
		else if(cate == "composite")
		{
			if(compositeSlotSkillcards.Count < 2)
			{
				UIManager.Instance.ShowInstantMessage("조합에는 최소 2장의 카드가 필요합니다.", 3);
			}
			else if(not_enough_resource == true)
			{
				UIManager.Instance.ShowInstantMessage("가스가 부족합니다.", 3);
			}
			else
			{
				GameObject popupObj = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
				if(popupObj != null)
				{
					string strMsg = string.Format("가스를 소모하여 조합를 실행하시겠습니까?\n조합에 사용된 카드는 사라지며 랜덤하게 한장의 카드를 획득합니다.");					
					popupObj.GetComponent<OkCancelPopup>().Init(this.gameObject, "OnClickUpgradeCompositeOk", null, strMsg);
					popupObj.SetActive(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Sends the main type and class with the cards in slots 0 and 1, so both keys must be present.
	/// </summary>
	public void OnClickUpgradeEnhanceOk()
	{
		WWWForm form = new WWWForm();
		form.AddField("skillid", enhance_main_skillid);
		form.AddField("skillclass", enhance_main_skillclass);
		form.AddField("card0", compositeSlotSkillcards[0]);
		form.AddField("card1", compositeSlotSkillcards[1]);
		NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "enhance_skillcard", form, true);
		network_waiting = true;
	}
	
	/// <summary>
	/// Always sends all six fields card0 to card5, using 0 for empty slots.
	/// </summary>
	public void OnClickUpgradeCompositeOk()
	{
		WWWForm form = new WWWForm();
		for(int i=0;i<6;i++)
		{
			if(compositeSlotSkillcards.ContainsKey(i))
			{
				form.AddField("card"+i, compositeSlotSkillcards[i]);
			}
			else
			{
				form.AddField("card"+i, 0);
			}
		}
		NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "composite_skillcard", form, true);
		network_waiting = true;
	}
	
	/// <summary>
	/// Snapshot of a list entry that did not fit the pool, with its grid position already computed.
	/// </summary>
	public class SkillcardListPopupItemData
	{
		public int skillcardno;
		public int skillcardid;
		public int skillcardclass;
		public int regtime;
		public int equipped_adjutantid;
		public int equipped_adjutantslot;
		public Vector3 pos;
		public bool is_new = false;
	}
	
	/// <summary>
	/// The light plays four frames of 0.1 seconds each after every restart and hides after 0.4
	/// seconds; at 0.25 seconds it shows frame 3.
	/// </summary>
	public void Update()
	{
		// add card button light
		if(spAddSkillCardBtnLight != null)
		{
			addSkillCardBtnLightTimer += Time.deltaTime;
			if(addSkillCardBtnLightTimer > 3.0f)
			{
				spAddSkillCardBtnLight.gameObject.SetActive(true);
				addSkillCardBtnLightTimer = 0f;
			}
			
			int anim_frame = 4;
			float anim_time = 0.1f;
			int frameIndex = (int)(addSkillCardBtnLightTimer / anim_time) + 1;
			if(frameIndex > anim_frame)
			{
				spAddSkillCardBtnLight.gameObject.SetActive(false);
			}
			else
			{
				spAddSkillCardBtnLight.spriteName = "adjutant_pluls_effect" + frameIndex;
			}
		}
		
		// When clipOffset.y drops below last_y+500, up to one row of queued items is created this
		// frame; with last_y at -1175 creation starts once the offset passes -675.
		if(skillcarditems.Count > 0 && svCurrentScrollView != null)
		{
			if(svCurrentScrollView.panel.clipOffset.y < last_y + 500)
			{
				for(int i=0;skillcarditems.Count>0 && i<scroll_column_count;i++)
				{
					SkillcardListPopupItemData itemData = skillcarditems[0];
					
					GameObject obj = ResourceManager.Instance.CreateObject("UI", "AdjutantSkillcardListPopupItem", svCurrentScrollView.gameObject, false);
					obj.transform.localPosition = itemData.pos;
					AdjutantSkillcardListPopupItem item = obj.GetComponent<AdjutantSkillcardListPopupItem>();
					item.Init(itemData.skillcardno, itemData.skillcardid, itemData.skillcardclass, itemData.equipped_adjutantid, itemData.equipped_adjutantslot, cate, this.selected_adjutant, this.selected_adjutant_slot, itemData.is_new);
					
					// Each created item moves last_y and the padding object down, so the trigger
					// moves with the list.
					last_y = (int)itemData.pos.y;
					svCurrentScrollView.transform.Find("dummyPaddingBg").localPosition = new Vector3(0f, (float)last_y, 0f);
					
					skillcarditems.RemoveAt(0);
				}
			}
		}
	}
	
	private int scroll_column_count;
	private int last_y;
	private UIScrollView svCurrentScrollView;
	List<SkillcardListPopupItemData> skillcarditems = new List<SkillcardListPopupItemData>();
	
	/// <summary>
	/// Number of unequipped copies for one type-and-class code, built in enhance mode.
	/// </summary>
	public class SkillcardCountData
	{
		public int skillcardcode;
		public int count;
	}
	Dictionary<int, SkillcardCountData> skillcardCounts = new Dictionary<int, SkillcardCountData>();
	
	/// <summary>
	/// Opens the acquire popup for a single card by wrapping its number in a list.
	/// </summary>
	public void ShowAcquireSkillcardPopup(int skillcardno, string _startingMode, string _buyClass = "B", string _buyRole = "R")
	{
		GameObject popupObj = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantAcquireSkillcardPopup", true);

		if(popupObj != null)
		{
			popupObj.SetActive(true);
			AdjutantAcquireSkillcardPopup cardListPopup = popupObj.GetComponent<AdjutantAcquireSkillcardPopup>();
			List<int> skillcardnos = new List<int>();
			skillcardnos.Add(skillcardno);
			cardListPopup.Init(skillcardnos, _startingMode, _buyClass, _buyRole);
		}
	}
	
	/// <summary>
	/// Resets the tutorial condition set in Init when a UIManager instance is still available.
	/// </summary>
	void OnDisable()
	{
		if(UIManager.SafeInstance != null)
		{
			UIManager.SafeInstance.sceneBase.SetTutorialCondition("skillcardlistpopup", "false");
		}
	}
}

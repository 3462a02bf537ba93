/*
 * Configures and drives one card in the shop popup. Init copies the item's id, category, sub
 * category, price and price type into fields, then builds the card in one of three layouts: a
 * single adjutant, an adjutant pack, or a regular item with amount and bonus labels. It also
 * decides whether the buy button is enabled and which price or status text to show, and attaches
 * an optional event badge. Init must run before any handler, because TogglePage, OnClickBuyBtn and
 * OnClickBuyBtnOk read only those stored fields. A purchase either goes straight to the login
 * server or opens a confirm popup that calls OnClickBuyBtnOk back by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopItem : MonoBehaviour {
	/// <summary>
	/// Set by Init and read later by TogglePage and the buy handlers, which never look at the
	/// ShopItemInfo again.
	/// </summary>
	public int item_id;
	public string item_cate;
	public string item_sub_cate;

	public GameObject objFrontPage;
	public GameObject objBackPage;

	public UILabel lbName;

	public UISprite spInfo;
	public UIButton btnInfo;

	public UISprite spBg;
	public UISprite spAdjutantBg;
	public UISprite spAdjutantBgBack;
	public UISprite spFrontPageImage;
	public UISprite spFrontPageImageAdjutant;
	public UISprite spFrontPageImageAdjutantPack;

	public UISprite spSkillIconDefault;
	public UISprite spSkillIconAdd1;
	public UISprite spSkillIconAdd2;
	public UISprite spSkillIconAdd3;

	public UILabel lbAmount;
	public UISprite spAmountIcon;
	public UILabel lbAmountText;
	public UISprite spAmountTextIcon;

	public UISprite spBonus;
	public UILabel lbBonusLabel;

	public UILabel lbBackPageLabel;

	public UIButton btnBuy;
	public UILabel lbResourceNum;
	public UISprite spResourceIcon;
	public UISprite spMoneyIcon;
	public UILabel lbIHave;

	/// <summary>
	/// Receives the game server's reply to the "buy_item" request sent from OnClickBuyBtnOk.
	/// </summary>
	private PopupShop popupShop;
	/// <summary>
	/// Event badge created under this card; Init destroys any earlier one so a reused card does not
	/// keep a stale badge.
	/// </summary>
	private GameObject eventObject;

	/// <summary>
	/// Starts as the item's listed price, but Init replaces it for the shipyardmax and storagemax
	/// items, so OnClickBuyBtn checks and shows the tiered value.
	/// </summary>
	private int price;
	private string price_type;

	/// <summary>
	/// Which face of the card is shown; only pages that flip (non-adjutant items and packs) change
	/// it.
	/// </summary>
	private bool showFront = true;

	/// <summary>
	/// Can be called again on the same card: it resets to the front page and clears the previous
	/// badge, so pooled cards may be refilled.
	/// </summary>
	public void Init(PopupShop _popupShop, ShopItemInfo itemInfo) {
		popupShop = _popupShop;

		item_id = itemInfo.item_id;
		item_cate = itemInfo.item_cate;
		item_sub_cate = itemInfo.item_sub_cate;
		price = itemInfo.price;
		price_type = itemInfo.price_type;

		lbName.text = itemInfo.name;
		showFront = true;
		objFrontPage.SetActive (true);
		objBackPage.SetActive (false);
		// The square-bracket codes are NGUI label colour tags; "[-]" ends the colour started
		// before the description.
		lbBackPageLabel.text = "[797979]" + itemInfo.desc + "[-]";

		bool isHaveUnit = false;
		if (itemInfo.item_cate == "adjutant") {
			spBg.gameObject.SetActive(false);
			spAdjutantBg.gameObject.SetActive(true);

			// For adjutant items the sub category holds a numeric id, and int.Parse throws if it
			// is not numeric. Ids below 100 are single adjutants; any other id takes the pack
			// branch.
			int id = int.Parse(itemInfo.item_sub_cate);
			if (id < 100) {
				// The dictionary indexer throws if GameManager has no entry for this id.
				AdjutantInfo aInfo = GameManager.Instance.adjutantInfos[id];
				if (GenericSingleton<UserInfo>.Instance.adjutantsData.ContainsKey(id)) {
					isHaveUnit = true;
				}

				spFrontPageImage.gameObject.SetActive(false);
				spFrontPageImageAdjutant.gameObject.SetActive(true);
				// Zero-padded to three digits, so id 7 gives "shop_ch007".
				spFrontPageImageAdjutant.spriteName = string.Format("shop_ch{0:000}", id);
				spFrontPageImageAdjutantPack.gameObject.SetActive(false);

				ResourceManager.Instance.SetSpriteAtlas("CommonAdjutantAtlas", spFrontPageImageAdjutant);

				lbAmount.gameObject.SetActive(false);
				lbAmountText.gameObject.SetActive(false);
				spBonus.gameObject.SetActive(false);

				int additional_skillcardno1 = 0;
				int additional_skillcardno2 = 0;
				int additional_skillcardno3 = 0;

				if (GenericSingleton<UserInfo>.Instance.adjutantsData.ContainsKey(id)) {
					UserAdjutantData aData = GenericSingleton<UserInfo>.Instance.adjutantsData[id];
					additional_skillcardno1 = aData.additional_skillcardno1;
					additional_skillcardno2 = aData.additional_skillcardno2;
					additional_skillcardno3 = aData.additional_skillcardno3;
				}

				if (GameManager.Instance.adjutantSkillcardInfos.ContainsKey(aInfo.default_skillcard)) {
					AdjutantSkillcardInfo asInfo = GameManager.Instance.adjutantSkillcardInfos[aInfo.default_skillcard];
					if (asInfo.role_type == 'A') {
						spSkillIconDefault.spriteName = "icon_skillcardicon_a2";
					}
					else if (asInfo.role_type == 'I') {
						spSkillIconDefault.spriteName = "icon_skillcardicon_i2";
					}
					else if (asInfo.role_type == 'P') {
						spSkillIconDefault.spriteName = "icon_skillcardicon_p2";
					}
				}

				// Holds the "2" suffix for slots the owned adjutant has filled and is empty
				// otherwise. Example: slot 1 has card number 4 and role 'P', giving
				// "icon_skillcardicon_p2" at full alpha; an unfilled slot shows
				// "icon_skillcardicon_p" at 0.55 alpha. Non-owned adjutants leave all three counts
				// at 0, so all slots render dimmed.
				string a2 = string.Empty;

				if (additional_skillcardno1 > 0) {
					spSkillIconAdd1.alpha = 1;
					a2 = "2";
				}
				else {
					spSkillIconAdd1.alpha = 0.55f;
					a2 = string.Empty;
				}
				if (aInfo.additional_skillcard_role1 == 'A') {
					spSkillIconAdd1.spriteName = "icon_skillcardicon_a" + a2;
				}
				else if (aInfo.additional_skillcard_role1 == 'I') {
					spSkillIconAdd1.spriteName = "icon_skillcardicon_i" + a2;
				}
				else if (aInfo.additional_skillcard_role1 == 'P') {
					spSkillIconAdd1.spriteName = "icon_skillcardicon_p" + a2;
				}

				if (additional_skillcardno2 > 0) {
					spSkillIconAdd2.alpha = 1;
					a2 = "2";
				}
				else {
					spSkillIconAdd2.alpha = 0.55f;
					a2 = string.Empty;
				}
				if (aInfo.additional_skillcard_role2 == 'A') {
					spSkillIconAdd2.spriteName = "icon_skillcardicon_a" + a2;
				}
				else if (aInfo.additional_skillcard_role2 == 'I') {
					spSkillIconAdd2.spriteName = "icon_skillcardicon_i" + a2;
				}
				else if (aInfo.additional_skillcard_role2 == 'P') {
					spSkillIconAdd2.spriteName = "icon_skillcardicon_p" + a2;
				}

				if (additional_skillcardno3 > 0) {
					spSkillIconAdd3.alpha = 1;
					a2 = "2";
				}
				else {
					spSkillIconAdd3.alpha = 0.55f;
					a2 = string.Empty;
				}
				if (aInfo.additional_skillcard_role3 == 'A') {
					spSkillIconAdd3.spriteName = "icon_skillcardicon_a" + a2;
				}
				else if (aInfo.additional_skillcard_role3 == 'I') {
					spSkillIconAdd3.spriteName = "icon_skillcardicon_i" + a2;
				}
				else if (aInfo.additional_skillcard_role3 == 'P') {
					spSkillIconAdd3.spriteName = "icon_skillcardicon_p" + a2;
				}
			} else {
				spFrontPageImage.gameObject.SetActive(false);
				spFrontPageImageAdjutant.gameObject.SetActive(false);
				spFrontPageImageAdjutantPack.gameObject.SetActive(true);

				// Only ids 101 to 103 have a pack image; any other id keeps the previous sprite
				// name.
				if (id == 101) {
					spFrontPageImageAdjutantPack.spriteName = "adjutantpack_01";
				}
				else if (id == 102) {
					spFrontPageImageAdjutantPack.spriteName = "adjutantpack_02";
				}
				else if (id == 103) {
					spFrontPageImageAdjutantPack.spriteName = "adjutantpack_03";
				}

				ResourceManager.Instance.SetSpriteAtlas("ShopItemAtlas", spFrontPageImageAdjutantPack);

				lbAmount.gameObject.SetActive(false);
				lbAmountText.gameObject.SetActive(false);
				spBonus.gameObject.SetActive(false);
			}
		}
		else {
			spBg.gameObject.SetActive(true);
			spAdjutantBg.gameObject.SetActive(false);
			spFrontPageImage.gameObject.SetActive(true);
			spFrontPageImageAdjutant.gameObject.SetActive(false);
			spFrontPageImageAdjutantPack.gameObject.SetActive(false);

			spFrontPageImage.spriteName = itemInfo.image;
			ResourceManager.Instance.SetSpriteAtlas("ShopItemAtlas", spFrontPageImage);

			// Sub category is tested before category, so the skill-card icon is used only when the
			// sub category matched none of the resources. If nothing matches, both icons keep
			// their old sprites.
			if (itemInfo.item_sub_cate == "starcredit") {
				spAmountIcon.spriteName = "icon_resoure5";
				spAmountTextIcon.spriteName = "icon_resoure5";
			} else if (itemInfo.item_sub_cate == "energy") {
				spAmountIcon.spriteName = "icon_resoure1";
				spAmountTextIcon.spriteName = "icon_resoure1";
			} else if (itemInfo.item_sub_cate == "crystal") {
				spAmountIcon.spriteName = "icon_resoure2";
				spAmountTextIcon.spriteName = "icon_resoure2";
			} else if (itemInfo.item_sub_cate == "gas") {
				spAmountIcon.spriteName = "icon_resoure3";
				spAmountTextIcon.spriteName = "icon_resoure3";
			} else if (itemInfo.item_sub_cate == "antimatter") {
				spAmountIcon.spriteName = "icon_resoure4";
				spAmountTextIcon.spriteName = "icon_resoure4";
			} else if (itemInfo.item_cate == "skillcard") {
				spAmountIcon.spriteName = "icon_resoure6";
				spAmountTextIcon.spriteName = "icon_resoure6";
			}

			// Exactly one of the two amount labels is active; show_text picks the text variant,
			// which carries its own icon.
			if (itemInfo.show_text) {
				lbAmount.gameObject.SetActive(false);
				lbAmountText.gameObject.SetActive(true);
				lbAmountText.text = itemInfo.amount;
			} else {
				lbAmount.gameObject.SetActive(true);
				lbAmount.text = itemInfo.amount;
				lbAmountText.gameObject.SetActive(false);
			}

			// Moves the amount 11 units right to leave room for the resource icon; without the
			// icon the label is centred at x 0.
			if (itemInfo.show_icon) {
				lbAmount.transform.localPosition = new Vector3(11f, -90f, 0f);
				lbAmountText.transform.localPosition = new Vector3(11f, -90f, 0f);

				spAmountIcon.gameObject.SetActive(true);
				spAmountTextIcon.gameObject.SetActive(true);
			}
			else {
				lbAmount.transform.localPosition = new Vector3(0f, -90f, 0f);
				lbAmountText.transform.localPosition = new Vector3(0f, -90f, 0f);

				spAmountIcon.gameObject.SetActive(false);
				spAmountTextIcon.gameObject.SetActive(false);
			}

			// The badge appears only for a positive ratio; the label shows the ratio followed by a
			// percent sign.
			if (itemInfo.bonus_ratio > 0) {
				spBonus.gameObject.SetActive(true);
				lbBonusLabel.text = string.Format("{0}% 추가!", itemInfo.bonus_ratio);
			} else {
				spBonus.gameObject.SetActive(false);
			}
		}

		// Only the first matching condition applies, and every branch but the last disables the
		// buy button and replaces the price with a status text. For example, item 999 with 3 daily
		// days remaining shows the remaining-days text and cannot be bought.
		if (itemInfo.item_id == 999 && GenericSingleton<UserInfo>.Instance.daily_starcredit_remain > 0) {
			btnBuy.isEnabled = false;
			lbResourceNum.gameObject.SetActive(false);
			lbIHave.gameObject.SetActive(true);
			lbIHave.text = string.Format("{0}일 남음", GenericSingleton<UserInfo>.Instance.daily_starcredit_remain);
		}
		else if ((itemInfo.item_id == 10003 || itemInfo.item_id == 10004 || itemInfo.item_id == 10005)
		         && GenericSingleton<UserInfo>.Instance.energy_unlimited_time > 0
		         && (int)(GameUtils.ToDateTime(GenericSingleton<UserInfo>.Instance.energy_unlimited_time) - DateTime.Now).TotalSeconds > 0) {
			// The remaining seconds until the unlimited-energy end time; the condition above has
			// already required it to be positive. The time string is then built with
			// GameUtils.SecondsToTimeString.
			int curOpLeft = (int)(GameUtils.ToDateTime(GenericSingleton<UserInfo>.Instance.energy_unlimited_time) - DateTime.Now).TotalSeconds;

			btnBuy.isEnabled = false;
			lbResourceNum.gameObject.SetActive(false);
			lbIHave.gameObject.SetActive(true);
			lbIHave.text = string.Format("[a0b7bf]{0} 남음[-]", GameUtils.SecondsToTimeString(curOpLeft, true));
		}
		else if ((itemInfo.item_id == 40011 || itemInfo.item_id == 40013 || itemInfo.item_id == 40015 || itemInfo.item_id == 40017)
		         && GenericSingleton<UserInfo>.Instance.shield_cannot_buytime > 0
		         && (int)(GameUtils.ToDateTime(GenericSingleton<UserInfo>.Instance.shield_cannot_buytime) - DateTime.Now).TotalSeconds > 0) {
			// The same pattern for the four shield items, counting down to shield_cannot_buytime.
			int remainSec = (int)(GameUtils.ToDateTime(GenericSingleton<UserInfo>.Instance.shield_cannot_buytime) - DateTime.Now).TotalSeconds;

			btnBuy.isEnabled = false;
			lbResourceNum.gameObject.SetActive(false);
			lbIHave.gameObject.SetActive(true);
			lbIHave.text = string.Format("[a0b7bf]{0} 후 가능[-]", GameUtils.SecondsToTimeString(remainSec, true));
		}
		else if (itemInfo.item_cate == "adjutant" && isHaveUnit) {
			btnBuy.isEnabled = false;
			lbResourceNum.gameObject.SetActive(false);
			lbIHave.gameObject.SetActive(true);
			lbIHave.text = "보유중";
		} else {
			// The purchasable state: the price label is shown and the status label hidden.
			btnBuy.isEnabled = true;
			lbResourceNum.gameObject.SetActive(true);
			lbIHave.gameObject.SetActive(false);

			// The price rises with what has already been bought: 0 added costs 300, 200 costs 500,
			// 400 costs 700, 600 costs 900, and 800 or any other value costs 1100. OnClickBuyBtn
			// refuses once 1000 is reached.
			if (itemInfo.item_cate == "etc" && itemInfo.item_sub_cate == "shipyardmax") {
				if (GenericSingleton<UserInfo>.Instance.starport_population_max_add == 0) {
					price = 300;
				} else if (GenericSingleton<UserInfo>.Instance.starport_population_max_add == 200) {
					price = 500;
				} else if (GenericSingleton<UserInfo>.Instance.starport_population_max_add == 400) {
					price = 700;
				} else if (GenericSingleton<UserInfo>.Instance.starport_population_max_add == 600) {
					price = 900;
				} else if (GenericSingleton<UserInfo>.Instance.starport_population_max_add == 800) {
					price = 1100;
				} else {
					price = 1100;
				}
				lbResourceNum.text = string.Format("{0:#,##0}", price);
			} else if (itemInfo.item_cate == "etc" && itemInfo.item_sub_cate == "storagemax") {
				if (GenericSingleton<UserInfo>.Instance.storage_population_max_add == 0) {
					price = 300;
				} else if (GenericSingleton<UserInfo>.Instance.storage_population_max_add == 50) {
					price = 400;
				} else if (GenericSingleton<UserInfo>.Instance.storage_population_max_add == 100) {
					price = 500;
				} else if (GenericSingleton<UserInfo>.Instance.storage_population_max_add == 150) {
					price = 500;
				} else if (GenericSingleton<UserInfo>.Instance.storage_population_max_add == 200) {
					price = 500;
				} else if (GenericSingleton<UserInfo>.Instance.storage_population_max_add == 250) {
					price = 500;
				} else {
					price = 500;
				}
				lbResourceNum.text = string.Format("{0:#,##0}", price);
			} else {
				// Both branches show itemInfo.price with thousands separators, such as 12,000.
				if (itemInfo.price_type == "KRW") {
					lbResourceNum.text = string.Format("{0:#,##0}", itemInfo.price);
				} else {
					lbResourceNum.text = string.Format("{0:#,##0}", itemInfo.price);
				}
			}

			// KRW prices use the currency icon. Other types use the resource icon, and an unlisted
			// type such as energy leaves that icon's sprite unchanged.
			if (itemInfo.price_type == "KRW") {
				spMoneyIcon.gameObject.SetActive(true);
				spResourceIcon.gameObject.SetActive(false);
				spMoneyIcon.spriteName = "shop_won";
			} else {
				spMoneyIcon.gameObject.SetActive(false);
				spResourceIcon.gameObject.SetActive(true);
				if (itemInfo.price_type == "starcredit") {
					spResourceIcon.spriteName = "icon_resoure5";
				} else if (itemInfo.price_type == "crystal") {
					spResourceIcon.spriteName = "icon_resoure2";
				} else if (itemInfo.price_type == "gas") {
					spResourceIcon.spriteName = "icon_resoure3";
				} else if (itemInfo.price_type == "antimatter") {
					spResourceIcon.spriteName = "icon_resoure4";
				}
			}
		}

		// Destroy before creating, so repeated Init calls do not stack badges on the card.
		if (eventObject != null) {
			Destroy(eventObject);
			eventObject = null;
		}

		// Badges depend on the user's event flags. The event_002 check runs second, so when it
		// matches it assigns eventObject after any badge from event_001.
		if (GenericSingleton<UserInfo>.Instance.event_001 == 1) {
			if (itemInfo.item_id == 1003) {
				eventObject = ResourceManager.Instance.CreateObject("UI", "ShopItemEventFixedA1", gameObject);
			} else if (itemInfo.item_id == 1004) {
				eventObject = ResourceManager.Instance.CreateObject("UI", "ShopItemEventFixedA3", gameObject);
			} else if (itemInfo.item_id == 1005) {
				eventObject = ResourceManager.Instance.CreateObject("UI", "ShopItemEventFixedS3", gameObject);
			}
		}
		if (GenericSingleton<UserInfo>.Instance.event_002 == 1) {
			if (itemInfo.item_id == 30101 || itemInfo.item_id == 30102 || itemInfo.item_id == 30103) {
				eventObject = ResourceManager.Instance.CreateObject("UI", "ShopItemEventAdjutantPackS5FixedA1", gameObject);
			}
		}
	}

	/// <summary>
	/// Short-circuit evaluation means int.Parse runs only for adjutant items. Non-adjutant cards
	/// and packs above 100 flip between front and back; single adjutants open the info popup
	/// instead.
	/// </summary>
	public void TogglePage() {
		if (item_cate != "adjutant" || int.Parse(item_sub_cate) > 100) {
			showFront = !showFront;
			if (showFront) {
				objFrontPage.SetActive(true);
				objBackPage.SetActive(false);
			}
			else {
				objFrontPage.SetActive(false);
				objBackPage.SetActive(true);
			}
		}
		else {
			// An owned adjutant opens the popup with the user's real data and false as the third
			// argument. An unowned one gets true with a one-entry stand-alone dictionary.
			int id = int.Parse(item_sub_cate);

			if (GenericSingleton<UserInfo>.Instance.adjutantsData.ContainsKey(id)) {
				GameObject PopupObj = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantInfoPopup", true);

				if (PopupObj != null) {
					PopupObj.SetActive(true);
					PopupObj.GetComponent<AdjutantInfoPopup>().Init(null, id, false, GenericSingleton<UserInfo>.Instance.adjutantsData, null);
				}
			}
			else {
				// A fresh record at level 1 with 0 of 30 exp and no extra skill cards, keyed by
				// the adjutant id, so the popup can look it up like owned data.
				Dictionary<int, UserAdjutantData> dummyAdjutantsData = new Dictionary<int, UserAdjutantData>();
				UserAdjutantData uaData = new UserAdjutantData();
				uaData.adjutantid = id;
				uaData.levelno = 1;
				uaData.exp = 0;
				uaData.expmax = 30;
				uaData.action_complete_time = 0;
				uaData.action_state = 0;
				uaData.additional_skillcardno1 = 0;
				uaData.additional_skillcardno2 = 0;
				uaData.additional_skillcardno3 = 0;
				uaData.additional_skillcardid1 = 0;
				uaData.additional_skillcardid2 = 0;
				uaData.additional_skillcardid3 = 0;
				uaData.additional_skillcardclass1 = 0;
				uaData.additional_skillcardclass2 = 0;
				uaData.additional_skillcardclass3 = 0;
				dummyAdjutantsData.Add(uaData.adjutantid, uaData);

				GameObject PopupObj = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantInfoPopup", true);
				if (PopupObj != null) {
					PopupObj.SetActive(true);
					PopupObj.GetComponent<AdjutantInfoPopup>().Init(null, id, true, dummyAdjutantsData, null);
				}
			}
		}
	}

	/// <summary>
	/// Each check below can clear enoughResource and shows its own message, so a capped shipyard
	/// item with too few credits shows two messages. KRW and energy prices have no local balance
	/// check.
	/// </summary>
	public void OnClickBuyBtn() {
		bool enoughResource = true;

		if (price_type == "starcredit") {
			// Gift credits count toward the balance, so 80 paid plus 40 gift covers a price of
			// 100.
			if (GenericSingleton<UserInfo>.Instance.starcredit + GenericSingleton<UserInfo>.Instance.starcredit_gift < price) {
				UIManager.Instance.ShowInstantMessage("스타크레딧이 부족합니다.", 2);
				enoughResource = false;
			}
		}
		else if (price_type == "crystal") {
			// Any positive result from the updater's GetSatisfyTime is treated as not enough.
			if (GenericSingleton<UserInfo>.Instance.crystal_updater.GetSatisfyTime(price) > 0) {
				UIManager.Instance.ShowInstantMessage("자원이 부족합니다.", 2);
				enoughResource = false;
			}
		}
		else if (price_type == "gas") {
			if (GenericSingleton<UserInfo>.Instance.gas_updater.GetSatisfyTime(price) > 0) {
				UIManager.Instance.ShowInstantMessage("자원이 부족합니다.", 2);
				enoughResource = false;
			}
		}
		else if (price_type == "antimatter") {
			if (GenericSingleton<UserInfo>.Instance.antimatter_updater.GetSatisfyTime(price) > 0) {
				UIManager.Instance.ShowInstantMessage("자원이 부족합니다.", 2);
				enoughResource = false;
			}
		}

		if (item_cate == "etc" && item_sub_cate == "shipyardmax") {
			if (GenericSingleton<UserInfo>.Instance.starport_population_max_add >= 1000) {
				UIManager.Instance.ShowInstantMessage("더이상 구매할 수 없습니다.\n조선소 인구수 증가 아이템의 최대 구매량에 도달하였습니다.", 2);
				enoughResource = false;
			}
		}

		if (item_cate == "etc" && item_sub_cate == "storagemax") {
			if (GenericSingleton<UserInfo>.Instance.storage_population_max_add >= 300) {
				UIManager.Instance.ShowInstantMessage("더이상 구매할 수 없습니다.\n로봇관리소의 위성 격납고 인구수 증가 아이템의 최대 구매량에 도달하였습니다.", 2);
				enoughResource = false;
			}
		}

		if (enoughResource) {
			// Buying star credits themselves skips the confirm popup and sends "buy_cash_prepare"
			// to the login server, with GameManager as the receiver.
			if (item_cate == "starcredit") {
				WWWForm form = new WWWForm();
				form.AddField("item", item_id);
				NetworkManager.Instance.SendPacketToLoginServer(GameManager.Instance, "buy_cash_prepare", form, true);
			} else {
				// The message depends on price type and then category. Any combination not listed
				// leaves it empty, and the popup still opens.
				GameObject popupObj = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
				if (popupObj != null) {
					string message = string.Empty;

					if (price_type == "starcredit") {
						if (item_cate == "adjutant") {
							message = string.Format("[ff0079][b]{0:#,##0}[/b] 스타크레딧[-]을 소모하여 부관을 고용합니다.", price);
						} else if (item_cate == "skillcard") {
							if (item_sub_cate != "cardmax") {
								message = string.Format("[ff0079][b]{0:#,##0}[/b] 스타크레딧[-]을 소모하여 스킬카드를 구매합니다.", price);
							} else {
								message = string.Format("[ff0079][b]{0:#,##0}[/b] 스타크레딧[-]을 소모하여 보관함을 확장합니다.", price);
							}
						} else if (item_cate == "resource") {
							if (item_sub_cate == "energy") {
								// These ids get the unlimited-energy wording; other energy items
								// get the refill wording.
								if (item_id == 1003 || item_id == 1004 || item_id == 5) {
									message = string.Format("[ff0079][b]{0:#,##0}[/b] 스타크레딧[-]을 소모하여 [d0b35a]에너지[-] 무제한 서비스를 시작합니다.", price);
								} else {
									message = string.Format("[ff0079][b]{0:#,##0}[/b] 스타크레딧[-]을 소모하여 [d0b35a]에너지[-]를 충전합니다.", price);
								}
							} else if (item_sub_cate == "crystal") {
								message = string.Format("[ff0079][b]{0:#,##0}[/b] 스타크레딧[-]을 소모하여 [57ade8]수정[-]을 구매합니다.", price);
							} else if (item_sub_cate == "gas") {
								message = string.Format("[ff0079][b]{0:#,##0}[/b] 스타크레딧[-]을 소모하여 [2aa85f]가스[-]를 구매합니다.", price);
							} else if (item_sub_cate == "antimatter") {
								message = string.Format("[ff0079][b]{0:#,##0}[/b] 스타크레딧[-]을 소모하여 [9859a1]반물질[-]을 구매합니다.", price);
							}
						} else if (item_cate == "etc") {
							if (item_sub_cate == "shield") {
								message = string.Format("[ff0079][b]{0:#,##0}[/b] 스타크레딧[-]을 소모하여 [00ffff]행성 쉴드[-]를 구매합니다.", price);
							} else if (item_sub_cate == "shipyardmax") {
								message = string.Format("[ff0079][b]{0:#,##0}[/b] 스타크레딧[-]을 소모하여 [00ffff]조선소 최대 인구수[-]를 확장합니다.", price);
							} else if (item_sub_cate == "storagemax") {
								message = string.Format("[ff0079][b]{0:#,##0}[/b] 스타크레딧[-]을 소모하여 로봇관리소의 [00ffff]위성 격납고 인구수[-]를 증가시킵니다.", price);
							}
						}
					}
					else if (price_type == "crystal") {
						if (item_cate == "skillcard") {
							message = string.Format("[57ade8]수정 [b]{0:#,##0}[/b][-]을 소모하여 스킬카드를 구매합니다.", price);
						}
					}
					else if (price_type == "gas") {
						if (item_cate == "skillcard") {
							message = string.Format("[2aa85f]가스 [b]{0:#,##0}[/b][-]을 소모하여 스킬카드를 구매합니다.", price);
						}
					}
					else if (price_type == "antimatter") {
						if (item_cate == "skillcard") {
							message = string.Format("[9859a1]반물질 [b]{0:#,##0}[/b][-]을 소모하여 스킬카드를 구매합니다.", price);
						}
					}
				
					popupObj.SetActive(true);
					// The popup calls back by method name on this card's GameObject, so renaming
					// OnClickBuyBtnOk breaks the confirm step.
					popupObj.GetComponent<OkCancelPopup>().Init(this.gameObject, "OnClickBuyBtnOk", null, message);
				}
			}
		}
	}

	/// <summary>
	/// Sends only id, category and sub category; the price shown on the card is not part of the
	/// request.
	/// </summary>
	public void OnClickBuyBtnOk() {
		WWWForm form = new WWWForm();
		form.AddField("item", item_id);
		form.AddField("cate", item_cate);
		form.AddField("subcate", item_sub_cate);
		NetworkManager.Instance.SendPacketToGameServer(popupShop, "buy_item", form, true);
	}

	/// <summary>
	/// A tap on the card itself flips it or opens the adjutant popup.
	/// </summary>
	public void OnClick() {
		TogglePage();
	}
}

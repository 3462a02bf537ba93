/*
 * Drives the top bar of resource counters. Init starts the energy, crystal, gas and antimatter
 * timers from UserInfo, writes the star credit and skill card counts, and lays out the slots
 * depending on whether antimatter is available. Each resource click opens the OK/Cancel popup
 * describing that resource and stores a shop category and item id. On confirm the popup calls
 * OnClickResourceOk back by name, which sends the stored pair to the shop, so that pair is the
 * state linking a click to its confirmation.
 */
using UnityEngine;

public class TopResourceBar : MonoBehaviour
{
	public RemainTimer energyUnlimitedTimer;

	public GaugeTimerPeriod energyTimer;

	public GaugeTimerResource crystalTimer;

	public GaugeTimerResource gasTimer;

	public GaugeTimerResource antimatterTimer;

	public UISprite spStarCredit;

	public UILabel lbStarCreditNumber;

	public UISprite spSkillCard;

	public UILabel lbSkillCardNumber;

	/// <summary>
	/// Shop category and item id saved by the latest resource click and read by OnClickResourceOk.
	/// They are only set when a popup was obtained.
	/// </summary>
	private string selected_resource_cate;

	private int selected_item_id;

	public void Init()
	{
		this.energyUnlimitedTimer.Init(GenericSingleton<UserInfo>.Instance.energy_unlimited_time, null, null);
		// The energy gauge also receives the unlimited-energy time, while the other three resource
		// gauges get false as their second argument.
		this.energyTimer.Init(GenericSingleton<UserInfo>.Instance.energy_updater, GenericSingleton<UserInfo>.Instance.energy_unlimited_time);
		this.crystalTimer.Init(GenericSingleton<UserInfo>.Instance.crystal_updater, false);
		this.gasTimer.Init(GenericSingleton<UserInfo>.Instance.gas_updater, false);
		this.antimatterTimer.Init(GenericSingleton<UserInfo>.Instance.antimatter_updater, false);
		// Paid and gift star credits are shown as one total with thousands separators, e.g. 12000
		// + 345 gives "12,345".
		this.lbStarCreditNumber.text = string.Format("{0:#,##0}", GenericSingleton<UserInfo>.Instance.starcredit + GenericSingleton<UserInfo>.Instance.starcredit_gift);
		// Shown as current over maximum, e.g. "3 / 10".
		this.lbSkillCardNumber.text = string.Concat(new object[]
		{
			GenericSingleton<UserInfo>.Instance.current_skillcard_count,
			" / ",
			GenericSingleton<UserInfo>.Instance.max_skillcard_count
		});
		// An antimatter maximum above zero shows the antimatter slot at x 60 and moves the star
		// credit and skill card slots 130 units right. Otherwise antimatter is hidden and those
		// two take its place. Energy, crystal and gas sit at the same spots in both layouts.
		if (0 < GenericSingleton<UserInfo>.Instance.antimatter_max)
		{
			this.energyTimer.transform.localPosition = new Vector3(-340f, 16f, 0f);
			this.crystalTimer.transform.localPosition = new Vector3(-200f, 16f, 0f);
			this.gasTimer.transform.localPosition = new Vector3(-70f, 16f, 0f);
			this.antimatterTimer.gameObject.SetActive(true);
			this.antimatterTimer.transform.localPosition = new Vector3(60f, 16f, 0f);
			this.spStarCredit.transform.localPosition = new Vector3(190f, 16f, 0f);
			this.spSkillCard.transform.localPosition = new Vector3(290f, 16f, 0f);
		}
		else
		{
			this.energyTimer.transform.localPosition = new Vector3(-340f, 16f, 0f);
			this.crystalTimer.transform.localPosition = new Vector3(-200f, 16f, 0f);
			this.gasTimer.transform.localPosition = new Vector3(-70f, 16f, 0f);
			this.antimatterTimer.gameObject.SetActive(false);
			this.spStarCredit.transform.localPosition = new Vector3(60f, 16f, 0f);
			this.spSkillCard.transform.localPosition = new Vector3(160f, 16f, 0f);
		}
	}

	public void OnClickResourceCrystal()
	{
		// If no popup is returned, nothing is stored and nothing is shown.
		GameObject instantPanelPopup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
		if (instantPanelPopup != null)
		{
			this.selected_resource_cate = "resource";
			this.selected_item_id = 10022;
			int currentValue = GenericSingleton<UserInfo>.Instance.crystal_updater.GetCurrentValue();
			int crystal_max = GenericSingleton<UserInfo>.Instance.crystal_max;
			// The description fills in the current crystal amount and crystal_max, both with
			// thousands separators, inside NGUI color markup.
			string descriptionText = string.Format("안드로메다 은하에서 널리 사용되는 자원인 [57ade8]수정[-]입니다.\n보유량: [57ade8]{0:#,##0}[-] / {1:#,##0}\n구매를 위하여 상점으로 이동하시겠습니까?", currentValue, crystal_max);
			// The confirm callback is given as a method name string, so it must keep matching
			// OnClickResourceOk.
			instantPanelPopup.GetComponent<OkCancelPopup>().Init(base.gameObject, "OnClickResourceOk", null, descriptionText);
			instantPanelPopup.SetActive(true);
		}
	}

	public void OnClickResourceGas()
	{
		GameObject instantPanelPopup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
		if (instantPanelPopup != null)
		{
			this.selected_resource_cate = "resource";
			this.selected_item_id = 10032;
			// Same flow as crystal, reading the gas updater and gas_max.
			int currentValue = GenericSingleton<UserInfo>.Instance.gas_updater.GetCurrentValue();
			int gas_max = GenericSingleton<UserInfo>.Instance.gas_max;
			string descriptionText = string.Format("수정과 함께 유용하게 사용되는 [2aa85f]가스[-]입니다.\n보유량: [2aa85f]{0:#,##0}[-] / {1:#,##0}\n구매를 위하여 상점으로 이동하시겠습니까?", currentValue, gas_max);
			instantPanelPopup.GetComponent<OkCancelPopup>().Init(base.gameObject, "OnClickResourceOk", null, descriptionText);
			instantPanelPopup.SetActive(true);
		}
	}

	public void OnClickResourceAntimatter()
	{
		GameObject instantPanelPopup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
		if (instantPanelPopup != null)
		{
			this.selected_resource_cate = "resource";
			this.selected_item_id = 10042;
			// Same flow, reading the antimatter updater and antimatter_max.
			int currentValue = GenericSingleton<UserInfo>.Instance.antimatter_updater.GetCurrentValue();
			int antimatter_max = GenericSingleton<UserInfo>.Instance.antimatter_max;
			string descriptionText = string.Format("고급의 기술에 사용되는 희귀 자원인 [9859a1]반물질[-]입니다.\n보유량: [9859a1]{0:#,##0}[-] / {1:#,##0}\n구매를 위하여 상점으로 이동하시겠습니까?", currentValue, antimatter_max);
			instantPanelPopup.GetComponent<OkCancelPopup>().Init(base.gameObject, "OnClickResourceOk", null, descriptionText);
			instantPanelPopup.SetActive(true);
		}
	}

	public void OnClickResourceEnergy()
	{
		GameObject instantPanelPopup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
		if (instantPanelPopup != null)
		{
			this.selected_resource_cate = "resource";
			this.selected_item_id = 10012;
			int currentValue = GenericSingleton<UserInfo>.Instance.energy_updater.GetCurrentValue();
			// Same flow; the maximum shown is userenergymax.
			int userenergymax = GenericSingleton<UserInfo>.Instance.userenergymax;
			string descriptionText = string.Format("통치활동에 사용되는 [d0b35a]에너지[-]입니다.\n보유량: [d0b35a]{0:#,##0}[-] / {1:#,##0}\n구매를 위하여 상점으로 이동하시겠습니까?", currentValue, userenergymax);
			instantPanelPopup.GetComponent<OkCancelPopup>().Init(base.gameObject, "OnClickResourceOk", null, descriptionText);
			instantPanelPopup.SetActive(true);
		}
	}

	public void OnClickResourceStarcredit()
	{
		GameObject instantPanelPopup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
		if (instantPanelPopup != null)
		{
			this.selected_resource_cate = "starcredit";
			// Star credits and skill cards carry item id 0 and a fixed description with no
			// amounts.
			this.selected_item_id = 0;
			string descriptionText = "안드로메다의 화폐인 [ff0079]스타크레딧[-]입니다.\n구매를 위하여 상점으로 이동하시겠습니까?";
			instantPanelPopup.GetComponent<OkCancelPopup>().Init(base.gameObject, "OnClickResourceOk", null, descriptionText);
			instantPanelPopup.SetActive(true);
		}
	}

	public void OnClickResourceSkillcard()
	{
		GameObject instantPanelPopup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
		if (instantPanelPopup != null)
		{
			this.selected_resource_cate = "skillcard";
			this.selected_item_id = 0;
			string descriptionText = "부관이 사용하는 보조연산장치인 [00ff00]스킬카드[-]입니다.\n구매를 위하여 상점으로 이동하시겠습니까?";
			instantPanelPopup.GetComponent<OkCancelPopup>().Init(base.gameObject, "OnClickResourceOk", null, descriptionText);
			instantPanelPopup.SetActive(true);
		}
	}

	/// <summary>
	/// Runs as the popup's confirm callback and uses whatever category and id the last click
	/// stored.
	/// </summary>
	public void OnClickResourceOk()
	{
		GameManager.Instance.GotoShop(this.selected_resource_cate, this.selected_item_id);
	}
}

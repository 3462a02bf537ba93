/*
 * Builds a sorted list of ships to choose from, keeps a selected index and count, and redraws
 * through Refresh after every change. Refresh is the only place the count is clamped, so the add,
 * subtract and max handlers can move it freely before calling it. The starting ship and count come
 * from defensesData for this unitno, and those same two values are what OnClickConfirm compares
 * against.
 */
using System.Collections.Generic;
using UnityEngine;

// 방어 함대 편성 팝업 (DefenseBottomButtons.OnClickOrganization)
// 함대(방어유닛)에 배치할 함선 종류와 수를 고르고, 확인하면 set_defense_ship 을 보낸다 (응답은 GameManager 가 처리).
// 고를 수 있는 수 = 대기중인 함선 수(지금 함대에 있는 같은 종류 포함), 함대 인구 한도 안에서.
public class DefenseFleetPopup : PopupModal
{
	public UILabel lbTitle;
	public UISprite spShipIcon;
	public UILabel lbShipName;
	public UILabel lbShipCount;
	public UILabel lbPopulation;

	private int unitno = -1;
	private int fleetUnitid = 0;		// 지금 함대의 함선 종류 (0: 비어 있음)
	private int fleetCount = 0;			// 지금 함대의 함선 수

	/// <summary>
	/// Sorted ascending, so the previous and next buttons step through ships in id order.
	/// </summary>
	private List<int> shipIds = new List<int>();
	private int shipIndex = 0;
	/// <summary>
	/// Can leave its range for a moment after the add or subtract buttons, until Refresh clamps it.
	/// </summary>
	private int shipCount = 0;

	public void Init(int _unitno)
	{
		InitModal();

		unitno = _unitno;

		UserInfo userInfo = GenericSingleton<UserInfo>.Instance;
		fleetUnitid = 0;
		fleetCount = 0;
		if (userInfo.defensesData.ContainsKey(unitno))
		{
			fleetUnitid = userInfo.defensesData[unitno].unitid;
			fleetCount = userInfo.defensesData[unitno].unitcount;
		}

		// 개발된 함선 종류
		shipIds.Clear();
		foreach (KeyValuePair<int, UserUnitData> kv in userInfo.unitsData)
		{
			// Keeps keys 101 to 199 with a level above zero and a unitInfos row, so later
			// unitInfos lookups by these ids find one.
			if (kv.Key > 100 && kv.Key < 200 && kv.Value.free_unit_level > 0 && GameManager.Instance.unitInfos.ContainsKey(kv.Key))
			{
				shipIds.Add(kv.Key);
			}
		}
		shipIds.Sort();

		// An empty fleet (0) or a ship not in the list gives -1, so the popup starts on the first
		// ship with count 0.
		shipIndex = shipIds.IndexOf(fleetUnitid);
		if (shipIndex < 0)
		{
			shipIndex = 0;
			shipCount = 0;
		}
		else
		{
			shipCount = fleetCount;
		}

		Refresh();

		if (IsShow())
		{
			Hide();
			SetReopen();
		}
		else
		{
			Show();
		}
	}

	int GetSelectedShipId()
	{
		// Gives 0 for an empty list, which Refresh and OnClickConfirm treat as no ship.
		return (shipIndex < shipIds.Count) ? shipIds[shipIndex] : 0;
	}

	int GetMaxCount(int _shipid)
	{
		UserInfo userInfo = GenericSingleton<UserInfo>.Instance;
		if (_shipid <= 0 || !userInfo.unitsData.ContainsKey(_shipid))
			return 0;

		// Counts ships already in the fleet too when it is the same type; e.g. 5 free and 3 in the
		// fleet gives 8, and with a max of 20 at 4 per ship the cap below makes it 20 / 4 = 5.
		int available = userInfo.unitsData[_shipid].free_unit_count + ((_shipid == fleetUnitid) ? fleetCount : 0);
		int population = GameManager.Instance.unitInfos[_shipid].population;
		int populationMax = userInfo.defense_fleet_population_max;
		// A population or max of zero leaves the population cap off.
		if (population > 0 && populationMax > 0)
		{
			available = System.Math.Min(available, populationMax / population);
		}
		return System.Math.Max(0, available);
	}

	public void Refresh()
	{
		lbTitle.text = "함대 편성";

		int shipid = GetSelectedShipId();
		if (shipid == 0)
		{
			spShipIcon.gameObject.SetActive(false);
			lbShipName.text = "[888888]편성할 수 있는 함선이 없습니다.[-]";
			lbShipCount.text = "0";
			lbPopulation.text = string.Empty;
			return;
		}

		// Clamps to 0..max; with a max of 5, a count of 6 becomes 5 and -1 becomes 0.
		shipCount = System.Math.Max(0, System.Math.Min(shipCount, GetMaxCount(shipid)));

		UserUnitData userUnitData = GenericSingleton<UserInfo>.Instance.unitsData[shipid];
		UnitInfo unitInfo = GameManager.Instance.unitInfos[shipid];

		string shipName = unitInfo.unitname;
		// Falls back to the base unit name when the specialization id has no entry.
		if (unitInfo.unitSpecializationInfos.ContainsKey(userUnitData.free_unit_specialization_id))
		{
			shipName = unitInfo.unitSpecializationInfos[userUnitData.free_unit_specialization_id].specialization_unitname;
		}

		spShipIcon.gameObject.SetActive(true);
		// E.g. ship 105 with specialization 2 gives mss_10502.
		spShipIcon.spriteName = "mss_" + (shipid * 100 + userUnitData.free_unit_specialization_id);
		ResourceManager.Instance.SetSpriteAtlas("ShipyardIconAtlas", spShipIcon);

		lbShipName.text = string.Format("[1cbdec]Lv.{0}[-] {1}", userUnitData.free_unit_level, shipName);
		lbShipCount.text = string.Format("{0:#,##0} / {1:#,##0}", shipCount, GetMaxCount(shipid));
		lbPopulation.text = string.Format("{0:#,##0} / [5bc0d2]{1:#,##0}[-]", shipCount * unitInfo.population, GenericSingleton<UserInfo>.Instance.defense_fleet_population_max);
	}

	public void OnClickPrevShip()
	{
		if (shipIds.Count == 0) return;
		// Adding Count - 1 before the modulo steps back without going negative: from index 0 of 4
		// it wraps to 3.
		shipIndex = (shipIndex + shipIds.Count - 1) % shipIds.Count;
		// Restores the fleet's count only when landing on the fleet's own ship type, otherwise
		// starts at 0.
		shipCount = (GetSelectedShipId() == fleetUnitid) ? fleetCount : 0;
		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
		Refresh();
	}

	public void OnClickNextShip()
	{
		if (shipIds.Count == 0) return;
		shipIndex = (shipIndex + 1) % shipIds.Count;
		shipCount = (GetSelectedShipId() == fleetUnitid) ? fleetCount : 0;
		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
		Refresh();
	}

	public void OnClickAdd()
	{
		shipCount++;
		Refresh();
	}

	public void OnClickSubtract()
	{
		shipCount--;
		Refresh();
	}

	public void OnClickMax()
	{
		shipCount = GetMaxCount(GetSelectedShipId());
		Refresh();
	}

	public void OnClickConfirm()
	{
		int shipid = GetSelectedShipId();
		// A zero count is sent as unitid 0, so keeping 0 of any chosen ship empties the fleet.
		if (shipCount == 0)
			shipid = 0;

		// 바뀐 것이 있을 때만 보낸다
		if (shipid != fleetUnitid || shipCount != fleetCount)
		{
			WWWForm form = new WWWForm();
			form.AddField("unitno", unitno);
			form.AddField("unitid", shipid);
			form.AddField("unitcount", shipCount);
			NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "set_defense_ship", form, true);
		}

		// Closes whether or not a packet was sent.
		OnClose();
	}
}

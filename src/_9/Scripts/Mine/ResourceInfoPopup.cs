/*
 * Fills a resource info popup by finding child objects by path and setting them for one of five
 * resource names. Energy, crystal, gas and antimatter each show an UpgradeTime amount, a fill bar
 * with current and maximum from UserInfo, and a StringData description. Starcredit hides the
 * amount and bar and moves the description up. OnClickGoToShop changes to the Shop scene.
 */
using UnityEngine;

public class ResourceInfoPopup : MonoBehaviour
{
	private string resName;

	/// <summary>
	/// Every path below must exist under this transform; Transform.Find returns null for a missing
	/// child, and the next member access then throws.
	/// </summary>
	public void Init(string _resName)
	{
		this.resName = _resName;

		// The image is set before the branch, so an unrecognized name still changes the sprite but
		// leaves the rest as it was.
		this.transform.Find("ImageBg/Image").GetComponent<UISprite>().spriteName = "resource_" + this.resName;

		// 에너지
		if(this.resName == "energy")
		{
			this.transform.Find("Title").GetComponent<UILabel>().text = "에너지";

			// The row and bar are switched on each time because an earlier starcredit Init may
			// have hidden them.
			this.transform.Find("UpgradeTime").gameObject.SetActive(true);
			// Energy shows the fixed text "6" here, while the other resources read their hourly
			// rate from UserInfo.
			this.transform.Find("UpgradeTime/Amount").GetComponent<UILabel>().text = "6";

			this.transform.Find("FrontPage/UpgradeBar").gameObject.SetActive(true);
			// Requiring a positive maximum avoids division by zero; without one the bar collapses
			// to zero scale and the label reads "0".
			if(UserInfo.Instance.userenergymax > 0)
			{
				// The bar is scaled on x by current over maximum; for example, 30 of 120 gives
				// 0.25.
				this.transform.Find("FrontPage/UpgradeBar/Fill").localScale = new Vector3((float)UserInfo.Instance.energy_updater.GetCurrentValue()/(float)UserInfo.Instance.userenergymax, 1.0f, 1.0f);
				// Example: 30 of 1200 renders as "[00d2ff]30[-] / 1,200", with only the current
				// value colored.
				this.transform.Find("FrontPage/UpgradeBar/Amount").GetComponent<UILabel>().text = string.Format("[00d2ff]{0:#,##0}[-] / {1:#,##0}", UserInfo.Instance.energy_updater.GetCurrentValue(), UserInfo.Instance.userenergymax);
			}
			else
			{
				this.transform.Find("FrontPage/UpgradeBar/Fill").localScale = Vector3.zero;
				this.transform.Find("FrontPage/UpgradeBar/Amount").GetComponent<UILabel>().text = "0";
			}

			// With the bar shown, the description sits at y -27; starcredit uses y 45 because the
			// bar is hidden.
			this.transform.Find("FrontPage/TextBg").localPosition = new Vector3(100, -27, 0);
			// Description ids run from 10001 to 10005 in the order energy, crystal, gas,
			// antimatter, starcredit.
			this.transform.Find("FrontPage/TextBg/DescLabel").GetComponent<UILabel>().text = StringData.GetString(10001);
		}

		// 수정
		else if(this.resName == "crystal")
		{
			this.transform.Find("Title").GetComponent<UILabel>().text = "수정";

			this.transform.Find("UpgradeTime").gameObject.SetActive(true);
			// Crystal's hourly rate is shown with thousands separators.
			this.transform.Find("UpgradeTime/Amount").GetComponent<UILabel>().text = string.Format("{0:#,##0}", UserInfo.Instance.crystal_inc_hour);

			this.transform.Find("FrontPage/UpgradeBar").gameObject.SetActive(true);
			if(UserInfo.Instance.crystal_max > 0)
			{
				// Same bar calculation as energy, using crystal_updater and crystal_max.
				this.transform.Find("FrontPage/UpgradeBar/Fill").localScale = new Vector3((float)UserInfo.Instance.crystal_updater.GetCurrentValue()/(float)UserInfo.Instance.crystal_max, 1.0f, 1.0f);
				this.transform.Find("FrontPage/UpgradeBar/Amount").GetComponent<UILabel>().text = string.Format("[00d2ff]{0:#,##0}[-] / {1:#,##0}", UserInfo.Instance.crystal_updater.GetCurrentValue(), UserInfo.Instance.crystal_max);
			}
			else
			{
				this.transform.Find("FrontPage/UpgradeBar/Fill").localScale = Vector3.zero;
				this.transform.Find("FrontPage/UpgradeBar/Amount").GetComponent<UILabel>().text = "0";
			}

			this.transform.Find("FrontPage/TextBg").localPosition = new Vector3(100, -27, 0);
			this.transform.Find("FrontPage/TextBg/DescLabel").GetComponent<UILabel>().text = StringData.GetString(10002);
		}

		// 가스
		else if(this.resName == "gas")
		{
			this.transform.Find("Title").GetComponent<UILabel>().text = "가스";

			this.transform.Find("UpgradeTime").gameObject.SetActive(true);
			// Gas's hourly rate is shown with thousands separators.
			this.transform.Find("UpgradeTime/Amount").GetComponent<UILabel>().text = string.Format("{0:#,##0}", UserInfo.Instance.gas_inc_hour);

			this.transform.Find("FrontPage/UpgradeBar").gameObject.SetActive(true);
			if(UserInfo.Instance.gas_max > 0)
			{
				// Same bar calculation, using gas_updater and gas_max.
				this.transform.Find("FrontPage/UpgradeBar/Fill").localScale = new Vector3((float)UserInfo.Instance.gas_updater.GetCurrentValue()/(float)UserInfo.Instance.gas_max, 1.0f, 1.0f);
				this.transform.Find("FrontPage/UpgradeBar/Amount").GetComponent<UILabel>().text = string.Format("[00d2ff]{0:#,##0}[-] / {1:#,##0}", UserInfo.Instance.gas_updater.GetCurrentValue(), UserInfo.Instance.gas_max);
			}
			else
			{
				this.transform.Find("FrontPage/UpgradeBar/Fill").localScale = Vector3.zero;
				this.transform.Find("FrontPage/UpgradeBar/Amount").GetComponent<UILabel>().text = "0";
			}

			this.transform.Find("FrontPage/TextBg").localPosition = new Vector3(100, -27, 0);
			this.transform.Find("FrontPage/TextBg/DescLabel").GetComponent<UILabel>().text = StringData.GetString(10003);
		}

		// 반물질
		else if(this.resName == "antimatter")
		{
			this.transform.Find("Title").GetComponent<UILabel>().text = "반물질";

			this.transform.Find("UpgradeTime").gameObject.SetActive(true);
			// Antimatter's hourly rate is shown with thousands separators.
			this.transform.Find("UpgradeTime/Amount").GetComponent<UILabel>().text = string.Format("{0:#,##0}", UserInfo.Instance.antimatter_inc_hour);

			this.transform.Find("FrontPage/UpgradeBar").gameObject.SetActive(true);
			if(UserInfo.Instance.antimatter_max > 0)
			{
				// Same bar calculation, using antimatter_updater and antimatter_max.
				this.transform.Find("FrontPage/UpgradeBar/Fill").localScale = new Vector3((float)UserInfo.Instance.antimatter_updater.GetCurrentValue()/(float)UserInfo.Instance.antimatter_max, 1.0f, 1.0f);
				this.transform.Find("FrontPage/UpgradeBar/Amount").GetComponent<UILabel>().text = string.Format("[00d2ff]{0:#,##0}[-] / {1:#,##0}", UserInfo.Instance.antimatter_updater.GetCurrentValue(), UserInfo.Instance.antimatter_max);
			}
			else
			{
				this.transform.Find("FrontPage/UpgradeBar/Fill").localScale = Vector3.zero;
				this.transform.Find("FrontPage/UpgradeBar/Amount").GetComponent<UILabel>().text = "0";
			}

			this.transform.Find("FrontPage/TextBg").localPosition = new Vector3(100, -27, 0);
			this.transform.Find("FrontPage/TextBg/DescLabel").GetComponent<UILabel>().text = StringData.GetString(10004);
		}

		// 스타크레딧
		else if(this.resName == "starcredit")
		{
			this.transform.Find("Title").GetComponent<UILabel>().text = "스타크레딧";

			// Starcredit shows neither the amount row nor the bar, and the next Init for another
			// resource turns them back on.
			this.transform.Find("UpgradeTime").gameObject.SetActive(false);
			this.transform.Find("FrontPage/UpgradeBar").gameObject.SetActive(false);

			this.transform.Find("FrontPage/TextBg").localPosition = new Vector3(100, 45, 0);
			this.transform.Find("FrontPage/TextBg/DescLabel").GetComponent<UILabel>().text = StringData.GetString(10005);
		}
	}

	public void OnClickGoToShop()
	{
		// Leaves the popup by changing to the Shop scene, passing null as ChangeScene's second
		// argument.
		GameManager.Instance.ChangeScene("Shop", null);
	}
}

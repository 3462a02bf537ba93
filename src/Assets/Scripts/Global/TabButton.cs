/*
 * A tab in a group of sibling tabs. Clicking an unselected tab selects it, deselects every other
 * TabButton under the same parent, and sends eventName with eventid to eventReceiver. Selection is
 * shown by disabling the button and restyling the label with NGUI color markup.
 */
using UnityEngine;

public class TabButton : MonoBehaviour
{
	public string labelString = "TabButton";

	public int labelStringId;

	public int selectedFontSize = 18;

	public string selectedFontColor = "ffffff";

	public int unselectedFontSize = 16;

	public string unselectedFontColor = "717171";

	public bool isSelected;

	public GameObject eventReceiver;

	public string eventName = "SelectTabButton";

	public int eventid = 1;

	private UIButton btn;

	private UILabel label;

	/// <summary>
	/// Until Init runs, btn and label are null, so SetSelected only stores the flag and changes no
	/// visuals.
	/// </summary>
	public void Init()
	{
		this.btn = base.GetComponent<UIButton>();
		this.label = base.transform.Find("Label").GetComponent<UILabel>();
		this.SetSelected(this.isSelected);
	}

	public void OnClickTabButton()
	{
		if (!this.isSelected)
		{
			this.SetSelected(true);
			// The search includes inactive tabs and any deeper descendants of the parent, not just
			// direct siblings.
			TabButton[] componentsInChildren = base.transform.parent.GetComponentsInChildren<TabButton>(true);
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				if (this != componentsInChildren[i])
				{
					componentsInChildren[i].SetSelected(false);
				}
			}
			if (this.eventReceiver != null && this.eventName != null)
			{
				this.eventReceiver.SendMessage(this.eventName, this.eventid);
			}
		}
	}

	public void SetSelected(bool _isSelected)
	{
		this.isSelected = _isSelected;
		if (this.btn != null && this.label != null)
		{
			this.btn.isEnabled = !this.isSelected;
			this.label.fontSize = ((!this.isSelected) ? this.unselectedFontSize : this.selectedFontSize);
			// With the defaults, a selected tab reads "[ffffff]TabButton[-]" at size 18.
			this.label.text = "[" + ((!this.isSelected) ? this.unselectedFontColor : this.selectedFontColor) + "]" + this.labelString + "[-]";
		}
	}
}

/*
 * Checks the length of text typed into a UIInput and, when it lies within minLength and maxLength,
 * sends it by SendMessage to a configured receiver method, either on ClickOK or straight from
 * submit when immediateSubmit is set.
 */
using UnityEngine;

public class InputLabel : MonoBehaviour
{
	public UIInput mInput;
	public GameObject submitEventReceiver;
	public string submitEventName;
	public bool immediateSubmit = false;
	public int minLength = 2;
	public int maxLength = 12;
	public bool autoFocusForWindow = true;

	void Awake()
	{
	}

	// Use this for initialization
	void Start ()
	{
		GameManager.Instance.Log("Application.platform : " + Application.platform);
		// In the Windows editor the input is focused at start, unless autoFocusForWindow is off.
		if(Application.platform == RuntimePlatform.WindowsEditor && this.autoFocusForWindow)
		{
			this.mInput.isSelected = true;
		}
	}

	public void OnSubmit()
	{
		GameManager.Instance.Log("InputLabel:OnSubmit");
		if(this.immediateSubmit)
		{
			this.ClickOK();
		}
	}

	public void OnChange()
	{
		GameManager.Instance.Log("InputLabel:OnChange");
	}

	public void ClickOK()
	{
		// IsValidText returns 1 when valid and 0 otherwise, having already shown a two-second
		// message for the failed bound.
		int result = this.IsValidText();
		if(result == 1)
		{
			// Nothing is sent if the receiver or the method name is null.
			if(this.submitEventReceiver != null && this.submitEventName != null)
			{
				this.submitEventReceiver.SendMessage(this.submitEventName, this.mInput.value);
			}
		}
		else
		{
			GameManager.Instance.Log("Invalid text");
		}
	}

	private int IsValidText()
	{
		// Both bounds are inclusive: with the defaults 2 and 12, entries of 2 or 12 characters
		// pass.
		if(this.mInput.value.Length < this.minLength)
		{
			UIManager.Instance.ShowInstantMessage(string.Format("최소 {0}글자 이상이어야 합니다.", this.minLength), 2);
			return 0;
		}
		else if(this.mInput.value.Length > this.maxLength)
		{
			UIManager.Instance.ShowInstantMessage(string.Format("최대 {0}글자 이내여야 합니다.", this.maxLength), 2);
			return 0;
		}

		return 1;
	}
}

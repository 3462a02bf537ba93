/*
 * Base class for modal popups. InitModal registers the modal with the scene and stores the parent.
 * Show and Hide play tween group 1 or group 2 on direct children only. Hide also starts a timer,
 * and when Update sees it expire the modal either shows again (after SetReopen) or destroys
 * itself. Hide followed by SetReopen replays the animation and keeps the object, while OnClose
 * destroys it after hidingTime.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PopupModal : Popup
{
	protected PopupFullscreen parentFullPopup;

	public Transform trBg;
	public Transform trFrame;
	public Transform trContext;

	private float hideTimer = 0;
	private bool reopen = false;
	private bool isShow = false;

	public float hidingTime = 0.2f;

	public void InitModal(PopupFullscreen _parentFullPopup = null)
	{
		SoundManager.Instance.PlayUISound("windows_open");
		UIManager.Instance.sceneBase.AddPopup(this);

		parentFullPopup = _parentFullPopup;
	}

	public override void OnClose()
	{
		Hide();
		UIManager.Instance.sceneBase.RemovePopup(this);
		SoundManager.Instance.PlayUISound("windows_close");
	}

	public bool IsShow()
	{
		return isShow;
	}

	void Update()
	{
		UpdateCallback();

		// A hideTimer of 0 means nothing is pending. Show clears it, so a Show before expiry
		// cancels the pending destroy or reopen.
		if (hideTimer != 0 && hideTimer < Time.time)
		{
			hideTimer = 0;

			if (reopen)
				Show();
			else
				Destroy(gameObject);
		}
	}

	public virtual void UpdateCallback()
	{
	}

	public void Show()
	{
		reopen = false;
		hideTimer = 0;
		isShow = true;

		UITweener[] tweeners = GetComponentsInChildren<UITweener>(true);
		for (int i = 0, cnt = tweeners.Length; i < cnt; i++)
		{
			if (tweeners[i].transform.parent == transform)
			{
				if (tweeners[i].tweenGroup == 1)
				{
					tweeners[i].ResetToBeginning();
					tweeners[i].enabled = true;
				}
				else if (tweeners[i].tweenGroup == 2)
				{
					tweeners[i].enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Must come after Hide. It marks the pending expiry as a reopen and restarts the timer from
	/// now.
	/// </summary>
	public void SetReopen()
	{
		reopen = true;
		hideTimer = Time.time + hidingTime;
	}

	public void Hide()
	{
		isShow = false;
		hideTimer = Time.time + hidingTime;

		UITweener[] tweeners = GetComponentsInChildren<UITweener>(true);
		for (int i = 0, cnt = tweeners.Length; i < cnt; i++)
		{
			if (tweeners[i].transform.parent == transform)
			{
				if (tweeners[i].tweenGroup == 1)
				{
					tweeners[i].enabled = false;
				}
				else if (tweeners[i].tweenGroup == 2)
				{
					tweeners[i].ResetToBeginning();
					tweeners[i].enabled = true;
				}
			}
		}
	}

	public override void NetworkFailCallback()
	{
	}
}

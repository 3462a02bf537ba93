/*
 * Opens or closes a popup by running tweens on its direct children: group 1 tweens play on Show
 * and group 2 tweens on Hide. SetReopen schedules Show after hidingTime, and Update runs that
 * scheduled step once the time passes.
 */
using UnityEngine;

public class PopupShow : MonoBehaviour
{
	public float hidingTime = 0.2f;

	private float hideTimer = 0;
	private bool reopen = false;

	private bool isShow = false;

	public bool IsShow()
	{
		return this.isShow;
	}

	void Update()
	{
		// A hideTimer of 0 means nothing is scheduled.
		if(this.hideTimer != 0)
		{
			if(this.hideTimer < Time.time)
			{
				this.hideTimer = 0;
				if(this.reopen == true)
				{
					this.Show();
				}
				else
				{
					this.gameObject.SetActive(false);
				}
			}
		}
	}
	
	public void Show()
	{
		// Show clears any pending reopen so it does not run a second time.
		this.reopen = false;
		this.hideTimer = 0;

		this.isShow = true;

		// Passing true also collects tweens on inactive children, so hidden parts are reset too.
		UITweener[] tweeners = this.transform.GetComponentsInChildren<UITweener>(true);
		for(int i=0, cnt=tweeners.Length;i<cnt;i++)
		{
			// 직계 자식의 트위너만 해당
			if(tweeners[i].transform.parent == transform)
			{
				// 열기 그룹이면 처음으로 되돌리고 활성화
				if(tweeners[i].tweenGroup == 1)
				{
					// Resetting before enabling makes the tween replay from its start each time.
					tweeners[i].ResetToBeginning();
					tweeners[i].enabled = true;
				}
				// 닫기 그룹이면 비활성화
				else if(tweeners[i].tweenGroup == 2)
				{
					tweeners[i].enabled = false;
				}
			}
		}
	}

	public void SetReopen()
	{
		this.reopen = true;
		this.hideTimer = Time.time + this.hidingTime;
	}

	public void Hide()
	{
		this.isShow = false;

		UITweener[] tweeners = this.transform.GetComponentsInChildren<UITweener>(true);
		for(int i=0, cnt=tweeners.Length;i<cnt;i++)
		{
			// 직계 자식의 트위너만 해당
			if(tweeners[i].transform.parent == transform)
			{
				// 열기 그룹이면 비활성화
				if(tweeners[i].tweenGroup == 1)
				{
					tweeners[i].enabled = false;
				}
				// 닫기 그룹이면 처음으로 되돌리고 활성화
				else if(tweeners[i].tweenGroup == 2)
				{
					tweeners[i].ResetToBeginning();
					tweeners[i].enabled = true;
				}
			}
		}
	}
}

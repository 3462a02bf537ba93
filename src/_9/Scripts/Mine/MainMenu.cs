/*
 * Controls main menu buttons and the scene change. Init hides every child MainMenuButton, and the
 * next Update reactivates them and replays their appear tweens. SetMenuOrder plays their disappear
 * tweens and schedules a scene change 0.55 seconds later, which Update carries out once. Init must
 * run first, since Update and SetMenuOrder both read the button array it fills.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
	MainMenuButton[] mainMenuButtons;

	float aniStartTime;
	bool aniStarted;

	string order;
	float orderStartTime;
	bool orderStarted;

	public void Init()
	{
		this.mainMenuButtons = gameObject.GetComponentsInChildren<MainMenuButton>();

		for(int i=0, cnt=this.mainMenuButtons.Length;i<cnt;i++)
		{
			this.mainMenuButtons[i].gameObject.SetActive(false);
		}

		this.aniStartTime = Time.time;
		this.aniStarted = false;
		this.orderStartTime = 0;
		this.orderStarted = false;
	}

	void Update()
	{
		if(!this.aniStarted)
		{
			// aniStartTime is the Init time, so this fires on the first later frame.
			if(Time.time > this.aniStartTime)
			{
				this.aniStarted = true;

				for(int i=0, cnt=this.mainMenuButtons.Length;i<cnt;i++)
				{
					this.mainMenuButtons[i].gameObject.SetActive(true);

					if(this.mainMenuButtons[i].appearTween)
					{
						this.mainMenuButtons[i].appearTween.ResetToBeginning();
						this.mainMenuButtons[i].appearTween.Play(true);
					}
				}
			}
		}

		if(!this.orderStarted)
		{
			// An orderStartTime of 0 means no order was given; orderStarted keeps the scene change
			// from firing twice.
			if(this.orderStartTime != 0 && Time.time > this.orderStartTime)
			{
				this.orderStarted = true;

				if(this.order != null)
				{
					GameManager.Instance.ChangeScene(this.order, null);
				}
			}
		}
	}

	public void SetMenuOrder(string _order)
	{
		this.order = _order;

		// 애니메이션과 페이드 시간 고려
		this.orderStartTime = Time.time + 0.4f + 0.15f;

		for(int i=0, cnt=this.mainMenuButtons.Length;i<cnt;i++)
		{
			if(this.mainMenuButtons[i].disappearTween)
			{
				this.mainMenuButtons[i].disappearTween.ResetToBeginning();
				this.mainMenuButtons[i].disappearTween.Play(true);
			}
		}
	}
}

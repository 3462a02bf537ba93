/*
 * Base for full-screen popups. InitPopup registers the popup with the scene and clears
 * network_waiting, and OnClose hides it and unregisters it. Show and Hide run the tweens on direct
 * children by group: Show plays group 1, and Hide plays group 2 and schedules destruction after
 * hidingTime unless retainActive is set. Update calls UpdateCallback each frame for subclass
 * timers. Network failures clear the waiting flag shared with subclasses.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class PopupFullscreen : Popup
{
	public Transform trBg;
	public Transform trFrame;
	public Transform trContext;

	public TopResourceBar topResourceBar;
    /// <summary>
    /// When true, the object survives the end of the hide timer instead of being destroyed.
    /// </summary>
    public bool retainActive = false;

    /// <summary>
    /// Seconds between Hide and destruction, giving the hide tweens time to play.
    /// </summary>
    public float hidingTime = 0.2f;
    /// <summary>
    /// Time at which a pending hide finishes; 0 means none is pending.
    /// </summary>
    float hideTimer = 0f;

    bool isShow = false;

    /// <summary>
    /// Set by subclasses while a request is pending; cleared by InitPopup and NetworkFailCallback.
    /// </summary>
    protected bool network_waiting = false;

    public void InitPopup()
	{
        SoundManager.Instance.PlayUISound("windows_open");

        // Registers this popup with the scene; OnClose removes it again.
        UIManager.Instance.sceneBase.AddPopup(this);
        network_waiting = false;
    }

    public override void OnClose()
    {
        // Hide starts the hide tweens and the destruction timer before the popup is unregistered.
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

        // For example, Hide at time 10.0 with hidingTime 0.2 destroys the object on the first
        // frame after 10.2.
        if (hideTimer != 0f && hideTimer < Time.time)
        {
            hideTimer = 0f;

            if(!retainActive)
                Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Called every frame before the hide timer check; the base version does nothing.
    /// </summary>
    public virtual void UpdateCallback() { }

    public void Show()
    {
        // Cancels a pending hide, so calling Show during the hide window keeps the object alive.
        hideTimer = 0f;

        isShow = true;

        UITweener[] tweeners = transform.GetComponentsInChildren<UITweener>(true);
        for (int i = 0, max = tweeners.Length; i < max; i++)
        {
            // Only tweeners on direct children are driven, including inactive ones.
            if (tweeners[i].transform.parent == transform)
            {
                // Group 1 holds the show tweens, restarted from the beginning; group 2 holds the
                // hide tweens, stopped.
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
    
    public void Hide()
    {
        isShow = false;

        // Schedules the end of the hide hidingTime seconds from now; Update then destroys or keeps
        // the object.
        hideTimer = Time.time + hidingTime;

        UITweener[] tweeners = transform.GetComponentsInChildren<UITweener>(true);
        for (int i = 0, max = tweeners.Length; i < max; i++)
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
        // Clears the flag so the user can send a request again after a failure.
        network_waiting = false;
    }
    
    public override void RefreshStarCredit()
    {
        // Top 바 초기화
        if (topResourceBar != null)
        {
            topResourceBar.Init();
        }
    }
}

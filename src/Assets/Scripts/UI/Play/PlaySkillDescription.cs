/*
 * Shows a coloured message. When given a duration, it keeps the message fully opaque for that
 * long, fades it out over one more second, then deactivates its own gameObject.
 */
using UnityEngine;

using SimpleJSON;

public class PlaySkillDescription : MonoBehaviour 
{
	public UILabel label;
	
	private float showTime;
	private float showDuration;
	private string message;
	
	// Use this for initialization
	public void Init(string _message, float _showDuration = 0) 
	{
		// A duration of 0, the default, makes Update leave the label fully visible indefinitely.
		showTime = Time.time;
		showDuration = _showDuration;
		message = _message;
		
		if(label != null)
		{
			label.text = string.Format("{0}{1}{2}", "[aad7c0]", message, "[-]");
			label.alpha = 1.0f;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(showDuration != 0 && label != null)
		{
			if(showTime + showDuration > Time.time) label.alpha = 1.0f;
			else if(showTime + showDuration + 1.0f > Time.time)
			{
				// Alpha equals the seconds left in the one-second fade. With a duration of 2,
				// alpha is 0.75 at 2.25 s after Init.
				float dur = (showTime + showDuration + 1.0f) - Time.time;
				label.alpha = dur;
			}
			else 
			{
				showTime = 0;
				gameObject.SetActive(false);
			}
		}
	}
}

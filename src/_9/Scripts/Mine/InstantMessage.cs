/*
 * Shows one transient message at a time. ShowMessage leaves only the newest entry in the queue,
 * and Update stamps its start time when first seen. The entry stays fully opaque for 75% of its
 * lifetime and fades over the last 25%, then is removed, after which the label stays transparent.
 */
using System.Collections.Generic;
using UnityEngine;

public class InstantMessage : MonoBehaviour
{
	public UILabel msgLabel;

	public class InstantMessageData
	{
		public string message;
		public int lifetime;
		public float starttime;
		public float endtime;
	}

	/// <summary>
	/// Static, so every InstantMessage component shares this one queue.
	/// </summary>
	private static List<InstantMessageData> _instantMessages = new List<InstantMessageData>();

	// Use this for initialization
	void Start ()
	{
	}

	void Update()
	{
		if(_instantMessages.Count > 0)
		{
			InstantMessageData data = _instantMessages[0];

			// 아직 표시되지 않은 메세지면
			if(data.starttime == 0)
			{
				data.starttime = Time.time;
				data.endtime = Time.time + data.lifetime;

				// 해당메세지를 표시시키고
				if(this.msgLabel != null)
				{
					this.msgLabel.text = data.message;
				}
			}

			if(data.endtime < Time.time)
			{
				_instantMessages.RemoveAt(0);
			}
			else if(data.endtime > data.starttime)
			{
				// Example: with a 4-second lifetime, 3.5 seconds in gives a ratio of 0.875 and
				// alpha 1 - 0.125/0.25 = 0.5.
				float alpharatio = (Time.time - data.starttime)/(data.endtime - data.starttime);
				if(this.msgLabel != null)
				{
					if(alpharatio < 0.75f)
					{
						this.msgLabel.alpha = 1;
					}
					else
					{
						this.msgLabel.alpha = 1 - (alpharatio - 0.75f)/0.25f;
					}
				}
			}
		}
		else if(this.msgLabel != null)
		{
			// 메세지가 없으면 투명하게 해준다
			this.msgLabel.alpha = 0;
		}
	}

	/// <summary>
	/// 즉석메세지 표시
	/// </summary>
	public void ShowMessage(string message, int lifetime = 5)
	{
		GameManager.Instance.Log("ShowInstantMessage : " + message);

		// Clearing first makes a new message replace one still on screen instead of waiting behind
		// it.
		_instantMessages.Clear();

		InstantMessageData data = new InstantMessageData();
		data.message = message;
		data.lifetime = lifetime;
		// A starttime of 0 marks the entry as not yet shown, which is what makes Update start its
		// timer.
		data.starttime = 0;
		data.endtime = 0;

		_instantMessages.Add(data);
	}
}

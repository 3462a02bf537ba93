/*
 * Sends the "timeover" tutorial event once, after the delay given to Init. Before Init, timerTime
 * is 0, so it fires almost at once.
 */
using UnityEngine;

public class TutorialTimer : MonoBehaviour
{
	public float timerTime;

	private bool called;

	public void Init(float _time)
	{
		this.timerTime = Time.time + _time;
		this.called = false;
	}

	private void Update()
	{
		if (!this.called && this.timerTime < Time.time)
		{
			this.called = true;
			UIManager.Instance.sceneBase.SetTutorialEvent("timeover", null, 0);
		}
	}
}

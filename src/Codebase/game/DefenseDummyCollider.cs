/*
 * On click, releases the defense screen's focus and plays a UI sound.
 */
using UnityEngine;

public class DefenseDummyCollider : MonoBehaviour {
	public GameObject space;
	
	public void OnClick()
	{
		UIManager.Instance.uiRoot.GetComponent<DefenseScript>().ReleaseFocus();
		SoundManager.Instance.PlayUISound("일반 취소 효과음");
	}
}

/*
 * On start, registers this object under tagName with the current scene's tutorial tags.
 */
using UnityEngine;

public class TutorialTag : MonoBehaviour
{
	public string tagName;

	private void Start()
	{
		if (UIManager.SafeInstance != null)
		{
			UIManager.SafeInstance.sceneBase.AddTutorialTag(this.tagName, base.gameObject);
		}
	}
}

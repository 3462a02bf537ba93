using UnityEngine;

/// <summary>
/// Holds PlayScript and skill-description references; Update does no per-frame work.
/// </summary>
public class PlaySlideIndicator : MonoBehaviour 
{
	PlayScript playScript;
	PlaySkillDescription playSkillDescription;

	bool initialized = false;
	Vector3 startPos = new Vector3();
	
	// Update is called once per frame
	void Update () 
	{
	}
}

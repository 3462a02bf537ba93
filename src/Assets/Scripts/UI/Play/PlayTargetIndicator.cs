using UnityEngine;

/// <summary>
/// Holds PlayScript and skill-description references; Update does no per-frame work.
/// </summary>
public class PlayTargetIndicator : MonoBehaviour 
{
	PlayScript playScript;
	PlaySkillDescription playSkillDescription;

	// Update is called once per frame
	void Update () 
	{
	}
}

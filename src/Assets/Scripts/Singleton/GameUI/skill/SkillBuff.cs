/*
 * Empty base MonoBehaviour shared by the skill buff components.
 */
using UnityEngine;

public class SkillBuff : MonoBehaviour {
}

/*
 * Empty base MonoBehaviour shared by the skill effect components.
 */
using UnityEngine;

public class SkillEffect : MonoBehaviour {
}

/*
 * Flips the target's own active flag on click; does nothing when no target is set.
 */
using UnityEngine;

public class ToggleBtn : MonoBehaviour
{
    public GameObject toggleTarget;

    public void OnClick()
    {
        if (toggleTarget != null) {
            toggleTarget.SetActive(!toggleTarget.activeSelf);
        }
    }
}

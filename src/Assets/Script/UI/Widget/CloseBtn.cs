/*
 * Deactivates the assigned target on click; does nothing when no target is set.
 */
using UnityEngine;

public class CloseBtn : MonoBehaviour
{
    public GameObject closeTarget;

    public void OnClick()
    {
        if (closeTarget != null) {
            closeTarget.SetActive(false);
        }
    }
}

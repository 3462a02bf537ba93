/*
 * Clicking this collider destroys the explore stage popup, but only when it exists and is active
 * in the hierarchy.
 */
using UnityEngine;

public class ExploreDummyCollider : MonoBehaviour
{
    public PopupExplore popupExplore;

    public void OnClick()
    {
        GameObject goExploreStagePopup = UIManager.Instance.GetInstantPanelPopup("UI", "ExploreStagePopup", false);
        if (goExploreStagePopup != null && goExploreStagePopup.activeInHierarchy == true)
        {
            Destroy(goExploreStagePopup);
        }
    }
}

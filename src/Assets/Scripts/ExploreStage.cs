/*
 * Represents one stage marker on an explore map. Init picks the marker sprite from the player's
 * saved progress and decides whether the stage can be opened. OnClick always scrolls the map to
 * the marker and opens the stage popup only for loaded stages. Focus springs the enclosing clipped
 * scroll panel toward the marker, clamped to the scroll bounds.
 */
using UnityEngine;

public class ExploreStage : MonoBehaviour
{
    PopupExploreSpace popupExploreSpace;
    public int exploreid;
    public int stageid;
    public UISprite spBg;
    public UILabel lbLabel;

	/// <summary>
	/// True when the stage has progress data and its popup may be opened.
	/// </summary>
	bool stage_loaded;
	string exploretype = string.Empty;

	public void Init(PopupExploreSpace _popupExploreSpace, int _exploreid)
	{
		popupExploreSpace = _popupExploreSpace;
		exploreid = _exploreid;
		lbLabel.text = string.Format("{0:00}", stageid);

		stage_loaded = false;

		if (GameManager.Instance.exploreInfos.ContainsKey(exploreid) == true)
		{
			ExploreInfo exploreInfo = GameManager.Instance.exploreInfos[exploreid];
			int stage_count = exploreInfo.exploreStageInfos.Count;

            exploretype = exploreInfo.exploretype;
            // Empire stages are looked up under the key exploreid + stageid, e.g. explore 100
            // stage 3 uses 103. A cleared record gets one sprite and any other record another;
            // with no record the stage stays locked.
            if (exploretype == "empire")
            {
                if (GenericSingleton<UserInfo>.Instance.empireExploresData.ContainsKey(exploreid + stageid) == true)
                {
                    UserEmpireExploreData empireExploreData = GenericSingleton<UserInfo>.Instance.empireExploresData[exploreid + stageid];

                    if (empireExploreData.is_cleared == 1)
                    {
                        spBg.spriteName = "explore_stage2";
                    }
                    else
                    {
                        spBg.spriteName = "explore_stage3";
                    }
                    stage_loaded = true;
                }
                else
                {
                    spBg.spriteName = "explore_stage1";
                    stage_loaded = false;
                }
            }
            else
            {
                // For other explores, if this explore has no progress entry, the sprite is left as
                // it was and the stage stays unloaded.
                if (GenericSingleton<UserInfo>.Instance.exploresData.ContainsKey(exploreid) == true)
                {
                    // The next playable stage is one past the last cleared, capped at the stage
                    // count: 4 cleared of 10 gives 5, and 10 of 10 stays 10. That stage takes the
                    // map focus.
                    int max_stageid = GenericSingleton<UserInfo>.Instance.exploresData[exploreid].cleared_stageid + 1;
                    if (max_stageid > stage_count)
                    {
                        max_stageid = stage_count;
                    }
                    if (stageid == max_stageid)
                    {
                        popupExploreSpace.SetFocusStage(stageid);
                        Focus(4f);
                    }

                    // Stages up to the cleared one show as cleared, the next playable one as
                    // current and later ones as locked. Every stage of a known explore can still
                    // be opened.
                    if (stageid <= GenericSingleton<UserInfo>.Instance.exploresData[exploreid].cleared_stageid)
                    {
                        spBg.spriteName = "explore_stage2";
                    }
                    else if (stageid == max_stageid)
                    {
                        spBg.spriteName = "explore_stage3";
                    }
                    else
                    {
                        spBg.spriteName = "explore_stage1";
                    }

                    stage_loaded = true;
                }
            }
        }
    }

    public void OnClick()
    {
        // Focus happens on every click, whether or not the stage is loaded.
        popupExploreSpace.SetFocusStage(stageid);
        Focus(4f);

        if (stage_loaded == true)
        {
            GameObject goExploreStagePopup = UIManager.Instance.GetInstantPanelPopup("UI", "ExploreStagePopup");
            if (goExploreStagePopup != null)
            {
                goExploreStagePopup.SetActive(true);
                goExploreStagePopup.GetComponent<ExploreStagePopup>().Init(exploreid, stageid);
            }
        }
    }

    public void Focus(float _spring_strength = 6f)
    {
        // The view is aimed at a point 300 units right of the marker.
        Vector3 target = transform.localPosition;
        target.x += 300;

        // Expects the marker's grandparent to be a UIPanel that also carries a UIScrollView.
        UIPanel panel = transform.parent.parent.GetComponent<UIPanel>();
        if (panel != null)
        {
            Vector3 worldpos = panel.transform.localToWorldMatrix.MultiplyPoint3x4(target);
            UIScrollView sv = panel.GetComponent<UIScrollView>();
            // Panel position that would bring that world point to the panel's origin.
            Vector3 after = -panel.cachedTransform.InverseTransformPoint(worldpos);
            Bounds b = sv.bounds;
            Vector3 vector = after - panel.cachedTransform.localPosition;
            // The scroll bounds are shifted by the same move, and the panel's constrain offset is
            // added so the content does not scroll past its edges.
            Vector3 vector2 = panel.CalculateConstrainOffset(b.min + vector, b.max + vector);
            after += vector2;
            // Axes the scroll view cannot move keep the panel's current position.
            if (!sv.canMoveHorizontally)
            {
                after.x = panel.cachedTransform.localPosition.x;
            }
            if (!sv.canMoveVertically)
            {
                after.y = panel.cachedTransform.localPosition.y;
            }
            SpringPanel.Begin(panel.cachedGameObject, after, _spring_strength);

            // A strength of 0 means jump: the spring target is applied to both position and clip
            // offset at once instead of waiting for the spring.
            if (_spring_strength == 0f)
            {
                SpringPanel component = panel.GetComponent<SpringPanel>();
                if (component == null)
                {
                    component = panel.gameObject.AddComponent<SpringPanel>();
                }
                panel.transform.localPosition = component.target;
                panel.clipOffset = new Vector2(-component.target.x, -component.target.y);
            }
        }
    }
}

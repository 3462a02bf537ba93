/*
 * Builds the scrolling space scene for one explore id: a planets background and a stage set, both
 * instanced by name from the id, plus star-dust layers created once. Every scroll-relative layer
 * is linked to the sibling ScrollSpace panel. Init keeps the existing objects when the same id is
 * opened again and destroys them when the id changes. It then initialises each stage.
 * SetFocusStage moves a single shared selector marker onto a chosen stage.
 */
using UnityEngine;
using SimpleJSON;

public class PopupExploreSpace : MonoBehaviour {
    /// <summary>
    /// 0 until the first Init; afterwards it is the id whose objects currently exist.
    /// </summary>
    int exploreid;

    GameObject objPlanets;
    GameObject objStages;

    GameObject objStageSelector;

    /// <summary>
    /// Keeps the star-dust layers from being created again on later Init calls.
    /// </summary>
    bool starDustCreated = false;

	public void Init(int _exploreid)
    {
        // 생성된 스테이지가 다른 카테고리라면 해당 스테이지를 파괴하고 다시 만든다.

        if (exploreid > 0) {
            // Opening the same id keeps the existing planets and stages; a different id replaces
            // them.
            if (exploreid != _exploreid)
            {
                // 스테이지 배경 / 스테이지들 파괴.
                if (objPlanets != null)
                {
                    Destroy(objPlanets);
                    objPlanets = null;
                }

                if (objStages != null)
                {
                    Destroy(objStages);
                    objStages = null;
                }

                exploreid = _exploreid;
            }
        }
        else{
            // 스테이지 배경 / 스테이지들 파괴.
            if (objPlanets != null)
            {
                Destroy(objPlanets);
                objPlanets = null;
            }

            if (objStages != null)
            {
                Destroy(objStages);
                objStages = null;
            }

            // First call: any leftover objects are cleared and the id is taken as given.
            exploreid = _exploreid;
        }


        // 스테이지 배경 / 스테이지들 생성(이미 생성된 것은 재활용한다.)
        if (exploreid > 0)
        {
            if (objPlanets == null)
            {
                // Prefab names end with the id, so id 3 loads "ExplorePlanets3" and
                // "ExploreStages3".
                objPlanets = ResourceManager.Instance.CreateObject("Explore", "ExplorePlanets" + exploreid, this.gameObject, false);
            }
            if (objStages == null)
            {
                // Stages go under the sibling ScrollSpace object, not under this object.
                objStages = ResourceManager.Instance.CreateObject("UI", "ExploreStages" + exploreid, this.transform.parent.Find("ScrollSpace").gameObject, false);
            }
        }

        // 스테이지 선택 포인터 비활성화
        if (objStageSelector != null)
        {
            // Hides the marker so a selection from the previous stage set does not stay on screen.
            objStageSelector.SetActive(false);
        }

        // 배경 UI별 스크롤 상대 설정 - 생성 후에 해줘야 에러 나지 않음!
        if (!starDustCreated)
        {
            starDustCreated = true;

            ResourceManager.Instance.CreateObject("StarDusts", "ExploreSpaceDust01", this.gameObject, false);
            ResourceManager.Instance.CreateObject("StarDusts", "ExploreSpaceDust02", this.gameObject, false);
            ResourceManager.Instance.CreateObject("StarDusts", "ExploreSpaceDust03", this.gameObject, false);
            ResourceManager.Instance.CreateObject("StarDusts", "ExploreSpaceStar01", this.gameObject, false);
            ResourceManager.Instance.CreateObject("StarDusts", "ExploreSpaceStar02", this.gameObject, false);
            ResourceManager.Instance.CreateObject("StarDusts", "ExploreSpaceStar03", this.gameObject, false);
            ResourceManager.Instance.CreateObject("StarDusts", "ExploreSpaceStar04", this.gameObject, false);
        }


        // Runs after all objects are created, so new planets and dust layers get the panel too.
        // Only active children are found.
        UIPanel scrollPanel = this.transform.parent.Find("ScrollSpace").GetComponent<UIPanel>();

        ScrollRelative[] scrollRelatives = this.GetComponentsInChildren<ScrollRelative>();
        for (int i = 0, max = scrollRelatives.Length; i < max; i++) {
            scrollRelatives[i].scrollViewPanel = scrollPanel;
        }

        // 스테이지 초기화.
        if (objStages != null)
        {
            // Each stage gets this view and the current id.
            ExploreStage[] stages = objStages.GetComponentsInChildren<ExploreStage>();
            for (int i = 0, max = stages.Length; i < max; i++)
            {
                stages[i].Init(this, exploreid);
            }
        }
    }

    public void SetFocusStage(int stageid)
    {

        // 현재 선택한 스테이지 포인터 생성(전체에서 한번만 생성되야 한다.)
        if (objStageSelector == null)
        {
            // The marker is created once and moved between stages afterwards.
            objStageSelector = ResourceManager.Instance.CreateObject("UI", "ExploreStageSelector", this.transform.parent.Find("ScrollSpace").gameObject, false);
        }


        if (objStageSelector != null && objStages != null)
        {
            ExploreStage[] stages = objStages.GetComponentsInChildren<ExploreStage>();
            for (int i = 0, max = stages.Length; i < max; i++)
            {
                // The first stage with a matching id wins. If none matches, the marker keeps its
                // previous position and visibility.
                if (stages[i].stageid == stageid)
                {
                    // Copies the stage's local position directly onto the marker.
                    objStageSelector.transform.localPosition = stages[i].transform.localPosition;
                    objStageSelector.SetActive(true);
                    break;
                }
            }
        }
    }
}

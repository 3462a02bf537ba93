/*
 * Scene start that waits for the adjutant skillcard bundle to load, then activates and initializes
 * the adjutant selection popup; if the popup can't be obtained, nothing is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SelectAdjutantScript : SceneBase
{
    protected override void OnStart()
    {
        StartCoroutine(LoadbundleData());
    }

    IEnumerator LoadbundleData()
    {
        yield return StartCoroutine(ResourceManager.Instance.CoLoadBundleFile("adjutantskillcard"));
        GameObject objSelectAdjutantPopup = UIManager.Instance.GetInstantPanelPopup("UI", "SelectAdjutantPopup", true);
        if (objSelectAdjutantPopup != null)
        {
            objSelectAdjutantPopup.SetActive(true);
            objSelectAdjutantPopup.GetComponent<SelectAdjutantPopup>().Init();
        }
    }
}

/*
 * Sets up the home space background. On the first Init it adds seven star-dust and star layers as
 * children. On every Init it links their ScrollRelative scripts to the sibling ScrollSpace panel
 * and their ZoomRelative scripts to the parent's TouchZoom.
 */
using UnityEngine;

public class SpaceBg : MonoBehaviour
{
	private bool starDustCreated = false;
	
	public void Init()
	{
		// The flag stops repeated Init calls from adding the layers again, while the linking below
		// still runs each time.
		if (!starDustCreated)
		{
			starDustCreated = true;
			
			// Star dust create
			ResourceManager.Instance.CreateObject("StarDusts", "SpaceBgDust01", gameObject, false);
			ResourceManager.Instance.CreateObject("StarDusts", "SpaceBgDust02", gameObject, false);
			ResourceManager.Instance.CreateObject("StarDusts", "SpaceBgDust03", gameObject, false);
			ResourceManager.Instance.CreateObject("StarDusts", "SpaceBgStar01", gameObject, false);
			ResourceManager.Instance.CreateObject("StarDusts", "SpaceBgStar02", gameObject, false);
			ResourceManager.Instance.CreateObject("StarDusts", "SpaceBgStar03", gameObject, false);
			ResourceManager.Instance.CreateObject("StarDusts", "SpaceBgStar04", gameObject, false);
		}
		
		UIPanel scrollSpacePanel = transform.parent.Find("ScrollSpace").GetComponent<UIPanel>();
		TouchZoom touchZoom = transform.parent.GetComponent<TouchZoom>();
		ScrollRelative[] scripts = GetComponentsInChildren<ScrollRelative>();
		for (int i = 0, cnt = scripts.Length; i < cnt; i++)
		{
			scripts[i].scrollViewPanel = scrollSpacePanel;
		}
		ZoomRelative[] scripts2 = GetComponentsInChildren<ZoomRelative>();
		for (int i = 0, cnt = scripts2.Length; i < cnt; i++)
		{
			scripts2[i].touchZoom = touchZoom;
		}
	}
}

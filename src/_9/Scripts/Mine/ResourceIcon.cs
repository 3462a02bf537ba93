/*
 * Shows either the normal or the gray sprite for a resource id, activating one object and hiding
 * the other; the gray sprite name ends in "-2".
 */
using UnityEngine;

public class ResourceIcon : MonoBehaviour
{
	public UISprite spNormal;
	public UISprite spGray;

	public void SetIcon(int iconId, bool gray)
	{
		if(gray)
		{
			this.spNormal.gameObject.SetActive(false);
			this.spGray.gameObject.SetActive(true);

			this.spGray.spriteName = "icon_resoure" + iconId + "-2";
		}
		else
		{
			this.spNormal.gameObject.SetActive(true);
			this.spGray.gameObject.SetActive(false);

			this.spNormal.spriteName = "icon_resoure" + iconId;
		}
	}
}

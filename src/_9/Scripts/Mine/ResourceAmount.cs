/*
 * Picks a resource icon sprite by type, adding "-2" for the gray variant, and shows the amount
 * with thousands separators inside the given color tag.
 */
using UnityEngine;

public class ResourceAmount : MonoBehaviour
{
	public UILabel lbAmount;
	public UISprite spIcon;

	public void Init(string iconType, bool grayIcon, int amount,
	                 string amountColor)
	{
		string gray = string.Empty;
		if(grayIcon)
		{
			gray = "-2";
		}

		// Any other type leaves the sprite unchanged.
		if(iconType == "crystal")
		{						
			spIcon.spriteName = "icon_resoure2" + gray;
		}
		else if(iconType == "gas")
		{			
			spIcon.spriteName = "icon_resoure3" + gray;
		}
		else if(iconType == "antimatter")
		{
			spIcon.spriteName = "icon_resoure4" + gray;
		}

		// Example: 12345 with color "ff0000" gives "[ff0000]12,345[-]".
		this.lbAmount.text = string.Format("[{1}]{0:#,##0}[-]", amount, amountColor);
	}
}

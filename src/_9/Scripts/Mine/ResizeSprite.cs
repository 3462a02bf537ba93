/*
 * Each frame sets the sprite's width to baseSize plus the child label's width, so it follows the
 * label's text.
 */
using UnityEngine;

public class ResizeSprite : MonoBehaviour
{
	public UISprite sprite;
	public UILabel childLabel;
	public int baseSize;

	void Start()
	{
	}

	void Update()
	{
		if(this.sprite != null && this.childLabel != null)
		{
			this.sprite.width = this.baseSize + this.childLabel.width;
		}
	}
}

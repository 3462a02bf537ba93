/*
 * Picks a debris sprite by size, with one of three variants chosen from its grid position.
 */
using UnityEngine;

public class SpriteUnitDebris : SpriteUnit 
{	
	// 우주 쓰레기	
	public UISprite spBody;	
	
	public void Init(int _size, int _x, int _y)
	{		
		// Integer division groups positions in runs of ten. Size 2 at x=14, y=13 gives 27/10 = 2,
		// then 2 % 3 + 1 = 3, so the sprite is "debri_23".
		spBody.spriteName = string.Format("debri_{0}{1}", _size, Mathf.Abs(_x + _y) / 10 % 3 + 1);
		spBody.MakePixelPerfect();
	}
}

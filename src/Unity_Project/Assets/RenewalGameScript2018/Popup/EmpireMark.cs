/*
 * Draws an empire mark from EmpireMarkAtlas as two sprites: a shape, and a pattern whose sprite
 * name depends on both shape and pattern numbers. Each is tinted with its own color, and both are
 * hidden unless both numbers are positive.
 */
using UnityEngine;

// 제국 마크: 도형(shape) 위에 문양(pattern)을 겹쳐 각각의 색으로 칠한다. 색은 0xRRGGBB 정수.
public class EmpireMark : MonoBehaviour
{
	public UISprite spShape;
	public UISprite spPattern;

	public void Init(int _mark_shape, int _mark_shape_color, int _mark_pattern, int _mark_pattern_color)
	{
		// 마크가 없으면(제국 없음) 비워둔다
		bool hasMark = (_mark_shape > 0 && _mark_pattern > 0);

		if (spShape != null)
		{
			spShape.gameObject.SetActive(hasMark);
			if (hasMark)
			{
				ResourceManager.Instance.SetSpriteAtlas("EmpireMarkAtlas", spShape);
				spShape.spriteName = string.Format("mark_shape_{0}", _mark_shape);
				spShape.color = ToColor(_mark_shape_color);
			}
		}

		if (spPattern != null)
		{
			spPattern.gameObject.SetActive(hasMark);
			if (hasMark)
			{
				ResourceManager.Instance.SetSpriteAtlas("EmpireMarkAtlas", spPattern);
				spPattern.spriteName = string.Format("mark_pattern_{0}_{1}", _mark_shape, _mark_pattern);
				spPattern.color = ToColor(_mark_pattern_color);
			}
		}
	}

	static Color ToColor(int _rgb)
	{
		// The top byte is ignored and alpha is always 255, so 0xFF8000 gives (255, 128, 0).
		return new Color32((byte)((_rgb >> 16) & 0xff), (byte)((_rgb >> 8) & 0xff), (byte)(_rgb & 0xff), 255);
	}
}

// Stand-in for NGUI's widgets (UIRect, UIWidget, UIBasicSprite, UISprite, UILabel) and atlases (UIAtlas, UISpriteData),
// written for this project's callers: each holds its values (text, sprite name, atlas, color, alpha, depth, size),
// nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public GameObject cachedGameObject { get { return gameObject; } }
	public Transform cachedTransform { get { return transform; } }
}

public class UIWidget : UIRect
{
	private Color mColor = Color.white;
	private int mDepth;
	private int mWidth = 100;
	private int mHeight = 100;

	public Color color { get { return mColor; } set { mColor = value; } }

	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}

	public int depth { get { return mDepth; } set { mDepth = value; } }
	public int width { get { return mWidth; } set { mWidth = value < 2 ? 2 : value; } }
	public int height { get { return mHeight; } set { mHeight = value < 2 ? 2 : value; } }

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}
}

public abstract class UIBasicSprite : UIWidget
{
	private float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = value < 0f ? 0f : (value > 1f ? 1f : value); }
	}
}

public class UISprite : UIBasicSprite
{
	private UIAtlas mAtlas;
	private string mSpriteName = "";

	// Like a prefab's sprite, it has no atlas until one is assigned.
	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; } }

	// Takes the size of the sprite's entry in its atlas, when the atlas knows the sprite.
	public void MakePixelPerfect()
	{
		UISpriteData data = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
		if (data != null)
			SetDimensions(data.width + data.paddingLeft + data.paddingRight, data.height + data.paddingTop + data.paddingBottom);
	}
}

public class UILabel : UIWidget
{
	private string mText = "";
	private int mFontSize = 16;
	private Color mGradientTop = Color.white;
	private Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f, 1f);
	private Color mEffectColor = new Color(0f, 0f, 0f, 1f);

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public int fontSize { get { return mFontSize; } set { mFontSize = value; } }
	public Color gradientTop { get { return mGradientTop; } set { mGradientTop = value; } }
	public Color gradientBottom { get { return mGradientBottom; } set { mGradientBottom = value; } }
	public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }
}

public class UISpriteData
{
	public string name = "Sprite";
	public int x;
	public int y;
	public int width;
	public int height;
	public int paddingLeft;
	public int paddingRight;
	public int paddingTop;
	public int paddingBottom;
}

public class UIAtlas : MonoBehaviour
{
	// The sprites this atlas knows; the stand-in's atlases start empty.
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		for (int i = 0; i < spriteList.Count; i++)
		{
			if (spriteList[i] != null && spriteList[i].name == name) return spriteList[i];
		}
		return null;
	}
}

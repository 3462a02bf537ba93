// Stand-in for NGUI's UIButtonColor, UIButton and UIInput, written for this project's callers: a button holds its
// colors, sprite names and enabled state (its normal sprite shows on the UISprite beside it); an input holds its
// text and selection. Nothing is drawn.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	private Color mDefaultColor = Color.white;

	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);

	public Color defaultColor
	{
		get { return mDefaultColor; }
		set
		{
			mDefaultColor = value;
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) w.color = value;
		}
	}
}

public class UIButton : UIButtonColor
{
	private string mNormalSprite;
	private bool mIsEnabled = true;

	public string hoverSprite;
	public string pressedSprite;

	// The sprite the button shows when idle; setting it shows it on the button's own UISprite.
	public string normalSprite
	{
		get { return mNormalSprite; }
		set
		{
			mNormalSprite = value;
			UISprite sp = GetComponent<UISprite>();
			if (sp != null && !string.IsNullOrEmpty(value)) sp.spriteName = value;
		}
	}

	// Whether the button takes taps.
	public bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set { mIsEnabled = value; }
	}
}

public class UIInput : MonoBehaviour
{
	private string mValue = "";
	private bool mSelected;

	// the label that shows the typed text
	public UILabel label;

	public string value { get { return mValue; } set { mValue = value ?? ""; if (label != null) label.text = mValue; } }
	public bool isSelected { get { return mSelected; } set { mSelected = value; } }
}

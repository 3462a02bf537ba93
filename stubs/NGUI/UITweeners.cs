// Stand-in for NGUI's tweens (UITweener, TweenPosition, TweenAlpha), written for this project's callers: a tween
// holds its group; Play enables it, ResetToBeginning has nothing to rewind. Nothing is animated.
using UnityEngine;

// Not abstract here, so that a prefab field typed UITweener can be given one.
public class UITweener : MonoBehaviour
{
	public int tweenGroup = 0;

	public void Play(bool forward)
	{
		enabled = true;
	}

	public void ResetToBeginning()
	{
	}
}

public class TweenPosition : UITweener
{
}

public class TweenAlpha : UITweener
{
}

/*
 * Applies depth offsets and colour to the UISprite on the same object. The sprite and its starting
 * depth are cached on first use, so every offset is relative to the starting depth.
 */
using UnityEngine;

public class SpriteDepthMod : MonoBehaviour {

    private UISprite sp = null;
    private int baseDepth = 0;

    public SpriteDepthMod() : base() {
    }

    public void Init() {
        if (sp == null) {
            sp = GetComponent<UISprite>();
            // baseDepth is captured only once, so repeated SetDepth calls replace the offset
            // rather than adding to it.
            baseDepth = sp.depth;
        }
    }

    public void SetDepth(int depth) {
        Init();
        if (sp != null) {
            sp.depth = baseDepth + depth;
        }
    }

    public void SetColor(float _r, float _g, float _b, float _a) {
        Init();
        if (sp != null) {
            sp.color = new Color(_r, _g, _b, _a);
        }

        TweenAlpha[] tweenAlphas = GetComponentsInChildren<TweenAlpha>(true);
        // Alpha tweens below this object are enabled only when the alpha is exactly 1.0 and are
        // disabled for any fade.
        if (_a == 1.0f) {
            for (int i = 0, imax = tweenAlphas.Length; i < imax; i++) {
                tweenAlphas[i].enabled = true;
            }
        } else {
            for (int i = 0, imax = tweenAlphas.Length; i < imax; i++) {
                tweenAlphas[i].enabled = false;
            }
        }
    }
}

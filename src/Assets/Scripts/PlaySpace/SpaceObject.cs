/*
 * Base behaviour for objects in the play space that fade for stealth and tint for blink or alert
 * states. Callers set a target stealth state or colour state. UpdateStealthAlpha then works out
 * the goal alpha and tint and pushes them to every SpriteDepthMod and ShipTrail below the object,
 * including inactive ones. It must be called repeatedly for the fade and the pulse to advance.
 */
using UnityEngine;

public class SpaceObject : MonoBehaviour {

    public enum StealthAlphaState {
        Normal,
        Revealed,   // 반쯤 드러낸
        Hidden
    };

    public enum ColorState {
        Normal,
        Blink,
        Alert
    };

    protected bool depthDirty = false;
    public float stealth_alpha = 1.0f;  // 은폐 알파값
    public StealthAlphaState stealth_alpha_state = StealthAlphaState.Normal;
    public float stealth_alpha_hidden_add = 0f;
    public float color_state_r = 1.0f;
    public float color_state_g = 1.0f;
    public float color_state_b = 1.0f;
    public ColorState color_state = ColorState.Normal;
    private float color_state_timer = 0;

    public SpaceObject() : base() {
    }

    public virtual Vector3 GetCurrentVisualPos() {
        return transform.localPosition;
    }

    public void SetStealthAlphaState(StealthAlphaState _stealth_alpha_state, bool imediately, bool camouflage = false) {
        if (camouflage) {
            // The camouflage effect and sound play only when crossing between Normal and a
            // non-Normal state; going from Revealed to Hidden plays nothing. depthDirty is set at
            // the same time.
            if ((stealth_alpha_state == StealthAlphaState.Normal && _stealth_alpha_state != StealthAlphaState.Normal)
            || (stealth_alpha_state != StealthAlphaState.Normal && _stealth_alpha_state == StealthAlphaState.Normal)) {
                SpriteUnit[] list = GetComponentsInChildren<SpriteUnit>();
                for (int i = 0, imax = list.Length; i < imax; i++) {
                    list[i].Camouflage();
                }
                depthDirty = true;
                SoundManager.Instance.PlayEffectSound("은폐", 0.5f, 0f, 0.3f);
            }
        }
        stealth_alpha_state = _stealth_alpha_state;

        // Without imediately, the new state takes effect only through later UpdateStealthAlpha
        // calls, which fade towards it.
        if (imediately) {
            UpdateStealthAlpha(true);
        }
    }

    public void SetColorState(ColorState _color_state) {
        color_state = _color_state;
        // This start time anchors the cosine pulse in UpdateStealthAlpha. A timer of zero leaves
        // the tint channels unchanged.
        color_state_timer = Time.time;

        UpdateStealthAlpha(true);
    }

    public void UpdateStealthAlpha(bool imediately = false) {
        float goal_stealth_alpha;

        if (stealth_alpha_state == StealthAlphaState.Normal) {
            goal_stealth_alpha = 1.0f;
        } else if (stealth_alpha_state == StealthAlphaState.Revealed) {
            goal_stealth_alpha = 0.25f;
        } else if (stealth_alpha_state == StealthAlphaState.Hidden) {
            // Hidden uses stealth_alpha_hidden_add directly as its alpha, and its default of 0
            // makes the object fully transparent.
            goal_stealth_alpha = stealth_alpha_hidden_add;
        } else {
            goal_stealth_alpha = 1.0f;
        }

        if (color_state != ColorState.Normal) {
            if (color_state_timer > 0) {
                if (color_state == ColorState.Blink) {
                    // The cosine swings between -1 and 1, so the channel pulses between 0.6 and
                    // 1.0 at 8 radians per second, a period of about 0.79 s. Blink dims all three
                    // channels, while Alert dims only green and blue, which leaves a red pulse.
                    color_state_r = Mathf.Cos((Time.time - color_state_timer) * 8f) * 0.2f + 0.8f;
                    color_state_b = color_state_g = color_state_r;
                } else if (color_state == ColorState.Alert) {
                    color_state_g = Mathf.Cos((Time.time - color_state_timer) * 8f) * 0.2f + 0.8f;
                    color_state_b = color_state_g;
                    color_state_r = 1f;
                }
            }
        } else {
            color_state_b = color_state_g = color_state_r = 1f;
        }

        // A non-Normal colour state forces a push on every call, so the pulse keeps moving even
        // when the alpha has settled.
        if (stealth_alpha != goal_stealth_alpha || imediately || color_state != ColorState.Normal) {
            if (imediately) {
                stealth_alpha = goal_stealth_alpha;
            } else {
                // Each call closes 1% of the remaining gap, so the fade speed depends on how often
                // this runs. For example, going from 1.0 towards 0.25, the first step gives
                // 0.9925. Within 0.01 of the goal it snaps to it, so the inequality check above
                // stops further pushes.
                stealth_alpha = stealth_alpha * 0.99f + goal_stealth_alpha * 0.01f;
                if (Mathf.Abs(stealth_alpha - goal_stealth_alpha) < 0.01f) {
                    stealth_alpha = goal_stealth_alpha;
                }
            }

            // Passing true includes inactive children, so parts that are hidden now already carry
            // the current colour when they are shown.
            SpriteDepthMod[] list = GetComponentsInChildren<SpriteDepthMod>(true);
            for (int i = 0, imax = list.Length; i < imax; i++) {
                list[i].SetColor(color_state_r, color_state_g, color_state_b, stealth_alpha);
            }

            ShipTrail[] listTrail = GetComponentsInChildren<ShipTrail>(true);
            for (int i = 0, imax = listTrail.Length; i < imax; i++) {
                listTrail[i].SetAlpha(stealth_alpha);
            }
        }
    }

    /// <summary>
    /// Picks uniformly among the active child SpriteUnits found at call time, because Random.Range
    /// with ints excludes its upper bound. Returns null if there are none.
    /// </summary>
    public SpriteUnit GetRandomSpriteUnit() {
        SpriteUnit[] spriteUnits = GetComponentsInChildren<SpriteUnit>();
        if (spriteUnits.Length > 0) {
            return spriteUnits[Random.Range(0, spriteUnits.Length)];
        } else {
            return null;
        }
    }

    public virtual SpriteUnit GetFirstSpriteUnit() {
        return GetComponentInChildren<SpriteUnit>();
    }

    public virtual void ShowInterface(bool show) {
    }
}

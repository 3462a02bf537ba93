/*
 * Plays a seven-slide intro. Each slide fades its image and narration in over 0.8 seconds, and a
 * click fades both out over 0.4 seconds; after that the next slide starts or, after slide 7, the
 * popup deactivates. Update drives both fades from fadeEndTimer, and fade-out takes priority over
 * fade-in.
 */
using UnityEngine;

public class IntroTrailPopup : MonoBehaviour {

    public UISprite spBackgroundImage;
    public UILabel lbNarrationLabel;

    int state_num = 1;
    float fade_outingTime = 0.4f;
    float fade_iningTime = 0.8f;
    bool fade_outing = false;
    bool fade_ining = false;

    float fadeEndTimer = 0f;

    public void Init()
    {
        state_num = 1;
        ShowIntro(state_num);
    }

    /// <summary>
    /// Clicks during a fade-out are ignored. A click during a fade-in starts fading out at once,
    /// beginning from full alpha.
    /// </summary>
    void OnClick()
    {
        if (!fade_outing)
        {
            fade_outing = true;
            fadeEndTimer = Time.time + fade_outingTime;
        }
    }

    void ShowIntro(int _state_num)
    {
		ResourceManager.Instance.SetSpriteAtlas("OpeningImageAtlas", spBackgroundImage);
        state_num = _state_num;
        spBackgroundImage.spriteName = "op" + state_num;
        spBackgroundImage.alpha = 0f;

        // Narration string ids follow the slide number, so slide 3 reads id 10013.
        lbNarrationLabel.text = StringData.GetString(10010 + state_num);
        lbNarrationLabel.alpha = 0f;

        fade_ining = true;
        fadeEndTimer = Time.time + fade_iningTime;
    }

    void Update()
    {
        if (fade_outing)
        {
            if (fadeEndTimer > Time.time)
            {
                // Alpha is the remaining fraction of the fade; with 0.1 seconds left of 0.4, it is
                // 0.25.
                spBackgroundImage.alpha = (fadeEndTimer - Time.time) / fade_outingTime;
                lbNarrationLabel.alpha = (fadeEndTimer - Time.time) / fade_outingTime;
            }
            else
            {
                fade_outing = false;
                state_num++;
                if (state_num > 7)
                {
                    gameObject.SetActive(false);
                }
                else
                {
                    ShowIntro(state_num);
                }
            }
        }
        else if (fade_ining)
        {
            if (fadeEndTimer > Time.time)
            {
                spBackgroundImage.alpha = 1f - (fadeEndTimer - Time.time) / fade_iningTime;
                lbNarrationLabel.alpha = 1f - (fadeEndTimer - Time.time) / fade_iningTime;
            }
            else
            {
                fade_ining = false;
                spBackgroundImage.alpha = 1f;
                lbNarrationLabel.alpha = 1f;
            }
        }
    }
}

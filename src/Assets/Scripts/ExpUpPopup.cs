/*
 * Animates the experience gained after a battle by the player and, when one is set, by an
 * adjutant. Init stores the start and target levels and experience, sets the adjutant portrait and
 * starts a tick timer. Update then moves each value toward its target every 0.03 seconds and
 * redraws the labels and gauges until every value matches. OnClick is ignored for the first 0.8
 * seconds. After that it hides the popup when auto_close is set and sends NextPopupCallback to
 * parentObj.
 */
using UnityEngine;

public class ExpUpPopup : MonoBehaviour
{
    public UILabel lbTitle;

    public UILabel lbUserName;
    public UILabel lbUserExpAmount;
    public UILabel lbUserExpCurrent;
    public Transform trUserExpGauge;

    public GameObject objAdjutant;
    public UISprite spAdjutantImage;
    public UILabel lbAdjutantName;
    public UILabel lbAdjutantExpAmount;
    public UILabel lbAdjutantExpCurrent;
    public Transform trAdjutantExpGauge;

    /// <summary>
    /// Receives NextPopupCallback on an accepted click; when null, no message is sent.
    /// </summary>
    GameObject parentObj;

    int adjutant_id;
    string adjutant_name;

    int userlevel;
    int userexp;
    int userexpmax;

    int adjutantlevel;
    int adjutantexp;
    int adjutantexpmax;

    int target_userlevel;
    int target_userexp;
    int target_userexpmax;

    int target_adjutantlevel;
    int target_adjutantexp;
    int target_adjutantexpmax;

    /// <summary>
    /// Running totals shown as gained EXP; Init resets them so a reused popup starts from zero.
    /// </summary>
    int user_expadd = 0;
    int adjutant_expadd = 0;
    
    /// <summary>
    /// Time of the next animation tick; 0 stops the animation.
    /// </summary>
    float fTickTimer = 0f;

    /// <summary>
    /// Earliest time a click is accepted; while it is 0, clicks are ignored.
    /// </summary>
    float clickOkTime = 0f;

	bool auto_close = true;

    public void Init(GameObject _parentObj, int _adjutant_id, int _userlevel, int _userexp, int _userexpmax, int _adjutantlevel, int _adjutantexp, int _adjutantexpmax, int _target_userlevel, int _target_userexp, int _target_userexpmax, int _target_adjutantlevel, int _target_adjutantexp, int _target_adjutantexpmax, bool _auto_close)
    {
        parentObj = _parentObj;

        adjutant_id = _adjutant_id;
        userlevel = _userlevel;
        userexp = _userexp;
        userexpmax = _userexpmax;
        adjutantlevel = _adjutantlevel;
        adjutantexp = _adjutantexp;
        adjutantexpmax = _adjutantexpmax;

        target_userlevel = _target_userlevel;
        target_userexp = _target_userexp;
        target_userexpmax = _target_userexpmax;
        target_adjutantlevel = _target_adjutantlevel;
        target_adjutantexp = _target_adjutantexp;
        target_adjutantexpmax = _target_adjutantexpmax;

        auto_close = _auto_close;

		user_expadd = 0;
		adjutant_expadd = 0;

        lbTitle.text = "[fcef95]경험치[-] 획득!";

		if (adjutant_id > 0)
		{
			objAdjutant.SetActive(true);

			// An id missing from adjutantInfos still shows the section, but without a name or
			// portrait update.
			if (GameManager.Instance.adjutantInfos.ContainsKey(adjutant_id))
			{
				adjutant_name = GameManager.Instance.adjutantInfos[adjutant_id].name;

                spAdjutantImage.spriteName = string.Format("main_defence_ch{0:000}", adjutant_id);
                ResourceManager.Instance.SetSpriteAtlas("CommonAdjutantAtlas", spAdjutantImage, false, 1f);
            }
		}
		else
		{
            objAdjutant.SetActive(false);
        }

		fTickTimer = Time.time;
        clickOkTime = Time.time + 0.8f;
        Update();
    }

    public void OnClick()
    {
        // Clicks within 0.8 seconds of Init, or before Init has run, are ignored.
        if (clickOkTime > 0f && clickOkTime < Time.time)  // 대기후에 넘기기
        {
			if (auto_close == true)
			{
				gameObject.SetActive(false);
			}
            if (parentObj != null)
            {
                parentObj.SendMessage("NextPopupCallback");
            }
        }
    }

    void Update()
    {
        // Ticks at most once per 0.03 seconds whatever the frame rate, and the sound plays on
        // every tick.
        if (fTickTimer != 0 && fTickTimer < Time.time)
        {
            fTickTimer = Time.time + 0.03f;

            SoundManager.Instance.PlayUISound("전투 후 경험치 증가_단발");

            // This stop test runs before the tick's moves and needs every value to equal its
            // target exactly, so the tick that detects it still plays the sound and redraws. The
            // adjutant values are tested even when no adjutant is shown.
            if (userlevel == target_userlevel && userexp == target_userexp &&
                adjutantlevel == target_adjutantlevel && adjutantexp == target_adjutantexp)
            {
                fTickTimer = 0f;
            }
            // user
            if (userlevel < target_userlevel)
            {
                // Below the target level, exp first fills the current bar. While more than 20
                // remains, each tick adds 15% of the gap, then 1 per tick after that. From 0 with
                // max 1000 the steps are 150, 127, 108 and so on; a gap above 20 always yields at
                // least 3. A full bar resets exp to 0 and jumps straight to the target level,
                // skipping any levels between.
                if (userexp < userexpmax - 20)
                {
                    int step = (int)((userexpmax - userexp) * 0.15f);
                    userexp += step;
                    user_expadd += step;
                }
                else if (userexp < userexpmax)
                {
                    userexp += 1;
                    user_expadd += 1;
                }
                if (userexp >= userexpmax)
                {
                    userexp = 0;
                    userlevel = target_userlevel;
                }
            }
            else if (userexp < target_userexp - 20)
            {
                // At the target level the same easing runs toward target_userexp. It never
                // overshoots: 15% of a gap is smaller than the gap, and the 1-step phase stops at
                // the target.
                int step = (int)((target_userexp - userexp) * 0.15f);
                userexp += step;
                user_expadd += step;
            }
            else if (userexp < target_userexp)
            {
                userexp += 1;
                user_expadd += 1;       
            }

            // adju
            if (adjutantlevel < target_adjutantlevel)
            {
                // The adjutant bar follows the same rules as the player's.
                if (adjutantexp < adjutantexpmax - 20)
                {
                    int step = (int)((adjutantexpmax - adjutantexp) * 0.15f);
                    adjutantexp += step;
                    adjutant_expadd += step;
                }
                else if (adjutantexp < adjutantexpmax)
                {
                    adjutantexp += 1;
                    adjutant_expadd += 1;
                }
                if (adjutantexp >= adjutantexpmax)
                {
                    adjutantexp = 0;
                    adjutantlevel = target_adjutantlevel;
                }
            }
            else if (adjutantexp < target_adjutantexp - 20)
            {
                int step = (int)((target_adjutantexp - adjutantexp) * 0.15f);
                adjutantexp += step;
                adjutant_expadd += step;
            }
            else if (adjutantexp < target_adjutantexp)
            {
                adjutantexp += 1;
                adjutant_expadd += 1;       
            }

            lbUserName.text = string.Format("{0} [fcef95]Lv.{1}[-]", GenericSingleton<PlayInfo>.Instance.attacker_nickname, userlevel);
            lbUserExpAmount.text = string.Format("[fcef95]{0:0} EXP[-]", user_expadd);

            // Before the level-up the gauge is measured against the old maximum, afterwards
            // against the target level's maximum. A maximum of 0 shows a full bar instead of
            // dividing. For example, 300 of 1200 gives a scale of 0.25.
            if (userlevel < target_userlevel)
            {
                lbUserExpCurrent.text = string.Format("{0:0} / {1:0} EXP", userexp, userexpmax);
                if (userexpmax > 0)
                {
                    trUserExpGauge.localScale = new Vector3((float)userexp / (float)userexpmax, 1f, 1f);
                }
                else
                {
                    trUserExpGauge.localScale = new Vector3(1f, 1f, 1f);
                }
            }
            else
            {
                lbUserExpCurrent.text = string.Format("{0:0} / {1:0} EXP", userexp, target_userexpmax);
                if (target_userexpmax > 0)
                {
                    trUserExpGauge.localScale = new Vector3((float)userexp / (float)target_userexpmax, 1f, 1f);
                }
                else
                {
                    trUserExpGauge.localScale = new Vector3(1f, 1f, 1f);
                }
            }

            // Adjutant labels are written only when an adjutant is set, though its values animate
            // either way.
            if (adjutant_id > 0)
            {
                lbAdjutantName.text = string.Format("{0} [49e5ed]Lv.{1}[-]", adjutant_name, adjutantlevel);
                lbAdjutantExpAmount.text = string.Format("[49e5ed]{0:0} EXP[-]", adjutant_expadd);

                if (adjutantlevel < target_adjutantlevel)
                {
                    lbAdjutantExpCurrent.text = string.Format("{0:0} / {1:0} EXP", adjutantexp, adjutantexpmax);
                    if (adjutantexpmax > 0)
                    {
                        trAdjutantExpGauge.localScale = new Vector3((float)adjutantexp / (float)adjutantexpmax, 1f, 1f);
                    }
                    else
                    {
                        trAdjutantExpGauge.localScale = new Vector3(1f, 1f, 1f);
                    }
                }
                else
                {
                    lbAdjutantExpCurrent.text = string.Format("{0:0} / {1:0} EXP", adjutantexp, target_adjutantexpmax);
                    if (target_adjutantexpmax > 0)
                    {
                        trAdjutantExpGauge.localScale = new Vector3((float)adjutantexp / (float)target_adjutantexpmax, 1f, 1f);
                    }
                    else
                    {
                        trAdjutantExpGauge.localScale = new Vector3(1f, 1f, 1f);
                    }
                }
            }
        }
    }
}

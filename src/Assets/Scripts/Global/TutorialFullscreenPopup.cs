/*
 * Fills a full-screen tutorial dialog from the step named by tutorial name and substep id, picking
 * a guide, pirate or adjutant picture from the step's showparam. A background click is reported
 * once to the scene's tutorial handler as "clickfullscreen", but only after the prevent-click
 * delay. The particle camera is turned off while a step is shown and back on when the popup is
 * disabled. Update can fade the background's alpha down.
 */
using UnityEngine;

public class TutorialFullscreenPopup : MonoBehaviour
{
	public UISprite spBg;

	public UILabel lbTitle;

	public PrintingLabel printingLabel;

	public UISprite spGuideImage;

	public UISprite spAdjutantImage;

	public string tutorial_name;

	public int substep_id;

	private bool initialized;

	private bool clicked;

	private bool fadeIn;

	private float preventClickTimer;

	private TutorialInfo tutorialInfo;

	private AdviceStepInfo tutorialStepInfo;

	public void Init(string _tutorial_name, int _substep_id, float bgAlpha, bool _fadeIn, float _preventClickTime)
	{
		this.tutorial_name = _tutorial_name;
		this.substep_id = _substep_id;
		this.spBg.alpha = bgAlpha;
		this.initialized = false;
		this.clicked = false;
		this.fadeIn = _fadeIn;
		this.preventClickTimer = Time.time + _preventClickTime;
		// If either lookup fails, initialized stays false, and the labels, images and particle
		// camera keep their previous state.
		if (GameManager.Instance.tutorialInfos.ContainsKey(this.tutorial_name))
		{
			this.tutorialInfo = GameManager.Instance.tutorialInfos[this.tutorial_name];
			if (this.tutorialInfo.tutorialStepInfos.ContainsKey(this.substep_id))
			{
				this.tutorialStepInfo = this.tutorialInfo.tutorialStepInfos[this.substep_id];
				this.initialized = true;
				UIManager.Instance.GetParticleCamera().enabled = false;
				// A showparam of 1 to 5 picks sprite "tutorial_guidech2-N". Above 90 it picks
				// "pirate_0" plus showparam minus 90, so 93 gives "pirate_03". Values 6 to 90 set
				// nothing, and zero or less uses the main adjutant.
				if (0 < this.tutorialStepInfo.showparam)
				{
					if (this.tutorialStepInfo.showparam <= 5)
					{
						this.lbTitle.text = this.tutorialStepInfo.title;
						// The step text is a format string, so {0} becomes the player's nickname,
						// and literal braces in the text would be read as format items.
						this.printingLabel.Init(string.Format("[aad7c0]" + this.tutorialStepInfo.text + "[-]", GenericSingleton<UserInfo>.Instance.nickname));
						this.spAdjutantImage.gameObject.SetActive(false);
						this.spGuideImage.gameObject.SetActive(true);
						this.spGuideImage.spriteName = "tutorial_guidech2-" + this.tutorialStepInfo.showparam;
						ResourceManager.Instance.SetSpriteAtlas("TutorialCharacterAtlas", this.spGuideImage, true, 1f);
					}
					else if (90 < this.tutorialStepInfo.showparam)
					{
						this.lbTitle.text = this.tutorialStepInfo.title;
						this.printingLabel.Init(string.Format("[aad7c0]" + this.tutorialStepInfo.text + "[-]", GenericSingleton<UserInfo>.Instance.nickname));
						this.spAdjutantImage.gameObject.SetActive(false);
						this.spGuideImage.gameObject.SetActive(true);
						this.spGuideImage.spriteName = "pirate_0" + (this.tutorialStepInfo.showparam - 90);
						ResourceManager.Instance.SetSpriteAtlas("TutorialCharacterAtlas", this.spGuideImage, true, 1f);
					}
				}
				else if (GameManager.Instance.adjutantInfos.ContainsKey(GenericSingleton<UserInfo>.Instance.main_adjutant_id))
				{
					AdjutantInfo adjutantInfo = GameManager.Instance.adjutantInfos[GenericSingleton<UserInfo>.Instance.main_adjutant_id];
					this.lbTitle.text = adjutantInfo.name;
					// For adjutant steps {1} is the adjutant's name, and an adjutant id of 7 gives
					// sprite "adjutantsay_ch007".
					this.printingLabel.Init(string.Format("[aad7c0]" + this.tutorialStepInfo.text + "[-]", GenericSingleton<UserInfo>.Instance.nickname, adjutantInfo.name));
					this.spAdjutantImage.gameObject.SetActive(true);
					this.spAdjutantImage.spriteName = string.Format("adjutantsay_ch{0:000}", GenericSingleton<UserInfo>.Instance.main_adjutant_id);
					this.spGuideImage.gameObject.SetActive(false);
					ResourceManager.Instance.SetSpriteAtlas("CommonAdjutantAtlas", this.spAdjutantImage, false, 1f);
				}
				else
				{
					// Without a known main adjutant, the title falls back to string 9 and the
					// default guide picture.
					this.lbTitle.text = StringData.GetString(9, new object[0]);
					this.printingLabel.Init(string.Format("[aad7c0]" + this.tutorialStepInfo.text + "[-]", GenericSingleton<UserInfo>.Instance.nickname));
					this.spAdjutantImage.gameObject.SetActive(false);
					this.spGuideImage.gameObject.SetActive(true);
					this.spGuideImage.spriteName = "tutorial_guidech2-2";
					ResourceManager.Instance.SetSpriteAtlas("TutorialCharacterAtlas", this.spGuideImage, true, 1f);
				}
			}
		}
	}

	public void OnClickBg()
	{
		// Clicks before the delay set in Init are ignored without being used up, and only the
		// first later click is sent.
		if (!this.clicked && this.preventClickTimer < Time.time)
		{
			this.clicked = true;
			UIManager.Instance.sceneBase.SetTutorialEvent("clickfullscreen", null, 0);
		}
	}

	private void OnDisable()
	{
		if (UIManager.SafeInstance != null)
		{
			UIManager.SafeInstance.GetParticleCamera().enabled = true;
		}
	}

	public void Update()
	{
		if (this.fadeIn)
		{
			// The background alpha drops by 0.3 per second, so 0.8 reaches the 0.01 floor in about
			// 2.6 seconds, and then the fade stops.
			this.spBg.alpha -= Time.deltaTime * 0.3f;
			if (this.spBg.alpha < 0.01f)
			{
				this.spBg.alpha = 0.01f;
				this.fadeIn = false;
			}
		}
	}
}

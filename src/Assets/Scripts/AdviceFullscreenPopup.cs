/*
 * Shows one advice step as a fullscreen popup with a title, typed-out text and either a guide
 * sprite or the player's main adjutant sprite. Init looks the step up by advice name and substep
 * id in GameManager's advice tables. The particle camera stays off while the popup is up and
 * OnDisable turns it back on. A background tap asks the scene for the next advice, at most once
 * per Init.
 */
using UnityEngine;


public class AdviceFullscreenPopup : MonoBehaviour
{
	public UISprite		spBg;
	public UILabel		lbTitle;
	public PrintingLabel printingLabel;
	public UISprite		spGuideImage;
	public UISprite		spAdjutantImage;

	public string advice_name = null;
	public int substep_id = 0;
	
	bool initialized = false;
	/// <summary>
	/// Set by the first tap and cleared by Init, so a double tap cannot skip a step.
	/// </summary>
	bool clicked = false;

	AdviceInfo adviceInfo;
	AdviceStepInfo adviceStepInfo;



	public void Init(string _advice_name, int _substep_id)
	{
		advice_name = _advice_name;
		substep_id = _substep_id;

		initialized = false;
		clicked = false;

		// If the advice name or substep id is unknown, nothing is shown or changed and initialized
		// stays false.
		if(GameManager.Instance.adviceInfos.ContainsKey(advice_name) == true) {
			adviceInfo = GameManager.Instance.adviceInfos[advice_name];
			if(adviceInfo.adviceStepInfos.ContainsKey(substep_id) == true) {
				adviceStepInfo = adviceInfo.adviceStepInfos[substep_id];
				initialized = true;

				UIManager.Instance.GetParticleCamera().enabled = false;

				// showparam picks the guide sprite, so showparam 3 gives the sprite name
				// tutorial_guidech2-3; zero or less falls through to the adjutant branch.
				if(adviceStepInfo.showparam > 0) {
					// 가이드 이미지가 등장해야 할 경우
					lbTitle.text = adviceStepInfo.title;

					// The step text becomes part of the format string, so {0} in it is replaced by
					// the nickname; this branch passes no {1}.
					printingLabel.Init(string.Format("[aad7c0]" + adviceStepInfo.text + "[-]", GenericSingleton<UserInfo>.Instance.nickname));

					spAdjutantImage.gameObject.SetActive(false);
					spGuideImage.gameObject.SetActive(true);
					spGuideImage.spriteName = "tutorial_guidech2-" + adviceStepInfo.showparam;
					ResourceManager.Instance.SetSpriteAtlas("TutorialCharacterAtlas", spGuideImage);
				} else {
					// 부관 이미지가 등장해야 할 경우 (또는 가이드 이미지 정보가 잘못 되어있을 경우)
					if(GameManager.Instance.adjutantInfos.ContainsKey(GenericSingleton<UserInfo>.Instance.main_adjutant_id) == true) {
						AdjutantInfo adjutantInfo = GameManager.Instance.adjutantInfos[GenericSingleton<UserInfo>.Instance.main_adjutant_id];
						lbTitle.text = adjutantInfo.name;

						printingLabel.Init(string.Format("[aad7c0]" + adviceStepInfo.text + "[-]", GenericSingleton<UserInfo>.Instance.nickname, adjutantInfo.name));

						spAdjutantImage.gameObject.SetActive(true);
						// {0:000} zero-pads the adjutant id, so id 7 gives adjutantsay_ch007.
						spAdjutantImage.spriteName = string.Format("adjutantsay_ch{0:000}", GenericSingleton<UserInfo>.Instance.main_adjutant_id);
						spGuideImage.gameObject.SetActive(false);
						ResourceManager.Instance.SetSpriteAtlas("CommonAdjutantAtlas", spAdjutantImage);
					} else {
						lbTitle.text = StringData.GetString(9);			// 비서
						printingLabel.Init(string.Format("[aad7c0]" + adviceStepInfo.text + "[-]", GenericSingleton<UserInfo>.Instance.nickname));

						spAdjutantImage.gameObject.SetActive(false);
						spGuideImage.gameObject.SetActive(true);
						spGuideImage.spriteName = "tutorial_guidech2-2";
						ResourceManager.Instance.SetSpriteAtlas("TutorialCharacterAtlas", spGuideImage);
					}
				}
			}
		}
	}
	

	public void OnClickBg()
	{
		if(clicked == false) {
			clicked = true;

			UIManager.Instance.sceneBase.ShowNextAdvice();
		}
	}

	void OnDisable()
	{
		if(UIManager.SafeInstance != null) {
			UIManager.SafeInstance.GetParticleCamera().enabled = true;
		}
	}


}

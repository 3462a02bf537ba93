/*
 * Shows one advice step as a small window with a pointing arrow, placed from the step's data and
 * kept on an optional parent transform every frame. Init resolves the step from GameManager's
 * advice tables and resets the click state. OnClickWindow asks the scene for the next advice once
 * per Init.
 */
using UnityEngine;


public class AdviceWindow : MonoBehaviour
{
	public UISprite spWindowBg;
	public Transform trArrowAnchor;
	public UILabel lbTitle;
	public UILabel lbText;

	public string advice_name = null;
	public int substep_id = 0;

	Transform parentTransform;
	bool initialized = false;
	bool clicked = false;

	AdviceInfo adviceInfo;
	AdviceStepInfo adviceStepInfo;



	public void Init(string _advice_name, int _substep_id, Transform _parentTransform = null)
	{
		advice_name = _advice_name;
		substep_id = _substep_id;
		parentTransform = _parentTransform;
		// Reset to the world origin; without a parent the window stays there and only the local
		// offsets below place it.
		transform.position = Vector3.zero;

		initialized = false;
		clicked = false;

		if(GameManager.Instance.adviceInfos.ContainsKey(advice_name) == true) {
			adviceInfo = GameManager.Instance.adviceInfos[advice_name];
			if(adviceInfo.adviceStepInfos.ContainsKey(substep_id) == true) {
				adviceStepInfo = adviceInfo.adviceStepInfos[substep_id];
				initialized = true;

				if(spWindowBg != null) {
					spWindowBg.transform.localPosition = new Vector3(adviceStepInfo.pos1x, adviceStepInfo.pos1y, 0f);
				}
				if(trArrowAnchor != null) {
					trArrowAnchor.localPosition = new Vector3(adviceStepInfo.pos2x, adviceStepInfo.pos2y, 0f);
                                
                    // Restarting every tweener under the anchor makes the arrow animation begin
                    // again for each new step.
                    UITweener[] aTweeners = trArrowAnchor.GetComponentsInChildren<UITweener>();
                    for(int i = 0, max = aTweeners.Length; i < max; i++) {
                        aTweeners[i].ResetToBeginning();
                        aTweeners[i].Play(true);
                    }
				}
				if(lbTitle != null) {
					lbTitle.text = adviceStepInfo.title;
				}
				if(lbText != null) {
					lbText.text = "[aad7c0]" + adviceStepInfo.text + "[-]";
				}
			}
		}
	}
	

	public void OnClickWindow()
	{
		if(clicked == false) {
			clicked = true;

			UIManager.Instance.sceneBase.ShowNextAdvice();
		}
	}
	
	
	void Update()
	{
		bool enableAdvice = true;
		
		if(initialized == true) {
			if(parentTransform != null) {
				transform.position = parentTransform.position;
			}
		}
	}
	
}

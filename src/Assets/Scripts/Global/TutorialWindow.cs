/*
 * Shows a tutorial window and pointing arrow for one tutorial step, placing them from the step's
 * two stored positions and restarting the arrow's tweens. Each frame it can follow a parent
 * transform. It hides the window, or the arrow if there is no window, while its local position
 * lies outside the bounds set by SetVisiblePosition. The first click is reported as "clickwindow".
 */
using UnityEngine;

public class TutorialWindow : MonoBehaviour
{
	public UISprite spWindowBg;

	public Transform trArrowAnchor;

	public UILabel lbTitle;

	public UILabel lbText;

	public string tutorial_name;

	public int substep_id;

	private Transform parentTransform;

	private bool initialized;

	private bool clicked;

	private TutorialInfo tutorialInfo;

	private AdviceStepInfo tutorialStepInfo;

	private bool useVisiblePosition;

	private int minPosX;

	private int minPosY;

	private int maxPosX;

	private int maxPosY;

	public void Init(string _tutorial_name, int _substep_id, Transform _parentTransform = null)
	{
		this.tutorial_name = _tutorial_name;
		this.substep_id = _substep_id;
		this.parentTransform = _parentTransform;
		// Position is reset before the lookup, so a window with no matching step stays at the
		// world origin and Update leaves it alone.
		base.transform.position = Vector3.zero;
		this.initialized = false;
		this.clicked = false;
		this.useVisiblePosition = false;
		if (GameManager.Instance.tutorialInfos.ContainsKey(this.tutorial_name))
		{
			this.tutorialInfo = GameManager.Instance.tutorialInfos[this.tutorial_name];
			if (this.tutorialInfo.tutorialStepInfos.ContainsKey(this.substep_id))
			{
				this.tutorialStepInfo = this.tutorialInfo.tutorialStepInfos[this.substep_id];
				this.initialized = true;
				if (this.spWindowBg != null)
				{
					this.spWindowBg.transform.localPosition = new Vector3((float)this.tutorialStepInfo.pos1x, (float)this.tutorialStepInfo.pos1y, 0f);
				}
				if (this.trArrowAnchor != null)
				{
					this.trArrowAnchor.localPosition = new Vector3((float)this.tutorialStepInfo.pos2x, (float)this.tutorialStepInfo.pos2y, 0f);
					// Restarting every tween under the arrow makes each new step's animation begin
					// from its first frame.
					UITweener[] componentsInChildren = this.trArrowAnchor.GetComponentsInChildren<UITweener>();
					for (int i = 0; i < componentsInChildren.Length; i++)
					{
						componentsInChildren[i].ResetToBeginning();
						componentsInChildren[i].Play(true);
					}
				}
				if (this.lbTitle != null)
				{
					this.lbTitle.text = this.tutorialStepInfo.title;
				}
				if (this.lbText != null)
				{
					this.lbText.text = "[aad7c0]" + this.tutorialStepInfo.text + "[-]";
				}
			}
		}
	}

	/// <summary>
	/// Bounds are in local coordinates and inclusive, and they stay active until the next Init
	/// clears useVisiblePosition.
	/// </summary>
	public void SetVisiblePosition(int _minPosX, int _minPosY, int _maxPosX, int _maxPosY)
	{
		this.useVisiblePosition = true;
		this.minPosX = _minPosX;
		this.minPosY = _minPosY;
		this.maxPosX = _maxPosX;
		this.maxPosY = _maxPosY;
	}

	public void OnClickWindow()
	{
		if (!this.clicked)
		{
			this.clicked = true;
			UIManager.Instance.sceneBase.SetTutorialEvent("clickwindow", null, 0);
		}
	}

	private void Update()
	{
		bool flag = true;
		if (this.initialized)
		{
			if (this.parentTransform != null)
			{
				// Copying the parent's world position each frame keeps the window on the parent as
				// it moves.
				base.transform.position = this.parentTransform.position;
			}
			// With bounds x 0 to 100, a local x of 120 hides the window, while x 100 still shows
			// it.
			if (this.useVisiblePosition && ((float)this.minPosX > base.transform.localPosition.x || (float)this.maxPosX < base.transform.localPosition.x || (float)this.minPosY > base.transform.localPosition.y || (float)this.maxPosY < base.transform.localPosition.y))
			{
				flag = false;
			}
			if (flag)
			{
				// Only one element is toggled: the window background when present, otherwise the
				// arrow.
				if (this.spWindowBg != null)
				{
					this.spWindowBg.gameObject.SetActive(true);
				}
				else if (this.trArrowAnchor != null)
				{
					this.trArrowAnchor.gameObject.SetActive(true);
				}
			}
			else if (this.spWindowBg != null)
			{
				this.spWindowBg.gameObject.SetActive(false);
			}
			else if (this.trArrowAnchor != null)
			{
				this.trArrowAnchor.gameObject.SetActive(false);
			}
		}
	}
}

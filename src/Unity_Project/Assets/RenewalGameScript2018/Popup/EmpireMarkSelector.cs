/*
 * Init positions the cell and draws its mark through EmpireMark, and OnClick sends the kept shape
 * and pattern numbers back to the popup.
 */
using UnityEngine;

// 제국 마크 설정 팝업의 마크 목록 한 칸. 누르면 팝업에 도형/문양을 알려준다.
public class EmpireMarkSelector : MonoBehaviour
{
	public EmpireMark empireMark;

	PopupEmpireMarkSetupModal popup;
	int mark_shape;
	int mark_pattern;

	/// <summary>
	/// _index fills a grid six cells wide with cells 100 units apart, so index 7 sits at (-150,
	/// -100).
	/// </summary>
	public void Init(PopupEmpireMarkSetupModal _popup, int _mark_shape, int _mark_shape_color, int _mark_pattern, int _mark_pattern_color, int _index)
	{
		popup = _popup;
		mark_shape = _mark_shape;
		mark_pattern = _mark_pattern;

		// 한 줄에 6개
		transform.localPosition = new Vector3(-250f + 100f * (_index % 6), -100f * (_index / 6), 0f);

		if (empireMark != null)
		{
			empireMark.Init(_mark_shape, _mark_shape_color, _mark_pattern, _mark_pattern_color);
		}
	}

	public void OnClick()
	{
		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");

		if (popup != null)
		{
			popup.SelectMarkShape(mark_shape, mark_pattern);
		}
	}
}

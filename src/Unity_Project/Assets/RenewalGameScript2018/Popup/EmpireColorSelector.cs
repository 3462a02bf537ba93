using UnityEngine;

// 제국 마크 설정 팝업의 색 목록 한 칸. 누르면 팝업에 색을 알려준다 (도형색/문양색은 팝업의 탭이 정한다).
public class EmpireColorSelector : MonoBehaviour
{
	public UISprite spColor;

	PopupEmpireMarkSetupModal popup;
	int color;

	public void Init(PopupEmpireMarkSetupModal _popup, int _color, int _index)
	{
		popup = _popup;
		color = _color;

		// 한 줄에 10개 (색 목록은 10단계씩 16줄)
		transform.localPosition = new Vector3(-270f + 60f * (_index % 10), -60f * (_index / 10), 0f);

		if (spColor != null)
		{
			spColor.color = new Color32((byte)((_color >> 16) & 0xff), (byte)((_color >> 8) & 0xff), (byte)(_color & 0xff), 255);
		}
	}

	public void OnClick()
	{
		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");

		if (popup != null)
		{
			popup.SelectColor(color);
		}
	}
}

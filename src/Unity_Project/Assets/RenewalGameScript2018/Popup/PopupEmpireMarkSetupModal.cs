/*
 * Lets the user build an empire mark from a shape group, a pattern inside that group, a shape
 * colour and a pattern colour, and shows the result on a live preview. The first Refresh builds
 * one selector per pattern and one swatch per palette colour, handing this modal to each selector.
 * The current tab decides which list is visible and which colour field SelectColor writes. Every
 * change, including a random pick, re-initialises the preview with all four values. Confirm
 * notifies the parent object and closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class PopupEmpireMarkSetupModal : PopupModal
{
	/// <summary>
	/// Preview widget; every change is pushed to it through Init with all four current values.
	/// </summary>
	public EmpireMark empireMark;
	/// <summary>
	/// Object that receives the SetEmpireMark message on confirm; when null, confirm does nothing.
	/// </summary>
	GameObject objParent;

    /// <summary>
    /// Shape is a 1-based index into shapeCounts, and pattern is 1-based within that shape's count.
    /// The two colour fields hold RGB values parsed from the hex palette.
    /// </summary>
    public int mark_shape;
    public int mark_shape_color;
    public int mark_pattern;
    public int mark_pattern_color;

	/// <summary>
	/// Set on the first Refresh so the selector lists are built only once, however often Refresh
	/// runs.
	/// </summary>
	bool initialized = false;
    /// <summary>
    /// Current tab: "shape" shows the mark list, and the two colour tabs show the colour list and
    /// choose which field SelectColor writes.
    /// </summary>
    string cate = "shape";

    /// <summary>
    /// Pattern count for each shape group, so the mark list holds 82+15+32+26+12+26 = 193
    /// selectors.
    /// </summary>
    List<int> shapeCounts = new List<int>() {82, 15, 32, 26, 12, 26 };
    /// <summary>
    /// 160 six-digit hex RGB strings, 16 rows of 10, parsed with NumberStyles.HexNumber wherever
    /// they are used.
    /// </summary>
    List<string> colors = new List<string>() {
        "000000", "181818", "2a2a2a", "4a4a4a", "818181", "8b8b8b", "b7b7b7", "cdcdcd", "ededed", "fefefe",
        "0d0607", "53060d", "72050f", "990817", "e50b21", "f80719", "ff473c", "ff695c", "ff8c86", "ffc1bd",
        "190f0c", "531b06", "722205", "992e08", "e5440b", "f84d07", "ff8e3c", "ffa55c", "ffb886", "ffd9bd",
        "251500", "593700", "774800", "a16200", "ef9200", "ffa100", "ffd03c", "ffde5c", "ffe386", "fff1bd",
        "252100", "595300", "776c00", "a19400", "efde00", "fff100", "efff3c", "ecff5c", "f6ff86", "f7ffbd",
        "171e06", "374b0e", "4c6412", "658719", "81ae21", "9cd628", "a1e05b", "ade475", "c5ec99", "def5c7",
        "0d1a0b", "1b3815", "274f1f", "366f2c", "4a943b", "58b648", "73c773", "8ad08b", "aadda9", "cfebcf",
        "0b1a13", "193f2e", "21543c", "2d7252", "3b946c", "48b687", "73c7ae", "8ad0be", "a9ddce", "cfebe4",
        "0b1a1a", "193f3f", "215454", "2d7172", "3b9294", "48b1b6", "73b8c7", "8ac1d0", "a9d3dd", "cfe5eb",
        "040c0f", "0c3444", "12495e", "195f7c", "1f6c8d", "2e81aa", "54a0cf", "81bae5", "9ac7eb", "c7dff4",
        "04070f", "0c1c44", "12295e", "19367c", "1f3d8d", "2e4daa", "546dcf", "818fe5", "9aa6eb", "c7ccf4",
        "04040f", "120c44", "1b125e", "26197c", "2e1f8d", "422eaa", "6f54cf", "9d81e5", "b09aeb", "d4c7f4",
        "07040f", "200c44", "2e125e", "3f197c", "4b1f8d", "612eaa", "8d54cf", "b681e5", "c49aeb", "e0c7f4",
        "0c040f", "350c44", "4b125e", "65197c", "751f8d", "902eaa", "bc54cf", "dc81e5", "e39aeb", "f1c7f4",
        "0f040b", "440c2e", "5e1241", "7c1954", "8d1f5f", "aa2e75", "cf5494", "e581af", "eb9abf", "f4c7d9",
        "0f0304", "460a0e", "600f13", "7f1619", "901b1c", "ae2a2b", "d25750", "e8897d", "eea198", "f6cdc5"
    };
    
	// 초기화
	public void Init(GameObject _objParent, int _mark_shape, int _mark_shape_color, int _mark_pattern, int _mark_pattern_color)
	{
		// Modal setup runs before the fields are set and the lists are built.
		InitModal();

		objParent = _objParent;

        mark_shape = _mark_shape;
        mark_shape_color = _mark_shape_color;
        mark_pattern = _mark_pattern;
        mark_pattern_color = _mark_pattern_color;

		// On the first call this also builds the selector lists. Show is then skipped if the modal
		// is already visible.
		Refresh();

		if( IsShow() == false )
			Show();
	}

	public void Refresh()
	{
		// 첫 로딩시
		if (!initialized)
		{
			initialized = true;

			// Includes inactive tab buttons, so hidden tabs are initialised too.
			TabButton[] tabButtons = trContext.Find("TabButtonGroup").GetComponentsInChildren<TabButton>(true);

			for (int i = 0, max = tabButtons.Length; i < max; i++)
			{
				tabButtons[i].Init();
			}

            // 마크 리스트
            UIScrollView markScrollView = trContext.Find("MarkScrollView").GetComponent<UIScrollView>();
            int index = 0;
            // White (0xFFFFFF = 16777215), used as the fixed pattern colour in every list
            // thumbnail.
            int col_ffffff = int.Parse("ffffff", System.Globalization.NumberStyles.HexNumber);
            
            for (int i = 0, max = shapeCounts.Count; i < max; i++)
            {
                for (int j = 1, shapeMax = shapeCounts[i]; j <= shapeMax; j++)
                {
                    // 마크 리스트 추가
                    AddEmpireMarkSelector(i + 1, 0, j, col_ffffff, index, markScrollView.gameObject);  // 문양의 색은 고정색.
                    index++;
                }
            }

            // 색 리스트
            UIScrollView colorScrollView = trContext.Find("ColorScrollView").GetComponent<UIScrollView>();

            for (int i = 0, max = colors.Count; i < max; i++)
            {
                // 색 리스트 추가
                AddEmpireColorSelector(int.Parse(colors[i], System.Globalization.NumberStyles.HexNumber), i, colorScrollView.gameObject);
            }
        }

        // Runs on every Refresh, so switching tabs also redraws the preview.
        empireMark.Init(mark_shape, mark_shape_color, mark_pattern, mark_pattern_color);

        // Both colour tabs show the same colour list; only SelectColor treats them differently.
        if (cate == "shape")
        {
            trContext.Find("MarkScrollView").gameObject.SetActive(true);
            trContext.Find("ColorScrollView").gameObject.SetActive(false);
        }
        else if (cate == "shape_color")
        {
            trContext.Find("MarkScrollView").gameObject.SetActive(false);
            trContext.Find("ColorScrollView").gameObject.SetActive(true);
        }
        else if (cate == "pattern_color")
        {
            trContext.Find("MarkScrollView").gameObject.SetActive(false);
            trContext.Find("ColorScrollView").gameObject.SetActive(true);
        }
    }
	
	// 마크 추가
	public void AddEmpireMarkSelector(int _mark_shape, int _mark_shape_color, int _mark_pattern, int _mark_pattern_color, int _index, GameObject objScrollView = null)
	{
		GameObject go = ResourceManager.Instance.CreateObject("UI", "EmpireMarkSelector", objScrollView, false);
		EmpireMarkSelector comp = go.GetComponent<EmpireMarkSelector>();
		comp.Init(this, _mark_shape, _mark_shape_color, _mark_pattern, _mark_pattern_color, _index);
	}

    // 색 추가
    public void AddEmpireColorSelector(int _color, int _index, GameObject objScrollView=null)
    {
        GameObject go = ResourceManager.Instance.CreateObject("UI", "EmpireColorSelector", objScrollView, false);
        EmpireColorSelector comp = go.GetComponent<EmpireColorSelector>();
        comp.Init(this, _color, _index);
    }

    // 탭 버튼 선택시
    public void SelectTabButton(int _tabId)
	{
		// Ids other than 1–3 keep the current tab but still refresh.
		if (_tabId == 1) cate = "shape";
        else if (_tabId == 2) cate = "shape_color";
        else if (_tabId == 3) cate = "pattern_color";

		Refresh();
	}

    // 마크 도형 선택시
    public void SelectMarkShape(int _mark_shape, int _mark_pattern) {
        // Colours are kept, so a new shape keeps the chosen shape and pattern colours.
        mark_shape = _mark_shape;
        mark_pattern = _mark_pattern;
        empireMark.Init(mark_shape, mark_shape_color, mark_pattern, mark_pattern_color);
    }

    // 색 선택시
    public void SelectColor(int _color) {

        // On the "shape" tab neither colour changes, but the preview is still re-initialised.
        if (cate == "shape_color")
            mark_shape_color = _color;
        else if (cate == "pattern_color")
            mark_pattern_color = _color;

        empireMark.Init(mark_shape, mark_shape_color, mark_pattern, mark_pattern_color);
    }

    public void OnClickRandom() {

        // The integer Random.Range excludes its maximum, so shape falls in 1..6. The pattern bound
        // depends on the shape drawn, for example 1..15 for shape 2.
        mark_shape = UnityEngine.Random.Range(1, shapeCounts.Count + 1);
        mark_pattern = UnityEngine.Random.Range(1, shapeCounts[mark_shape - 1] + 1);
        // Any of the 160 palette entries, drawn independently for shape and pattern colour.
        mark_shape_color = int.Parse(colors[UnityEngine.Random.Range(0, colors.Count)], System.Globalization.NumberStyles.HexNumber);
        mark_pattern_color = int.Parse(colors[UnityEngine.Random.Range(0, colors.Count)], System.Globalization.NumberStyles.HexNumber);

        empireMark.Init(mark_shape, mark_shape_color, mark_pattern, mark_pattern_color);
    }

    public void OnClickConfirm()
    {
        if (objParent != null)
        {
            // No value is sent with the message; the chosen mark stays in this modal's public
            // fields.
            objParent.SendMessage("SetEmpireMark");
            OnClose();
        }
    }
}

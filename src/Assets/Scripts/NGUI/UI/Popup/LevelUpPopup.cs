/*
 * Pages through a user level-up card followed by one card per leveled adjutant. Step 0 is the user
 * card and step n shows adjutant n-1; when the before and after levels are equal, Init starts at
 * step 1 and skips the user card. Each click after a 0.8-second delay advances step. Once step
 * passes the adjutant count, the popup hides when auto_close is set and notifies the parent
 * through NextPopupCallback.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelUpPopup : MonoBehaviour {

    public Transform trBgCircle;

    public GameObject objAdjutantBg;
    public UISprite spAdjutantImage;

    public GameObject objUserBg;
    public UILabel lbUserLevel;
    public UILabel lbUserLevelUpDesc;
    public UILabel lbLevelUp;

    GameObject parentObj;
    int before_userlevel;
    int after_userlevel;

    /// <summary>
    /// Filled by copying the caller's lists, so later changes to those lists do not affect the
    /// pages. adjutant_levels is read at the same index as adjutant_ids and needs at least as many
    /// entries.
    /// </summary>
    List<int> adjutant_ids = new List<int>();
    List<int> adjutant_levels = new List<int>();

    int step;

    float clickOkTime;

    bool auto_close = true;

    public void Init(GameObject _parentObj, int _before_userlevel, int _after_userlevel, List<int> _adjutant_ids, List<int> _adjutant_levels, bool _auto_close)
    {
        parentObj = _parentObj;
        before_userlevel = _before_userlevel;
        after_userlevel = _after_userlevel;
        adjutant_ids.Clear();
        for (int i = 0, imax = _adjutant_ids.Count; i < imax; i++)
        {
            adjutant_ids.Add(_adjutant_ids[i]);
        }
        adjutant_levels.Clear();
        for (int i = 0, imax = _adjutant_levels.Count; i < imax; i++)
        {
            adjutant_levels.Add(_adjutant_levels[i]);
        }

        if (before_userlevel == after_userlevel)
        {
            step = 1;
        }
        else
        {
            step = 0;
        }

        auto_close = _auto_close;

        ShowLevelUp();
    }

    public void ShowLevelUp()
    {
        clickOkTime = Time.time + 0.8f; // 0.8초 지난 후부터 누르면 창 닫히도록

        if (step == 0)
        {
            trBgCircle.localPosition = new Vector3(0, 70, 0);
            objAdjutantBg.SetActive(false);
            objUserBg.SetActive(true);

            lbUserLevel.text = after_userlevel.ToString();
            lbUserLevelUpDesc.text = "[777777]최대 에너지 [ffffff]+1[-] 증가\n스킬 카드 보관량 [ffffff]+3[-] 증가[-]";
            lbLevelUp.text = string.Format("{0} [00eaff]Lv.{1}[-] 업그레이드!", GenericSingleton<UserInfo>.Instance.nickname, after_userlevel);

            SoundManager.Instance.PlayUISound("플레이어 레벨업 효과음");
        }
        else if (step <= adjutant_ids.Count)
        {
            trBgCircle.localPosition = new Vector3(0, 0, 0);
            objAdjutantBg.SetActive(true);
            objUserBg.SetActive(false);

            // An adjutant id missing from adjutantInfos leaves the previous image and caption in
            // place, though the sound still plays.
            if (GameManager.Instance.adjutantInfos.ContainsKey(adjutant_ids[step - 1]))
            {
				ResourceManager.Instance.SetSpriteAtlas("CommonAdjutantAtlas", spAdjutantImage);
                // Ids are padded to three digits, so id 7 gives "adjutantsay_ch007".
                spAdjutantImage.spriteName = string.Format("adjutantsay_ch{0:000}",adjutant_ids[step - 1]);
                lbLevelUp.text = string.Format("{0} [00eaff]Lv.{1}[-] 업그레이드!", GameManager.Instance.adjutantInfos[adjutant_ids[step - 1]].name, adjutant_levels[step - 1]);
            }

            SoundManager.Instance.PlayUISound("부관 레벨업 효과음");
        }
    }

    public void OnClick()
    {
        if (clickOkTime > 0 && clickOkTime < Time.time)
        {
            step++;

            // With levels 5 to 6 and two adjutants, clicks move step from 0 to 1 to 2. The third
            // click makes step 3, which exceeds 2 and ends the sequence.
            if (step > adjutant_ids.Count)
            {
                if (auto_close)
                {
                    gameObject.SetActive(false);
                }

                if (parentObj != null)
                {
                    parentObj.SendMessage("NextPopupCallback");
                }
            }
            else
            {
                ShowLevelUp();
            }
        }
    }
}

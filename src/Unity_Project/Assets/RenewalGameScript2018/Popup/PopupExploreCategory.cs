/*
 * Drives one explore category button from cached explore info and user progress: title, background
 * sprites, a count label and a lock icon. The explore id is set on the component, and Init is
 * called by the explore screen on each refresh. A click shows a notice for locked categories, or
 * for the empire category when the user has no empire, and otherwise opens that explore's stages
 * on the screen.
 */
using UnityEngine;
using SimpleJSON;

public class PopupExploreCategory : MonoBehaviour {
    /// <summary>
    /// Key into the game manager's explore info table; it is not set by Init.
    /// </summary>
    public int exploreid;
    public UISprite spBg;
    public UIButton btnBg;
    public UISprite spPicture;
    public UILabel lbTitle;
    public UILabel lbCount;
    public UISprite spLocked;

    PopupExplore popupExplore;
    /// <summary>
    /// Starts locked, so a button whose id has no cached info still reports "locked" when clicked.
    /// </summary>
    public bool locked = true;

    /// <summary>
    /// Set only for unlocked categories; it stays empty while locked.
    /// </summary>
    string exploretype = string.Empty;

    public void Init(PopupExplore _popupExplore)
    {
        popupExplore = _popupExplore;
        // An unknown id leaves every label, sprite and flag as it was.
        if (GameManager.Instance.exploreInfos.ContainsKey(exploreid))
        {
            ExploreInfo info = GameManager.Instance.exploreInfos[exploreid];

            locked = info.locked;

            if (!info.locked)
            {
                // 이름
                lbTitle.text = info.explorename;

                lbCount.gameObject.SetActive(true);
                spLocked.gameObject.SetActive(false);

                exploretype = info.exploretype;

                if (info.exploretype == "empire")
                {
                    spBg.spriteName = "explore_story";
                    btnBg.normalSprite = "explore_story";
                    btnBg.hoverSprite = "explore_story2";
                    btnBg.pressedSprite = "explore_story2";

                    // The empire category counts raid stages cleared against the raid's stage
                    // count.
                    lbCount.text = GenericSingleton<UserInfo>.Instance.empire_explore_stageclearcount + "/" + GenericSingleton<UserInfo>.Instance.empire_explore_stagecount;

                }
                else
                {
                    spBg.spriteName = "explore_cate";
                    btnBg.normalSprite = "explore_cate";
                    btnBg.hoverSprite = "explore_cate2";
                    btnBg.pressedSprite = "explore_cate2";

                    // Other categories show the cleared stage id against the number of stages,
                    // with 0 when the user has no progress record.
                    int cleared_stageid = 0;
                    if (GenericSingleton<UserInfo>.Instance.exploresData.ContainsKey(exploreid))
                    {
                        cleared_stageid = GenericSingleton<UserInfo>.Instance.exploresData[exploreid].cleared_stageid;
                    }

                    lbCount.text = cleared_stageid + "/" + info.exploreStageInfos.Count;
                }
            }
            else
            {
                // The colour tag greys out the title of a locked category.
                lbTitle.text = "[727272]" + info.explorename + "[-]";

                spBg.spriteName = "explore_cate_lock";
                btnBg.normalSprite = "explore_cate_lock";
                btnBg.hoverSprite = "explore_cate_lock";
                btnBg.pressedSprite = "explore_cate_lock";

                lbCount.gameObject.SetActive(false);
                spLocked.gameObject.SetActive(true);
            }
        }
    }

    public void OnClick()
    {
        // The lock check comes first, so a locked category shows the update notice even for the
        // empire type.
        if (locked)
        {
            GameObject obj = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true);
            if (obj != null)
            {
                obj.SetActive(true);
                obj.GetComponent<ConfirmPopup>().Init(null, null, "업데이트 준비중입니다.");
            }
        }
        else if (exploretype == "empire" && GenericSingleton<UserInfo>.Instance.empireno == 0) {
            // Reached for an unlocked empire category when the user's empireno is 0.
            GameObject obj = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true);
            if (obj != null)
            {
                obj.SetActive(true);
                obj.GetComponent<ConfirmPopup>().Init(null, null, "제국 토벌전은 제국에 가입해야 입장할 수 있습니다.");
            }
        }
        else
        {
            // Hands the id to the explore screen, which switches to the stage view and refreshes.
            popupExplore.ShowStages(exploreid);
        }
    }
}

/*
 * Shows a league promotion or demotion result. Init resolves the tier name, picks the up or down
 * sprites, text and sound, flags that a ranking notice is required, and arms a 0.8-second click
 * delay. After that delay, a click hides the popup when auto_close is set and asks the parent to
 * continue through NextPopupCallback.
 */
using UnityEngine;

public class LeagueUpPopup : MonoBehaviour
{
    public UISprite spLeagueArrow;
    public UISprite spLeagueLevelUpTitle;
    public UILabel lbLeagueLevelUpLabel;
    public UISprite spLeagueShadow;
    public UISprite spLeagueEmblem;

	GameObject parentObj;
	bool league_up = true;
    int after_league = 0;
	int after_league_tier = 0;
    float clickOkTime;

	bool auto_close = true;

	public void Init(GameObject _parentObj, int _after_league, int _after_league_tier, bool _league_up, bool _auto_close)
    {
        parentObj = _parentObj;
        after_league = _after_league;
		after_league_tier = _after_league_tier;
		league_up = _league_up;

		string clan_name = string.Empty;
		// If the league or tier is missing from the tables, the message is built with an empty
		// name instead of failing.
		if (GameManager.Instance.leagueInfos.ContainsKey(after_league))
		{
			LeagueInfo league_info = GameManager.Instance.leagueInfos[after_league];
			if(league_info.leagueTierInfos.ContainsKey(after_league_tier))
			{
				LeagueTierInfo league_tier_info = league_info.leagueTierInfos[after_league_tier];
				clan_name = league_tier_info.tier_name;
			}
		}

		if(league_up)
		{
			spLeagueArrow.spriteName = "league_upline";
			spLeagueLevelUpTitle.spriteName = "league_text_up";
			lbLeagueLevelUpLabel.text = string.Format("[9e9e9e][ffffff]{0}[-]로 올라갔습니다.[-]", clan_name);
			spLeagueShadow.spriteName = "league_uplight";
			// The emblem uses the league number, not the tier, padded to two digits: league 3
			// gives "offense_03_l".
			spLeagueEmblem.spriteName = string.Format("offense_{0:00}_l", after_league);

			SoundManager.Instance.PlayUISound("리그 진급");
		}
		else
		{
			spLeagueArrow.spriteName = "league_downline";
			spLeagueLevelUpTitle.spriteName = "league_text_down";
			lbLeagueLevelUpLabel.text = string.Format("[9e9e9e][ffffff]{0}[-]로 내려갔습니다.[-]", clan_name);
			spLeagueShadow.spriteName = "league_downshadow";
			spLeagueEmblem.spriteName = string.Format("offense_{0:00}_l", after_league);

			SoundManager.Instance.PlayUISound("리그 강등");
		}

		ResourceManager.Instance.SetSpriteAtlas("PlayerEmblemAtlas", spLeagueEmblem);

        auto_close = _auto_close;

        clickOkTime = Time.time + 0.8f; // 0.8초 지난 후부터 누르면 창 닫히도록

        GenericSingleton<UserInfo>.Instance.ranking_notify_required = 1;
    }

    public void OnClick()
    {
        // clickOkTime stays 0 until Init runs, so clicks before Init are ignored, and so are
        // clicks within 0.8 seconds after it.
        if (clickOkTime > 0 && clickOkTime < Time.time)
        {
            if (auto_close)
            {
                gameObject.SetActive(false);
            }

            if (parentObj != null)
            {
                // SendMessage depends on the parent object having a method named
                // NextPopupCallback.
                parentObj.SendMessage("NextPopupCallback");
            }
        }
    }
}

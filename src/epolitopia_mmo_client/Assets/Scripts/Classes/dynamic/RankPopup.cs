/*
 * Row widgets for the ranking popup: empire rows, league selector tabs, player rows and rank
 * reward rows, each filled by its Init from values passed in by RankPopup. Rank labels share one
 * rule: ranks 1 to 100 show as a place, larger ranks as a top percentage of the ranked count, and
 * a rank of 0 or less, or a larger rank with no count, as none. Player rows can also edit the
 * player's own introduction, sent to the login server with RankPopup handling the response. League
 * tabs call back RankPopup.SelectLeague, and reward rows highlight the tier the player's rank
 * falls into.
 */
using UnityEngine;

public class RankPopupEmpireItem : MonoBehaviour {
    public UISprite spBg;
    public EmpireMark empireMark;
    public UILabel lbEmpirename;
    public UILabel lbScore;
    public UILabel lbScorePointLabel;
    public UILabel lbRankLabel;

    private long empireno;
    private RankPopup rankPopup;

    public void Init(RankPopup _rankPopup,
                     long _empireno, string _empirename,
                     int _mark_shape, int _mark_shape_color, int _mark_pattern, int _mark_pattern_color,
                     int _score, int _rank, int _rankcount) {
        rankPopup = _rankPopup;
        empireno = _empireno;

        // The player's own empire gets the highlighted background.
        if (GenericSingleton<UserInfo>.Instance.empireno == empireno) {
            spBg.spriteName = "basic_popup_rainking_back1";
        } else {
            spBg.spriteName = "basic_popup_rainking_back2";
        }

        empireMark.Init(_mark_shape, _mark_shape_color, _mark_pattern, _mark_pattern_color);
        lbEmpirename.text = _empirename;

        lbScore.text = _score.ToString();
        lbScorePointLabel.text = "점";
        
        // Rank 150 of 1000 gives 100 * 150 / 1000 = 15 percent; the integer division truncates.
        if (_rank > 0) {
            if (_rank <= 100) {
                lbRankLabel.text = _rank + " 위";
            } else if (_rankcount > 0) {
                lbRankLabel.text = "상위 " + (100 * _rank / _rankcount) + "%";
            } else {
                lbRankLabel.text = "없음";
            }
        } else {
            lbRankLabel.text = "없음";
        }
    }
    
    public void OnClick() {
        GameObject go = UIManager.Instance.GetInstantPanelPopup("UI", "PopupEmpireManage", true);
        go.SetActive(true);
        go.GetComponent<PopupEmpireManage>().Init(empireno);
    }
}

public class RankPopupLeaqueItem : MonoBehaviour {
    public UISprite spEmblem;
    public UISprite spEmblemBg;
    public UILabel lbLeagueName;
    public UILabel lbLeagueScore;
    
    RankPopup rankPopup;
    bool isSelected = false;
    /// <summary>
    /// Set in the inspector; picks the emblem sprite, so league 3 gives offense_03_l, and the
    /// LeagueInfo whose name and minimum score are shown.
    /// </summary>
    public int league_id = 1;

    public void Init(RankPopup _rankPopup, bool _isSelected) {
        rankPopup = _rankPopup;
        
        spEmblem.spriteName = string.Format("offense_{0:00}_l", league_id);
		ResourceManager.Instance.SetSpriteAtlas("PlayerEmblemAtlas", spEmblem, false);
        
        if (GameManager.Instance.leagueInfos.ContainsKey(league_id)) {
            LeagueInfo leagueInfo = GameManager.Instance.leagueInfos[league_id];

            lbLeagueName.text = leagueInfo.name;
			lbLeagueScore.text = leagueInfo.min_score + "+";
        }
        
        SetSelected(_isSelected);
    }
    
    public void OnClick() {
        // Passes 1 as the second argument; the highlight is changed only through SetSelected.
        rankPopup.SelectLeague(league_id, 1);
        SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
    }
    
    /// <summary>
    /// A selected tab shows a larger emblem, 0.4 against 0.3 scale, and the emblem background.
    /// </summary>
    public void SetSelected(bool _isSelected) {
        isSelected = _isSelected;
        if (isSelected) {
            spEmblem.transform.localScale = new Vector3(0.4f, 0.4f, 1);
            spEmblemBg.gameObject.SetActive(true);
        } else {
            spEmblem.transform.localScale = new Vector3(0.3f, 0.3f, 1);
            spEmblemBg.gameObject.SetActive(false);
        }
    }
}

public class RankPopupPlayerItem : MonoBehaviour {
    public UISprite spBg;
    public UISprite spEmblem;
	public UILabel lbNickname;
	public UILabel lbLevel;
    public UISprite spProfileIcon;
	public UILabel lbScore;
	public UILabel lbScorePointLabel;
	public UILabel lbRankLabel;
    
    
    public UIButton btnSetIntro;
    public UILabel lbIntro;
    
    /// <summary>
    /// Kept from Init for OnClick, OnClickSetIntro and SetIntro.
    /// </summary>
    long accountno;
    int rank;
    int rank_accum;

    RankPopup rankPopup;

    /// <summary>
    /// True after a first tap on the intro button has focused the field; the next tap saves.
    /// </summary>
    bool editIntro = false;
    public InputLabel inputIntro;
    
    
    public void Init(RankPopup _rankPopup,
                     long _accountno, string _nickname, int _level, int _score, int _rank, int _rankcount, bool its_me,
                     bool accum_rank, int _rank_accum, int _ranking_point_accum, string _intro) {
        rankPopup = _rankPopup;
        
        accountno = _accountno;
        rank = _rank;
        rank_accum = _rank_accum;
        editIntro = false;

        // The emblem league is derived from the accumulated points and accumulated rank in both
        // views.
        int league_group = 1, league_score = 1, league_id = 1;
        GameManager.Instance.GetRankingLeagueInfo(_ranking_point_accum, _rank_accum, out league_group, out league_score, out league_id);
        spEmblem.spriteName = string.Format("offense_{0:00}_s", league_id);
        ResourceManager.Instance.SetSpriteAtlas("PlayerEmblemAtlas", spEmblem, false);
        
		// The normal view uses the current score and rank; the accumulated view uses the
		// accumulated points and rank and adds the introduction.
		if (!accum_rank) {
			spBg.spriteName = its_me ? "basic_popup_rainking_back1" : "basic_popup_rainking_back2";
			
			lbNickname.text = _nickname;
			lbLevel.text = "Lv. " + _level;
			
			lbScore.text = _score.ToString ();
            lbScorePointLabel.text = "점";
			
			if (_rank > 0) {
				if (_rank <= 100) {
                    lbRankLabel.text = _rank + " 위";
				} else if (_rankcount > 0) {
					lbRankLabel.text = "상위 " + (100 * _rank / _rankcount) + "%";
				} else {
					lbRankLabel.text = "없음";
				}
			} else {
				lbRankLabel.text = "없음";
			}
		} else {
            spBg.spriteName = its_me ? "basic_popup_rainking_back1" : "basic_popup_rainking_back2";
			lbNickname.text = _nickname;
			lbLevel.text = "Lv. " + _level;
			
			lbScore.text = _ranking_point_accum.ToString ();
            lbScorePointLabel.text = "점";
			
			if (rank_accum > 0) {
				if (rank_accum <= 100) {
                    lbRankLabel.text = rank_accum + " 위";
				} else if (_rankcount > 0) {
					lbRankLabel.text = "상위 " + (100 * rank_accum / _rankcount) + "%";
				} else {
					lbRankLabel.text = "없음";
				}
			} else {
				lbRankLabel.text = "없음";
			}

            // Only the player's own row shows the intro edit button.
            if (GenericSingleton<UserInfo>.Instance.accountno == accountno) {
                btnSetIntro.gameObject.SetActive(true);
            } else {
                btnSetIntro.gameObject.SetActive(false);
            }

            // Only accumulated ranks 1 to 20 show a stored intro, and only when it has at least 10
            // characters, else a placeholder; these rows use the lighter text color either way,
            // while other rows always show the placeholder in gray.
            if (rank_accum > 0 && rank_accum <= 20) {
                if (_intro.Length < 10) {
                    inputIntro.mInput.value = "소개말이 없습니다.";
                } else {
                    inputIntro.mInput.value = _intro;
                }

                lbIntro.gradientTop = new Color32(152, 175, 185, 255);
                lbIntro.gradientBottom = new Color32(152, 175, 185, 255);
            } else {
                inputIntro.mInput.value = "소개말이 없습니다.";
                lbIntro.gradientTop = new Color32(99, 99, 99, 255);
                lbIntro.gradientBottom = new Color32(99, 99, 99, 255);
            }
		}
    }
    
    public void OnClick() {
        rankPopup.ShowProfileDetail(spProfileIcon.transform, accountno);
    }

    /// <summary>
    /// Two-tap toggle: the first tap focuses the field when the accumulated rank is 1 to 20, and
    /// the second saves through SetIntro and unfocuses.
    /// </summary>
    public void OnClickSetIntro() {
        if (!editIntro) {
            // A rank_accum of 0 means unranked.
            if(rank_accum == 0 || rank_accum > 20) {
                UIManager.Instance.ShowInstantMessage (string.Format ("누적 랭킹 20위 내의 플레이어만 소개말을 작성할 수 있습니다."), 2);
            } else {
                inputIntro.mInput.isSelected = true;
                editIntro = true;
            }
        } else {
            SetIntro();
            inputIntro.mInput.isSelected = false;
        }
    }

    /// <summary>
    /// Acts only on the player's own row; the text length must lie within the InputLabel's
    /// minLength and maxLength before it is sent, and editIntro is cleared whether or not it was
    /// sent.
    /// </summary>
    public void SetIntro() {
        if (GenericSingleton<UserInfo>.Instance.accountno == accountno) {
            if (inputIntro.mInput.value.Length > inputIntro.maxLength) {
                UIManager.Instance.ShowInstantMessage(string.Format ("소개말은 최대 {0}글자 이내여야 합니다.", inputIntro.maxLength), 2);
            } else if (inputIntro.mInput.value.Length < inputIntro.minLength) {
                UIManager.Instance.ShowInstantMessage(string.Format ("소개말은 최소 {0}글자 이상이어야 합니다.", inputIntro.minLength), 2);
            } else {
                // The form carries only the intro; RankPopup is passed as the handler for the
                // server response.
                WWWForm form = new WWWForm();
                form.AddField("intro", inputIntro.mInput.value);
                NetworkManager.Instance.SendPacketToLoginServer(rankPopup, "set_player_intro", form, true);
            }
            editIntro = false;
        }
    }
}

public class RankPopupRankRewardItem : MonoBehaviour {
    public UISprite spBg;
    public UILabel lbTitle;
    public UILabel lbStarCredit;
    public UILabel lbSkillCard;

    int rank_reward_id;
    
    /// <summary>
    /// my_rank and all_rankcount are the player's own rank and the ranked total, used only to
    /// choose the highlight.
    /// </summary>
    public void Init(int _rank_reward_id, int my_rank, int all_rankcount) {
        rank_reward_id = _rank_reward_id;
        
        if (GameManager.Instance.rankRewardInfos.ContainsKey(rank_reward_id)) {
            RankRewardInfo rankRewardInfo = GameManager.Instance.rankRewardInfos[rank_reward_id];
            
            lbTitle.text = rankRewardInfo.title;
			lbStarCredit.text = string.Format("{0:#,##0}", rankRewardInfo.starcredit);
            // Classes 5 and 4 have their own labels; any other class uses the common label.
            if (rankRewardInfo.skillcard_class == 5) {
                lbSkillCard.text = string.Format("최고급 스킬카드 +{0}장", rankRewardInfo.skillcard_count);
            } else if (rankRewardInfo.skillcard_class == 4) {
                lbSkillCard.text = string.Format("고급 스킬카드 +{0}장", rankRewardInfo.skillcard_count);
            } else {
                lbSkillCard.text = string.Format("일반 스킬카드 +{0}장", rankRewardInfo.skillcard_count);
            }
            
            bool it_is_me = false;
            // Stays 100 when the count is unknown; rank 150 of 1000 gives 15.
            int my_rank_percentage = 100;

            if (all_rankcount > 0) {
                my_rank_percentage = (100 * my_rank / all_rankcount);
            }

            // Ranks 1 to 100 match by absolute range, where max_rank is the lower bound and
            // min_rank the upper, so max_rank 4 and min_rank 10 cover ranks 4 to 10; entries with
            // min_rank 0 never match here.
            if (my_rank > 0 && my_rank <= 100) {
                if (rankRewardInfo.min_rank > 0 && rankRewardInfo.max_rank <= my_rank && rankRewardInfo.min_rank >= my_rank) {
                    it_is_me = true;
                }
            } else {
                // Beyond rank 100 the percentage is matched the same way between max_rank_percent
                // and min_rank_percent; a rank of 0 or less matches no row.
                if (my_rank > 0 && rankRewardInfo.min_rank_percent > 0 && 
                    rankRewardInfo.max_rank_percent <= my_rank_percentage && rankRewardInfo.min_rank_percent >= my_rank_percentage) {
                    it_is_me = true;
                }
            }
            
            if (it_is_me) {
                spBg.spriteName = "basic_popup_rainkinginfo2_back1";
            } else {
                spBg.spriteName = "basic_popup_rainkinginfo2_back2";
            }
        }
    }
}

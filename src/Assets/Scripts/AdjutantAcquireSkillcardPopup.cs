/*
 * Plays a reveal sequence for one or more newly gained skillcards, one card per background tap.
 * Init records the card numbers in PlayerPrefs, hides every effect object and loads the skillcard
 * bundle before showing the first card. ShowAnimation sets showTime for the current card. Update
 * compares Time.time against showTime plus the configured delays to reveal the card and then the
 * class-specific ending effect, each once per card. OnClickBg moves to the next card, or
 * deactivates the popup after the last one. Later cards skip the opening effect by backdating
 * showTime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AdjutantAcquireSkillcardPopup : MonoBehaviour
{
	public UILabel lbTitle;
	public AdjutantSkillcard akillcard;
	/// <summary>
	/// Seconds after showTime before Update plays the success sound and the ending effects; later
	/// cards backdate showTime by this amount.
	/// </summary>
	public float startResultAnimationTime;
	/// <summary>
	/// Seconds after showTime before the title and the card itself appear.
	/// </summary>
	public float showSkillCardTime;
	/// <summary>
	/// Seconds after showTime during which background taps are ignored.
	/// </summary>
	public float skipTime;

	public GameObject objStartCommon;
	public GameObject objStartComposite;
	public GameObject objStartEnhance;
	public GameObject objStartBuy;

	public GameObject objEndCommon;
	public GameObject objEndCDClass;
	public GameObject objEndBClass;
	public GameObject objEndAClass;
	public GameObject objEndSClass;

	public UISprite spStartBuySkillcardBack;

	/// <summary>
	/// Card numbers to reveal in order; index points at the one currently shown.
	/// </summary>
	List<int> skillcardnos = new List<int>();
	int index;

	int skillcardno;
	int skillcardid;
	/// <summary>
	/// Class of the card being shown, read from user data: 1 and 2 share one ending effect, 3, 4
	/// and 5 and up each get their own.
	/// </summary>
	int skillcardclass = 1;
	string startingMode = "composite";
	string buyClass = "B";
	string buyRole = "R";
	
	/// <summary>
	/// Time.time the current card's timers count from; 0 means no card has started, which keeps
	/// both Update and OnClickBg idle.
	/// </summary>
	float showTime;
	/// <summary>
	/// These three flags make each timed step run once per card; ShowAnimation clears all of them.
	/// </summary>
	bool endingAniPlay;
	bool showingSkillCard;
	bool skipTouch;
	
	public void Init(List<int> _skillcardnos, string _startingMode, string _buyClass, string _buyRole)
	{
		skillcardnos = _skillcardnos;
		startingMode = _startingMode;
		buyClass = _buyClass;
		buyRole = _buyRole;
		index = 0;
		skillcardno = 0;
		showTime = 0f;
		
		// Appends each number to the stored comma list, so the text begins with a comma when the
		// key was absent: cards 7 and 9 give ",7,9", and existing ",3" becomes ",3,7,9".
		string strSkillcardnos = string.Empty;
		string playerprefkey = "NewSkillcardArray";
		if (PlayerPrefs.HasKey(playerprefkey))
		{
			strSkillcardnos = PlayerPrefs.GetString(playerprefkey);
		}
		for (int i = 0, max = skillcardnos.Count; i < max; ++i)
		{
			strSkillcardnos += "," + skillcardnos[i];
		}
		PlayerPrefs.SetString(playerprefkey, strSkillcardnos);
		PlayerPrefs.Save();
		
		// Everything stays hidden until the bundle has loaded and the first card starts.
		lbTitle.gameObject.SetActive(false);
		akillcard.gameObject.SetActive(false);
		objEndCommon.SetActive(false);
		objEndCDClass.SetActive(false);
		objEndBClass.SetActive(false);
		objEndAClass.SetActive(false);
		objEndSClass.SetActive(false);
		objStartCommon.SetActive(false);
		objStartComposite.SetActive(false);
		objStartEnhance.SetActive(false);
		objStartBuy.SetActive(false);
		
		StartCoroutine(LoadData());
	}

	IEnumerator LoadData()
	{
		// The bundle must be loaded before the first card is shown; with an empty list no card
		// starts and showTime stays 0.
		yield return StartCoroutine(ResourceManager.Instance.CoLoadBundleFile("adjutantskillcard"));

		if (skillcardnos.Count > 0)
		{
			ShowAnimation(skillcardnos[0], true);
		}
	}
	
	public void OnClickBg()
	{
		if (!skipTouch)
		{
			// A tap counts only after a card has started and skipTime has passed; skipTouch then
			// ignores further taps until ShowAnimation clears it.
			if (showTime > 0f && showTime + skipTime < Time.time)
			{
				skipTouch = true;				
				
				// Advances while another card remains; on the last card, or with an empty list,
				// the popup is deactivated.
				if (skillcardnos.Count > 0  && index < skillcardnos.Count - 1)
				{
					index++;
					
					ShowAnimation(skillcardnos[index], false);
				}
				else
				{
					gameObject.SetActive(false);
				}
			}
		}
	}
		
	void Update()
	{
		// With showTime 10 and showSkillCardTime 1.5, the card appears on the first frame after
		// 11.5.
		if (!showingSkillCard && showTime > 0f && showTime + showSkillCardTime < Time.time) 
		{
			showingSkillCard = true;
			lbTitle.gameObject.SetActive(true);
			akillcard.gameObject.SetActive(true);
			akillcard.Init(skillcardid, skillcardclass);
			
			// Passing true includes inactive children, and ResetToBeginning makes every tween
			// replay from its start for each card.
			UITweener[] twes = akillcard.GetComponentsInChildren<UITweener>(true);
			for (int i = 0, max = twes.Length; i < max; ++i)
			{
				twes[i].ResetToBeginning();
				twes[i].Play(true);
			}
			UITweener[] twes2 = lbTitle.GetComponentsInChildren<UITweener>(true);
			for (int i = 0, max = twes2.Length; i < max; ++i)
			{
				twes2[i].ResetToBeginning();
				twes2[i].Play(true);
			}
		}
		
		if (!endingAniPlay && showTime > 0f && showTime + startResultAnimationTime < Time.time) 
		{
			endingAniPlay = true;
			SoundManager.Instance.PlayUISound("스킬카드 - 강화 성공 효과음");

			objEndCommon.SetActive(true);
			
			UITweener[] twes = objEndCommon.GetComponentsInChildren<UITweener>(true);
			for (int i = 0, max = twes.Length; i < max; ++i)
			{
				twes[i].ResetToBeginning();
				twes[i].Play(true);
			}
			
			// Exactly one class effect is added on top of the common one; the title text uses the
			// same numbers, with 5 shown as S.
			if (skillcardclass <= 2)
			{
				objEndCDClass.SetActive(true);
				
				UITweener[] twes2 = objEndCDClass.GetComponentsInChildren<UITweener>(true);
				for (int i = 0, max = twes2.Length; i < max; ++i)
				{
					twes2[i].ResetToBeginning();
					twes2[i].Play(true);
				}
			} else if (skillcardclass == 3)
			{
				objEndBClass.SetActive(true);

				UITweener[] twes2 = objEndBClass.GetComponentsInChildren<UITweener>(true);
				for (int i = 0, max = twes2.Length; i < max; ++i)
				{
					twes2[i].ResetToBeginning();
					twes2[i].Play(true);
				}
			} else if (skillcardclass == 4)
			{
				objEndAClass.SetActive(true);

				UITweener[] twes2 = objEndAClass.GetComponentsInChildren<UITweener>(true);
				for (int i = 0, max = twes2.Length; i < max; ++i)
				{
					twes2[i].ResetToBeginning();
					twes2[i].Play(true);
				}
			} else if (skillcardclass >= 5)
			{
				objEndSClass.SetActive(true);

				UITweener[] twes2 = objEndSClass.GetComponentsInChildren<UITweener>(true);
				for (int i = 0, max = twes2.Length; i < max; ++i)
				{
					twes2[i].ResetToBeginning();
					twes2[i].Play(true);
				}
			}
		}
	}

	/// <summary>
	/// Starts the sequence for one card. It resets the timing flags, hides the previous card's
	/// visuals and loads the card's id and class. On first open it also plays the opening effect
	/// for the starting mode.
	/// </summary>
	public void ShowAnimation(int _skillcardno, bool firstopen)
	{
		skillcardno = _skillcardno;

		if (firstopen)
		{
			showTime = Time.time;
		} else
		{
			// Backdating by startResultAnimationTime puts the ending step already due on the next
			// Update. The card step is also due then if showSkillCardTime is not longer, so both
			// appear at once. Taps are accepted immediately when skipTime is shorter than
			// startResultAnimationTime.
			showTime = Time.time - (startResultAnimationTime);
		}
		endingAniPlay = false;
		showingSkillCard = false;
		skipTouch = false;

		lbTitle.gameObject.SetActive(false);
		akillcard.gameObject.SetActive(false);
		objEndCommon.SetActive(false);
		objEndCDClass.SetActive(false);
		objEndBClass.SetActive(false);
		objEndAClass.SetActive(false);
		objEndSClass.SetActive(false);

		// If the number is missing from user data, the id, class and title keep the previous
		// card's values.
		if (GenericSingleton<UserInfo>.Instance.adjutantSkillcardsData.ContainsKey(skillcardno))
		{
			UserAdjutantSkillcardData userAdjutantSkillcardData = GenericSingleton<UserInfo>.Instance.adjutantSkillcardsData[skillcardno];
			skillcardid = userAdjutantSkillcardData.skillcardid;
			skillcardclass = userAdjutantSkillcardData.skillcardclass;

			if (skillcardclass == 5)
			{
				lbTitle.text = "[73cce7]S등급[-] 스킬카드를 획득하였습니다!";
			} else if (skillcardclass == 4)
			{
				lbTitle.text = "[73cce7]A등급[-] 스킬카드를 획득하였습니다!";
			} else if (skillcardclass == 3)
			{
				lbTitle.text = "[73cce7]B등급[-] 스킬카드를 획득하였습니다.";
			} else if (skillcardclass == 2)
			{
				lbTitle.text = "[73cce7]C등급[-] 스킬카드를 획득하였습니다.";
			} else
			{
				lbTitle.text = "[73cce7]D등급[-] 스킬카드를 획득하였습니다.";
			}
		}
		
		// The opening effects play only for the first card: objStartCommon always, plus the one
		// matching startingMode; an unknown mode adds none.
		if (firstopen)
		{
			objStartCommon.SetActive(false);
			objStartComposite.SetActive(false);
			objStartEnhance.SetActive(false);
			objStartBuy.SetActive(false);
			
			objStartCommon.SetActive(true);

			UITweener[] twes = objStartCommon.GetComponentsInChildren<UITweener>(true);
			for (int i = 0, max = twes.Length; i < max; ++i)
			{
				twes[i].ResetToBeginning();
				twes[i].Play(true);
			}
			
			if (startingMode == "composite")
			{
				objStartComposite.SetActive(true);
				
				UITweener[] twes2 = objStartComposite.GetComponentsInChildren<UITweener>(true);
				for (int i = 0, max = twes2.Length; i < max; ++i)
				{
					twes2[i].ResetToBeginning();
					twes2[i].Play(true);
				}
			} else if (startingMode == "enhance")
			{
				objStartEnhance.SetActive(true);
				
				UITweener[] twes2 = objStartEnhance.GetComponentsInChildren<UITweener>(true);
				for (int i = 0, max = twes2.Length; i < max; ++i)
				{
					twes2[i].ResetToBeginning();
					twes2[i].Play(true);
				}
			} else if (startingMode == "buy")
			{
				objStartBuy.SetActive(true);
				
				UITweener[] twes2 = objStartBuy.GetComponentsInChildren<UITweener>(true);
				for (int i = 0, max = twes2.Length; i < max; ++i)
				{
					twes2[i].ResetToBeginning();
					twes2[i].Play(true);
				}

				// For buy mode the back sprite is picked by role and, for role R, also by class;
				// an unlisted role, or an unlisted class under R, leaves the sprite as it was.
				if (buyRole == "R")
				{
					if (buyClass == "FS")
					{
						spStartBuySkillcardBack.spriteName = "skillcard_ef9";
					} else if (buyClass == "FA")
					{
						spStartBuySkillcardBack.spriteName = "skillcard_ef8";
					} else if (buyClass == "FB")
					{
						spStartBuySkillcardBack.spriteName = "skillcard_ef7";
					} else if (buyClass == "S")
					{
						spStartBuySkillcardBack.spriteName = "skillcard_ef6";
					} else if (buyClass == "A")
					{
						spStartBuySkillcardBack.spriteName = "skillcard_ef5";
					} else if (buyClass == "B")
					{
						spStartBuySkillcardBack.spriteName = "skillcard_ef4";
					}
				} else if (buyRole == "A")
				{
					spStartBuySkillcardBack.spriteName = "skillcard_ef1";
				} else if (buyRole == "P")
				{
					spStartBuySkillcardBack.spriteName = "skillcard_ef2";
				} else if (buyRole == "I")
				{
					spStartBuySkillcardBack.spriteName = "skillcard_ef3";
				}
			}
		}
	}
}

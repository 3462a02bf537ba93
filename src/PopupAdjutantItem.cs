/*
 * Shows one adjutant card on the adjutant manage page: name with level, portrait, the default
 * skill card's role icon and three additional skill card slots. Init copies the user's record for
 * the adjutant and looks up the adjutant and skill card tables. A conversation click hands the id
 * back to the owning PopupAdjutant and plays that adjutant's greeting voice; a panel click opens
 * the adjutant info popup.
 */
using UnityEngine;

public class PopupAdjutantItem : MonoBehaviour
{
	/// <summary>
	/// Set by Init and passed as the parent when the info popup opens.
	/// </summary>
	private PopupFullscreen					popupFullscreen;
	private PopupAdjutant					popupAdjutant;
	
	private int								idx;
	
	private int								adjutantid;
	private int								levelno;
	private int								exp;
	private int								expmax;
	
	private int								action_complete_time;
	private int								action_state;
	
	private int								additional_skillcardno1;
	private int								additional_skillcardno2;
	private int								additional_skillcardno3;
	private int								additional_skillcardid1;
	private int								additional_skillcardid2;
	private int								additional_skillcardid3;
	private int								additional_skillcardclass1;
	private int								additional_skillcardclass2;
	private int								additional_skillcardclass3;
	
	// for info
	private int								default_skillcardid;
	private int								adjutant_level;
	private int								adjutant_professional_type;
	
	public UILabel				lbName;
	
	public UISprite				spConversation;
	public UISprite				spPictureBg;
	public UISprite				spPicture;
	
	public UISprite				spSkillIconDefault;
	public UISprite				spSkillIconAdd1;
	public UISprite				spSkillIconAdd2;
	public UISprite				spSkillIconAdd3;
	
	public void Init(PopupFullscreen _popupFullscreen, PopupAdjutant _popupAdjutant, int _idx, int _adjutantid)
	{
		popupFullscreen				= _popupFullscreen;
		popupAdjutant				= _popupAdjutant;
		idx							= _idx;
		
		adjutantid					= _adjutantid;
		
		// The range check is on the slot index, but the lookup below is by adjutantid, which must
		// be a key of adjutantsData. An index out of range only stores the references and leaves
		// the card as it was.
		if(idx >= 0 && idx < GenericSingleton<UserInfo>.Instance.adjutantsData.Count)
		{		
			// Cards sit 240 units apart from x = -120, so slot 1 lands at 120.
			transform.localPosition	= new Vector3(-120+240*idx, -28, 0);
			
			UserAdjutantData userAdjutantData	= GenericSingleton<UserInfo>.Instance.adjutantsData[adjutantid];
			
			adjutantid							= userAdjutantData.adjutantid;
			levelno								= userAdjutantData.levelno;
			exp									= userAdjutantData.exp;
			expmax								= userAdjutantData.expmax;
			action_complete_time				= userAdjutantData.action_complete_time;
			
			additional_skillcardno1				= userAdjutantData.additional_skillcardno1;
			additional_skillcardno2				= userAdjutantData.additional_skillcardno2;
			additional_skillcardno3				= userAdjutantData.additional_skillcardno3;
			additional_skillcardid1				= userAdjutantData.additional_skillcardid1;
			additional_skillcardid2				= userAdjutantData.additional_skillcardid2;
			additional_skillcardid3				= userAdjutantData.additional_skillcardid3;
			additional_skillcardclass1			= userAdjutantData.additional_skillcardclass1;
			additional_skillcardclass2			= userAdjutantData.additional_skillcardclass2;
			additional_skillcardclass3			= userAdjutantData.additional_skillcardclass3;
			
			default_skillcardid					= 0;
			adjutant_level						= userAdjutantData.levelno;
			adjutant_professional_type			= 0;
			// show info-----------------------------
			if(GameManager.Instance.adjutantInfos.ContainsKey(adjutantid))
			{
				AdjutantInfo adjutantInfo		= GameManager.Instance.adjutantInfos[adjutantid];
				
				
				default_skillcardid				= adjutantInfo.default_skillcard;
				adjutant_professional_type		= adjutantInfo.professional_type;
				
				lbName.text						= adjutantInfo.name+" [60e5f5]Lv."+levelno+"[-]";
				spConversation.gameObject.SetActive(true);
				spPicture.gameObject.SetActive(true);
				// The id is zero-padded to three digits, so adjutant 12 uses adjutant_ch012.
				spPicture.spriteName			= string.Format("adjutant_ch{0:000}", adjutantid);				
				ResourceManager.Instance.SetSpriteAtlas("CommonAdjutantAtlas", spPicture, false, 1f);
				
				if(GameManager.Instance.adjutantSkillcardInfos.ContainsKey(default_skillcardid))
				{
					AdjutantSkillcardInfo adjutantSkillCardInfo = GameManager.Instance.adjutantSkillcardInfos[default_skillcardid];
					if(adjutantSkillCardInfo.role_type == 'A')
					{
						spSkillIconDefault.spriteName = "icon_skillcardicon_a2";
					}
					else if(adjutantSkillCardInfo.role_type == 'I')
					{
						spSkillIconDefault.spriteName = "icon_skillcardicon_i2";
					}
					else if(adjutantSkillCardInfo.role_type == 'P')
					{
						spSkillIconDefault.spriteName = "icon_skillcardicon_p2";
					}
				}
				
				string suffix						= string.Empty;
				if(additional_skillcardno1 > 0)
				{
					spSkillIconAdd1.alpha			= 1f;
					suffix							= "2";
				}
				else
				{
					spSkillIconAdd1.alpha			= 0.55f;
					suffix							= string.Empty;
				}
				if(adjutantInfo.additional_skillcard_role1 == 'A')
				{
					spSkillIconAdd1.spriteName		= "icon_skillcardicon_a"+suffix;
				}
				else if(adjutantInfo.additional_skillcard_role1 == 'I')
				{
					spSkillIconAdd1.spriteName		= "icon_skillcardicon_i"+suffix;
				}
				else if(adjutantInfo.additional_skillcard_role1 == 'P')
				{
					spSkillIconAdd1.spriteName		= "icon_skillcardicon_p"+suffix;
				}
				
				if(additional_skillcardno2 > 0)
				{
					spSkillIconAdd2.alpha			= 1f;
					suffix							= "2";
				}
				else
				{
					spSkillIconAdd2.alpha			= 0.55f;
					suffix							= string.Empty;
				}
				if(adjutantInfo.additional_skillcard_role2 == 'A')
				{
					spSkillIconAdd2.spriteName		= "icon_skillcardicon_a"+suffix;
				}
				else if(adjutantInfo.additional_skillcard_role2 == 'I')
				{
					spSkillIconAdd2.spriteName		= "icon_skillcardicon_i"+suffix;
				}
				else if(adjutantInfo.additional_skillcard_role2 == 'P')
				{
					spSkillIconAdd2.spriteName		= "icon_skillcardicon_p"+suffix;
				}
				
				if(additional_skillcardno3 > 0)
				{
					spSkillIconAdd3.alpha			= 1f;
					suffix							= "2";
				}
				else
				{
					spSkillIconAdd3.alpha			= 0.55f;
					suffix							= string.Empty;
				}
				if(adjutantInfo.additional_skillcard_role3 == 'A')
				{
					spSkillIconAdd3.spriteName		= "icon_skillcardicon_a"+suffix;
				}
				else if(adjutantInfo.additional_skillcard_role3 == 'I')
				{
					spSkillIconAdd3.spriteName		= "icon_skillcardicon_i"+suffix;
				}
				else if(adjutantInfo.additional_skillcard_role3 == 'P')
				{
					spSkillIconAdd3.spriteName		= "icon_skillcardicon_p"+suffix;
				}
			}
		}
	}
	
	/// <summary>
	/// Switches the owning popup to this adjutant's conversation with a random header, then plays
	/// the greeting for ids 1 to 12; other ids play no sound.
	/// </summary>
	public void OnClickConversation()
	{
		if(adjutantid > 0)
		{
			if(popupAdjutant != null)
			{
				popupAdjutant.ShowConversation(adjutantid, 0);
			}
			if(adjutantid == 1)
			{
				SoundManager.Instance.PlayUISound("01.나츠03인사_어서오세요통치자님반가워요");
			}
			else if(adjutantid == 2)
			{
				SoundManager.Instance.PlayUISound("02.카오릭04_반갑습니다. 통치자님");
			}
			else if(adjutantid == 3)
			{
				SoundManager.Instance.PlayUISound("03.오윈04_오늘은어떤가대장");
			}
			else if(adjutantid == 4)
			{
				SoundManager.Instance.PlayUISound("04.리즈07_통치자님 방문에감사드립니다");
			}
			else if(adjutantid == 5)
			{
				SoundManager.Instance.PlayUISound("05.로사나02_안녕");
			}
			else if(adjutantid == 6)
			{
				SoundManager.Instance.PlayUISound("06.클로이03_어서오세요통치자님반가워요-01");
			}
			else if(adjutantid == 7)
			{
				SoundManager.Instance.PlayUISound("07.발레로스04_반갑소");
			}
			else if(adjutantid == 8)
			{
				SoundManager.Instance.PlayUISound("08.슈헤이03_반갑소");
			}
			else if(adjutantid == 9)
			{
				SoundManager.Instance.PlayUISound("09.타이시04_안녕하시오");
			}
			else if(adjutantid == 10)
			{
				SoundManager.Instance.PlayUISound("10.알론03_안녕하십니까");
			}
			else if(adjutantid == 11)
			{
				SoundManager.Instance.PlayUISound("11.로라04_어서와");
			}
			else if(adjutantid == 12)
			{
				SoundManager.Instance.PlayUISound("12.하나01_안녕하세요통치자님");
			}
		}
	}
	
	/// <summary>
	/// Unlike the player info slot, this passes the owning popup and no data dictionaries to the
	/// info popup. The tutorial event fires even when the id is 0.
	/// </summary>
	public void OnClickAdjutantPanel()
	{
		if(adjutantid > 0)
		{
			GameObject objAdjutantInfoPopup = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantInfoPopup", true);
			if(objAdjutantInfoPopup != null) 
			{
				objAdjutantInfoPopup.SetActive(true);
				AdjutantInfoPopup popup = objAdjutantInfoPopup.GetComponent<AdjutantInfoPopup>();
				popup.Init(popupFullscreen, adjutantid, false);
			}
		}
		UIManager.Instance.sceneBase.SetTutorialEvent("clickadjutantinfo");
	}
}

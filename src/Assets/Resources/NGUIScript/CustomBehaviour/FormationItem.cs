/*
 * Draws one formation tile for the registry grid: a normal look with a one-time NEW badge when the
 * user's formation data marks it usable, or a dimmed locked look otherwise. A click either
 * registers the formation with the FormationRegistryPopup or names the research it needs.
 */
using UnityEngine;

public class FormationItem : MonoBehaviour
{
	public UISprite spBg;
	public UIButton btnBg;
	public UILabel lbName;
	public UISprite spImage;
	public UISprite spNew;
	public UILabel lbNewLabel;

	private int formationid;
	private int required_research;
	private bool usable;

	public void Init(FormationInfo formationInfo)
	{
		formationid = formationInfo.formationid;
		required_research = formationInfo.required_research;

		// With no user entry for this formation, no sprite or label is changed.
		if (GenericSingleton<UserInfo>.Instance.formationsData.ContainsKey(formationid))
		{
			usable = GenericSingleton<UserInfo>.Instance.formationsData[formationid].usable;

			if (usable)
			{
				spBg.spriteName = "formation_pan1";
				btnBg.normalSprite = "formation_pan1";
				btnBg.pressedSprite = "formation_pan1-2";
				btnBg.hoverSprite = "formation_pan1-2";

				lbName.text = formationInfo.formationname;
				spImage.spriteName = "F" + formationid;
				spImage.alpha = 1f;

				string textKeyIsKnownFormation = "IsKnownFormation" + formationid;
				int IsKnownFormation = 0;
				if (PlayerPrefs.HasKey(textKeyIsKnownFormation))
				{
					IsKnownFormation = PlayerPrefs.GetInt(textKeyIsKnownFormation);
				}

				// The badge shows only the first time a usable tile is drawn, because the key is
				// set to 1 right after it is shown.
				if (IsKnownFormation > 0)
				{
					spNew.gameObject.SetActive(false);
				}
				else
				{
					spNew.gameObject.SetActive(true);
					lbNewLabel.text = "NEW";
					PlayerPrefs.SetInt("IsKnownFormation" + formationid, 1);
					PlayerPrefs.Save();
				}
			}
			else
			{
				spBg.spriteName = "formation_pan2";
				btnBg.normalSprite = "formation_pan2";
				btnBg.pressedSprite = "formation_pan2-2";
				btnBg.hoverSprite = "formation_pan2-2";

				lbName.text = "[949494]" + formationInfo.formationname + "[-]";
				spImage.spriteName = "F" + formationid;
				spImage.alpha = 0.3f;
				spNew.gameObject.SetActive(false);
			}
			ResourceManager.Instance.SetSpriteAtlas("FormationAtlas", spImage);
		}
	}

	public void OnClickRegister()
	{
		if (usable)
		{
			// Assumes the tile sits three levels below the FormationRegistryPopup in the
			// hierarchy.
			transform.parent.parent.parent.GetComponent<FormationRegistryPopup>().RegisterFormationFavorite(formationid);
		}
		else if (required_research > 0 && GameManager.Instance.researchInfos.ContainsKey(required_research))
		{
			string msg = string.Format("[ff0000]{0} 연구가 필요합니다.[-]", GameManager.Instance.researchInfos[required_research].name);
			UIManager.Instance.ShowInstantMessage(msg, Constant.ShowInstantMessageType.Center);
		}
	}
}

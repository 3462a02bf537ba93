/*
 * Sets up an empty skill card slot button for one role type, drawn either as locked or as open.
 */
using UnityEngine;

public class AdjutantSkillcardEmptySlot : MonoBehaviour {
	public UIButton btn;
	public UISprite spBtn;
	public UISprite spRole;

	/// <summary>
	/// _role_type is expected to be 'P', 'A' or 'I'; any other char sets no role icon.
	/// </summary>
	public void Init(char _role_type, bool  _locked)
	{
		// A locked slot uses the same background for every role, and it is set before the role
		// check, so an unknown role still changes the background.
		if(_locked)
		{
            spBtn.spriteName = "pop_basic_adjutantpop_sicon4";
            btn.normalSprite = "pop_basic_adjutantpop_sicon4";
            btn.pressedSprite = "pop_basic_adjutantpop_sicon4";
            btn.hoverSprite = "pop_basic_adjutantpop_sicon4";
            if (_role_type == 'P')
            {
                spRole.spriteName = "icon_skillcardicon_p";
            }
            else if (_role_type == 'A')
            {
                spRole.spriteName = "icon_skillcardicon_a";
            }
            else if (_role_type == 'I')
            {
                spRole.spriteName = "icon_skillcardicon_i";
            }
		}
		else
		{
            // An open slot sets its background and button states only inside a role branch, so an
            // unknown role leaves the whole slot as it was. All three roles share one open
            // background and differ only in their icon.
            if (_role_type == 'P')
            {
                spBtn.spriteName = "pop_basic_adjutantpop_sicon1";
                btn.normalSprite = "pop_basic_adjutantpop_sicon1";
                btn.pressedSprite = "pop_basic_adjutantpop_sicon1";
                btn.hoverSprite = "pop_basic_adjutantpop_sicon1";
                spRole.spriteName = "icon_skillcardicon_p";
            }
            else if (_role_type == 'A')
            {
                spBtn.spriteName = "pop_basic_adjutantpop_sicon1";
                btn.normalSprite = "pop_basic_adjutantpop_sicon1";
                btn.pressedSprite = "pop_basic_adjutantpop_sicon1";
                btn.hoverSprite = "pop_basic_adjutantpop_sicon1";
                spRole.spriteName = "icon_skillcardicon_a";
            }
            else if (_role_type == 'I')
            {
                spBtn.spriteName = "pop_basic_adjutantpop_sicon1";
                btn.normalSprite = "pop_basic_adjutantpop_sicon1";
                btn.pressedSprite = "pop_basic_adjutantpop_sicon1";
                btn.hoverSprite = "pop_basic_adjutantpop_sicon1";
                spRole.spriteName = "icon_skillcardicon_i";
            }
		}
	}
}

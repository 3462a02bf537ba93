/*
 * Draws the compact icon form of a skill card: background, button states, class badge, card art
 * and role icon, with no name or effect text. It follows the same id and class rules as the full
 * card widget but uses icon background sprite names. Init can be called again to redraw the same
 * object for another card.
 */
using UnityEngine;

public class AdjutantSkillcardIcon : MonoBehaviour
{
    public UISprite spSkillCardBg;
    public UIButton btnSkillCardBg;
    public UISprite spRoleIcon;
    public UISprite spImage;
    public UISprite spClass;

    /// <summary>
    /// The card id is the only value checked, so _skillcard_class must be a key of that card's
    /// class table or the lookup fails.
    /// </summary>
    public void Init(int _skillcard_id, int _skillcard_class, int _adjutant_level,int _adjutant_professional_type)
    {
        if (GameManager.Instance.adjutantSkillcardInfos.ContainsKey(_skillcard_id))
        {
            // 정보.
            AdjutantSkillcardInfo skillcardInfo = GameManager.Instance.adjutantSkillcardInfos[_skillcard_id];
            AdjutantSkillcardClassInfo classInfo = skillcardInfo.adjutantSkillcardClassInfos[_skillcard_class];

            

            // Shown again because the missing-card branch of an earlier call hides it.
            spSkillCardBg.gameObject.SetActive(true);

            // Ids below 100 are basic cards, with one shared background and a hidden class badge.
            if (skillcardInfo.skillcard_id < 100)	// 기본 스킬카드.
            {
                spSkillCardBg.spriteName = "adjutant_skilliconbasic";
                if (btnSkillCardBg != null)
                {
                    btnSkillCardBg.normalSprite = "adjutant_skilliconbasic";
                    btnSkillCardBg.pressedSprite = "adjutant_skilliconbasic2";
                    btnSkillCardBg.hoverSprite = "adjutant_skilliconbasic2";
                }
                if (spClass != null)
                    spClass.gameObject.SetActive(false);
            }
            else
            {
                // Classes 5, 4 and 3 map to their own backgrounds, and every other class maps to
                // the c background. Pressed and hover use the same name with a 2 suffix.
                if (_skillcard_class == 5)
                {
                    spSkillCardBg.spriteName = "adjutant_skillicons";
                    if (btnSkillCardBg != null)
                    {
                        btnSkillCardBg.normalSprite = "adjutant_skillicons";
                        btnSkillCardBg.pressedSprite = "adjutant_skillicons2";
                        btnSkillCardBg.hoverSprite = "adjutant_skillicons2";
                    }
                }
                else if (_skillcard_class == 4)
                {
                    spSkillCardBg.spriteName = "adjutant_skillicona";
                    if (btnSkillCardBg != null)
                    {
                        btnSkillCardBg.normalSprite = "adjutant_skillicona";
                        btnSkillCardBg.pressedSprite = "adjutant_skillicona2";
                        btnSkillCardBg.hoverSprite = "adjutant_skillicona2";
                    }
                }
                else if (_skillcard_class == 3)
                {
                    spSkillCardBg.spriteName = "adjutant_skilliconb";
                    if (btnSkillCardBg != null)
                    {
                        btnSkillCardBg.normalSprite = "adjutant_skilliconb";
                        btnSkillCardBg.pressedSprite = "adjutant_skilliconb2";
                        btnSkillCardBg.hoverSprite = "adjutant_skilliconb2";
                    }
                }
                else
                {
                    spSkillCardBg.spriteName = "adjutant_skilliconc";
                    if (btnSkillCardBg != null)
                    {
                        btnSkillCardBg.normalSprite = "adjutant_skilliconc";
                        btnSkillCardBg.pressedSprite = "adjutant_skilliconc2";
                        btnSkillCardBg.hoverSprite = "adjutant_skilliconc2";
                    }
                }

                if (spClass != null)
                {
                    // Shown again because an earlier call for a basic card may have hidden it.
                    spClass.gameObject.SetActive(true);



                    // Classes outside 1 to 5 keep the badge's previous sprite name.
                    if (_skillcard_class == 5)
                        spClass.spriteName = "adjutant_skillclass-s";
                    else if (_skillcard_class == 4)
                        spClass.spriteName = "adjutant_skillclass-a";
                    else if (_skillcard_class == 3)
                        spClass.spriteName = "adjutant_skillclass-b";
                    else if (_skillcard_class == 2)
                        spClass.spriteName = "adjutant_skillclass-c";
                    else if (_skillcard_class == 1)
                        spClass.spriteName = "adjutant_skillclass-d";
                }
            }

            // The art atlas is chosen by id range: below 200, 200 to 299, and 300 or more each use
            // a separate atlas. The sprite name is card_ plus the id padded to three digits, so id
            // 7 gives card_007.
            if (_skillcard_id < 200)
                ResourceManager.Instance.SetSpriteAtlas("AdjutantSkillCard", spImage, false, 1f);
            else if (_skillcard_id < 300)
                ResourceManager.Instance.SetSpriteAtlas("AdjutantSkillCard2", spImage, false, 1f);
            else
                ResourceManager.Instance.SetSpriteAtlas("AdjutantSkillCard3", spImage, false, 1f);

            spImage.spriteName = string.Format("card_{0:000}", _skillcard_id);

            // Lowercased, so role 'A' gives adjutant_icon-a.
            spRoleIcon.spriteName = ("adjutant_icon-" + skillcardInfo.role_type).ToLower();
        }
        else
        {
            // 정보가 다운로드 되지 않음.
            spSkillCardBg.gameObject.SetActive(false);
        }
    }
}

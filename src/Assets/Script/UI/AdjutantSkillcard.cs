/*
 * Fills a full skill card widget from GameManager's downloaded card tables: background, button
 * states, name, effect text, class badge, card art and role icon. Init can be called again on the
 * same object to show another card, and it overwrites each part it sets from the card id and class
 * passed in. The effect text depends on the adjutant's level and professional type, so callers
 * pass zero for both to get the card's generic text.
 */
using UnityEngine;

public class AdjutantSkillcard : MonoBehaviour
{
    public UISprite spSkillCardBg;
    public UIButton btnSkillCardBg;
    public UISprite spRoleIcon;
    public UISprite spImage;
    public UISprite spClass;
    public UILabel lbName;
    public UILabel lbEffect;

    /// <summary>
    /// _skillcard_class must be a key of the card's class table, because only the card id is
    /// checked before that lookup. btnSkillCardBg and spClass may be left unassigned, but the other
    /// fields are used without a check.
    /// </summary>
    public void Init(int _skillcard_id, int _skillcard_class, int _adjutant_level = 0,int _adjutant_professional_type = 0)
    {
        if (GameManager.Instance.adjutantSkillcardInfos.ContainsKey(_skillcard_id))
        {
            // 정보.
            AdjutantSkillcardInfo skillcardInfo = GameManager.Instance.adjutantSkillcardInfos[_skillcard_id];
            AdjutantSkillcardClassInfo classInfo = skillcardInfo.adjutantSkillcardClassInfos[_skillcard_class];
            // Stays empty when the card's effect type has no entry, so the effect label then holds
            // only its color tags.
            string effect = string.Empty;

            if (GameManager.Instance.adjutantSkillcardEffectTypeInfos.ContainsKey(skillcardInfo.effect_type)){
                AdjutantSkillcardEffectTypeInfo effectTypeInfo = GameManager.Instance.adjutantSkillcardEffectTypeInfos[skillcardInfo.effect_type];
                // A level of zero, the default, picks the level-free text effect_text1. Any
                // positive level fills effect_text2 with a value scaled by that level.
                if(_adjutant_level > 0)
                {
                    // The professional figures apply only when the card names a professional type
                    // and it equals the adjutant's. A card with type 0 always takes the ordinary
                    // base and factor.
                    if(skillcardInfo.adjutant_professional_type > 0 && skillcardInfo.adjutant_professional_type == _adjutant_professional_type)
                    {
                        effect = string.Format(effectTypeInfo.effect_text2, (classInfo.professional_base_effect + classInfo.professional_level_factor * _adjutant_level));    
                    }else
                    {
                        
                        // Example: base_effect 5, level_factor 2 and level 3 give 5 + 2 * 3 = 11
                        // as the format argument.
                        effect = string.Format(effectTypeInfo.effect_text2, (classInfo.base_effect + classInfo.level_factor * _adjutant_level));    
                    }
                    
                }else{
                    effect = string.Format(effectTypeInfo.effect_text1);
                }
            }

            

            spSkillCardBg.gameObject.SetActive(true);
            lbEffect.gameObject.SetActive(true);
            lbName.gameObject.SetActive(true);

            lbEffect.text = "[8f8f8f]" + effect + "[-]";

            // Ids below 100 are the basic cards: they share one background, show no class badge,
            // and the class argument does not change their look.
            if (skillcardInfo.skillcard_id < 100)	// 기본 스킬카드.
            {
                spSkillCardBg.spriteName = "adjutant_skillcard-basic";
                if (btnSkillCardBg != null)
                {
                    btnSkillCardBg.normalSprite = "adjutant_skillcard-basic";
                    btnSkillCardBg.pressedSprite = "adjutant_skillcard-basic3";
                    btnSkillCardBg.hoverSprite = "adjutant_skillcard-basic3";
                }
                if (spClass != null)
                    spClass.gameObject.SetActive(false);
                lbName.text = "[a2c3e2]" + skillcardInfo.skillcard_name + "[-]";
            }
            else
            {
                // Graded cards: classes 5, 4 and 3 each get their own background and name color,
                // and any other class, including 1 and 2, falls through to the c background.
                // Pressed and hover states use the same name with a 3 suffix.
                if (_skillcard_class == 5)
                {
                    spSkillCardBg.spriteName = "adjutant_skillcard-s";
                    if (btnSkillCardBg != null)
                    {
                        btnSkillCardBg.normalSprite = "adjutant_skillcard-s";
                        btnSkillCardBg.pressedSprite = "adjutant_skillcard-s3";
                        btnSkillCardBg.hoverSprite = "adjutant_skillcard-s3";
                    }
                    lbName.text = "[f5e280]" + skillcardInfo.skillcard_name + "[-]";
                }
                else if (_skillcard_class == 4)
                {
                    spSkillCardBg.spriteName = "adjutant_skillcard-a";
                    if (btnSkillCardBg != null)
                    {
                        btnSkillCardBg.normalSprite = "adjutant_skillcard-a";
                        btnSkillCardBg.pressedSprite = "adjutant_skillcard-a3";
                        btnSkillCardBg.hoverSprite = "adjutant_skillcard-a3";
                    }
                    lbName.text = "[d5a7f0]" + skillcardInfo.skillcard_name + "[-]";
                }
                else if (_skillcard_class == 3)
                {
                    spSkillCardBg.spriteName = "adjutant_skillcard-b";
                    if (btnSkillCardBg != null)
                    {
                        btnSkillCardBg.normalSprite = "adjutant_skillcard-b";
                        btnSkillCardBg.pressedSprite = "adjutant_skillcard-b3";
                        btnSkillCardBg.hoverSprite = "adjutant_skillcard-b3";
                    }
                    lbName.text = "[f38c8c]" + skillcardInfo.skillcard_name + "[-]";
                }
                else
                {
                    spSkillCardBg.spriteName = "adjutant_skillcardc";
                    if (btnSkillCardBg != null)
                    {
                        btnSkillCardBg.normalSprite = "adjutant_skillcardc";
                        btnSkillCardBg.pressedSprite = "adjutant_skillcardc3";
                        btnSkillCardBg.hoverSprite = "adjutant_skillcardc3";
                    }
                    lbName.text = "[72c9e3]" + skillcardInfo.skillcard_name + "[-]";
                }

                // The badge is shown again here because an earlier Init for a basic card may have
                // hidden it.
                if (spClass != null)
                {
                    spClass.gameObject.SetActive(true);



                    // Only classes 1 to 5 have a badge sprite; any other value leaves the previous
                    // sprite name in place.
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

            // The art atlas is picked by id range: below 200 uses the first atlas, 200 to 299 the
            // second, and 300 and up the third.
            if (_skillcard_id < 200)
                ResourceManager.Instance.SetSpriteAtlas("AdjutantSkillCard", spImage, false, 1f);
            else if (_skillcard_id < 300)
                ResourceManager.Instance.SetSpriteAtlas("AdjutantSkillCard2", spImage, false, 1f);
            else
                ResourceManager.Instance.SetSpriteAtlas("AdjutantSkillCard3", spImage, false, 1f);

            // Zero-padded to at least three digits: id 42 becomes card_042, id 250 card_250, and
            // id 1234 card_1234.
            spImage.spriteName = string.Format("card_{0:000}", _skillcard_id);
            // role_type is a char appended to the prefix and then lowercased, so role 'P' gives
            // adjutant_icon-p.
            spRoleIcon.spriteName = ("adjutant_icon-" + skillcardInfo.role_type).ToLower();
        }
        else
        {
            // 정보가 다운로드 되지 않음.
            spSkillCardBg.gameObject.SetActive(false);
            // Only these three objects are hidden. The art, role icon and class badge keep
            // whatever an earlier call set.
            lbEffect.gameObject.SetActive(false);
            lbName.gameObject.SetActive(false);
        }
    }
}

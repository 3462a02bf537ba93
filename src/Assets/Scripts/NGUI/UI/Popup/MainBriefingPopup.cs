/*
 * Shows the away-time report: the resources gathered and stolen for crystal, gas and antimatter,
 * and the net of each, all read from the UserInfo singleton's briefing fields. Init fills
 * everything only when a main adjutant is set, and then also shows that adjutant's image and plays
 * a greeting voice clip chosen by its id. Otherwise the popup simply deactivates. Clicking the
 * background hands control back to the parent through NextPopupCallback, or closes the popup when
 * there is no parent.
 */
using UnityEngine;

public class MainBriefingPopup : MonoBehaviour
{
    public UILabel lbTitleBigLabel;
    public UILabel lbTitleSmallLabel;
    public UILabel lbGainCrystalLabel;
    public UILabel lbGainGasLabel;
    public UILabel lbGainAntimatterLabel;
    public UILabel lbStolenCrystalLabel;
    public UILabel lbStolenGasLabel;
    public UILabel lbStolenAntimatterLabel;
    public UILabel lbTotalCrystalLabel;
    public UILabel lbTotalCrystalLabelMinus;
    public UILabel lbTotalGasLabel;
    public UILabel lbTotalGasLabelMinus;
    public UILabel lbTotalAntimatterLabel;
    public UILabel lbTotalAntimatterLabelMinus;
    public UISprite spAdjutantImage;

    /// <summary>
    /// Optional; when it is null, the background click closes this popup itself.
    /// </summary>
    GameObject parentObj;

    public void Init(GameObject _parentObj)
    {
        parentObj = _parentObj;

        // With no main adjutant (an id of 0 or below), none of the labels are filled and the popup
        // hides immediately.
        if (GenericSingleton<UserInfo>.Instance.main_adjutant_id > 0)
        {
			ResourceManager.Instance.SetSpriteAtlas("CommonAdjutantAtlas", spAdjutantImage);
			spAdjutantImage.spriteName = string.Format("adjutantsay_ch{0:000}",GenericSingleton<UserInfo>.Instance.main_adjutant_id);

            // The attack headline with the user's nickname is chosen when any one of the three
            // stolen amounts is positive; otherwise the plain production-report title is shown.
            // The small title is cleared in both cases.
            if (GenericSingleton<UserInfo>.Instance.briefing_stolen_crystal > 0 ||
                GenericSingleton<UserInfo>.Instance.briefing_stolen_gas > 0 ||
                GenericSingleton<UserInfo>.Instance.briefing_stolen_antimatter > 0)
            {
                lbTitleBigLabel.text = string.Format("[00ffff]{0}[-]님, 적에게 공격을 당했습니다!", GenericSingleton<UserInfo>.Instance.nickname);
                lbTitleSmallLabel.text = string.Empty;
            }
            else
            {
                lbTitleBigLabel.text = "부재중 자원 생산 보고입니다.";
                lbTitleSmallLabel.text = string.Empty;
            }

            // Amounts use digit grouping, so 1234567 appears as 1,234,567 under a culture that
            // groups with commas.
            lbGainCrystalLabel.text = string.Format("{0:#,##0}", GenericSingleton<UserInfo>.Instance.briefing_gather_crystal);
            lbGainGasLabel.text = string.Format("{0:#,##0}", GenericSingleton<UserInfo>.Instance.briefing_gather_gas);
            lbGainAntimatterLabel.text = string.Format("{0:#,##0}", GenericSingleton<UserInfo>.Instance.briefing_gather_antimatter);

            // Each stolen label is hidden entirely when its amount is zero or below, rather than
            // showing 0.
            if (GenericSingleton<UserInfo>.Instance.briefing_stolen_crystal > 0)
            {
                lbStolenCrystalLabel.gameObject.SetActive(true);
                lbStolenCrystalLabel.text = string.Format("{0:#,##0}", GenericSingleton<UserInfo>.Instance.briefing_stolen_crystal);
            }
            else
            {
                lbStolenCrystalLabel.gameObject.SetActive(false);
            }

            if (GenericSingleton<UserInfo>.Instance.briefing_stolen_gas > 0)
            {
                lbStolenGasLabel.gameObject.SetActive(true);
                lbStolenGasLabel.text = string.Format("{0:#,##0}", GenericSingleton<UserInfo>.Instance.briefing_stolen_gas);
            }
            else
            {
                lbStolenGasLabel.gameObject.SetActive(false);
            }

            if (GenericSingleton<UserInfo>.Instance.briefing_stolen_antimatter > 0)
            {
                lbStolenAntimatterLabel.gameObject.SetActive(true);
                lbStolenAntimatterLabel.text = string.Format("{0:#,##0}", GenericSingleton<UserInfo>.Instance.briefing_stolen_antimatter);
            }
            else
            {
                lbStolenAntimatterLabel.gameObject.SetActive(false);
            }

            // The net is gather minus stolen. A net of zero or more is shown plainly and the
            // separate minus label is cleared. A negative net is negated and shown in red, while
            // the minus label shows "-". For example, gather 300 and stolen 1200 give -900,
            // displayed as a red 900 with "-" beside it.
            if (GenericSingleton<UserInfo>.Instance.briefing_gather_crystal - GenericSingleton<UserInfo>.Instance.briefing_stolen_crystal >= 0)
            {
                lbTotalCrystalLabel.text = string.Format("{0:#,##0}", GenericSingleton<UserInfo>.Instance.briefing_gather_crystal - GenericSingleton<UserInfo>.Instance.briefing_stolen_crystal);
                lbTotalCrystalLabelMinus.text = string.Empty;
            }
            else
            {
                lbTotalCrystalLabel.text = string.Format("[ff0000]{0:#,##0}[-]", -(GenericSingleton<UserInfo>.Instance.briefing_gather_crystal - GenericSingleton<UserInfo>.Instance.briefing_stolen_crystal));
                lbTotalCrystalLabelMinus.text = "-";
            }

            // Gas uses the same net and sign split as crystal.
            if (GenericSingleton<UserInfo>.Instance.briefing_gather_gas - GenericSingleton<UserInfo>.Instance.briefing_stolen_gas >= 0)
            {
                lbTotalGasLabel.text = string.Format("{0:#,##0}", GenericSingleton<UserInfo>.Instance.briefing_gather_gas - GenericSingleton<UserInfo>.Instance.briefing_stolen_gas);
                lbTotalGasLabelMinus.text = string.Empty;
            }
            else
            {
                lbTotalGasLabel.text = string.Format("[ff0000]{0:#,##0}[-]", -(GenericSingleton<UserInfo>.Instance.briefing_gather_gas - GenericSingleton<UserInfo>.Instance.briefing_stolen_gas));
                lbTotalGasLabelMinus.text = "-";
            }

            // Antimatter uses the same net and sign split.
            if (GenericSingleton<UserInfo>.Instance.briefing_gather_antimatter - GenericSingleton<UserInfo>.Instance.briefing_stolen_antimatter >= 0)
            {
                lbTotalAntimatterLabel.text = string.Format("{0:#,##0}", GenericSingleton<UserInfo>.Instance.briefing_gather_antimatter - GenericSingleton<UserInfo>.Instance.briefing_stolen_antimatter);
                lbTotalAntimatterLabelMinus.text = string.Empty;
            }
            else
            {
                lbTotalAntimatterLabel.text = string.Format("[ff0000]{0:#,##0}[-]", -(GenericSingleton<UserInfo>.Instance.briefing_gather_antimatter - GenericSingleton<UserInfo>.Instance.briefing_stolen_antimatter));
                lbTotalAntimatterLabelMinus.text = "-";
            }

            // Each id from 1 to 12 maps to its own greeting clip; any other positive id plays no
            // voice.
            int main_adju_id = GenericSingleton<UserInfo>.Instance.main_adjutant_id;
            if (main_adju_id == 1)        SoundManager.Instance.PlayUISound("01.나츠03인사_어서오세요통치자님반가워요");
            else if (main_adju_id == 2)   SoundManager.Instance.PlayUISound("02.카오릭04_반갑습니다. 통치자님");
            else if (main_adju_id == 3)   SoundManager.Instance.PlayUISound("03.오윈04_오늘은어떤가대장");
            else if (main_adju_id == 4)   SoundManager.Instance.PlayUISound("04.리즈07_통치자님 방문에감사드립니다");
            else if (main_adju_id == 5)   SoundManager.Instance.PlayUISound("05.로사나02_안녕");
            else if (main_adju_id == 6)   SoundManager.Instance.PlayUISound("06.클로이03_어서오세요통치자님반가워요-01");
            else if (main_adju_id == 7)   SoundManager.Instance.PlayUISound("07.발레로스04_반갑소");
            else if (main_adju_id == 8)   SoundManager.Instance.PlayUISound("08.슈헤이03_반갑소");
            else if (main_adju_id == 9)   SoundManager.Instance.PlayUISound("09.타이시04_안녕하시오");
            else if (main_adju_id == 10)  SoundManager.Instance.PlayUISound("10.알론03_안녕하십니까");
            else if (main_adju_id == 11)  SoundManager.Instance.PlayUISound("11.로라04_어서와");
            else if (main_adju_id == 12)  SoundManager.Instance.PlayUISound("12.하나01_안녕하세요통치자님");
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void OnClickBg()
    {
        if (parentObj != null)
        {
            // When a parent is set, this popup does not deactivate itself here. The cancel sound
            // below plays in both cases.
            parentObj.SendMessage("NextPopupCallback");
        }
        else
        {
            gameObject.SetActive(false);
        }

        SoundManager.Instance.PlayUISound("일반 취소 효과음");
    }
}

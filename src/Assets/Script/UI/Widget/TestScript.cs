/*
 * A scene for trying the skill card acquisition popup. OnStart makes sure the user data holds
 * skill card number 100. The buttons choose the method, the bought class and card 100's resulting
 * class. OnClickPopup opens the popup with those choices.
 */
using UnityEngine;
using System.Collections.Generic;

public class TestScript : SceneBase
{
    public UIPanel mUI;
    public AdjutantAcquireSkillcardPopup popup;

    string method = "composite";
    string cardclass = "B";

	protected override void OnStart()
	{
        popup.gameObject.SetActive(false);

        // The ContainsKey check avoids a duplicate key when the card already exists. The card is
        // created with id 101, class 4, and no adjutant or slot equipped.
        if (!GenericSingleton<UserInfo>.Instance.adjutantSkillcardsData.ContainsKey(100))
        {
            UserAdjutantSkillcardData skillcarddata = new UserAdjutantSkillcardData();
            skillcarddata.skillcardno = 100;
            skillcarddata.skillcardid = 101;
            skillcarddata.skillcardclass = 4;
            skillcarddata.regtime = 0;
            skillcarddata.equipped_adjutantid = 0;
            skillcarddata.equipped_adjutantslot = 0;
            GenericSingleton<UserInfo>.Instance.adjutantSkillcardsData.Add(skillcarddata.skillcardno, skillcarddata);
        }

        Refresh(false);
	}

    void Update()
    {
    }

    public override void Refresh(bool firstRefresh)
    {
    }

    public void OnClickPopup()
    {
        GameObject obj = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantAcquireSkillcardPopup", true);
        if (obj != null)
        {
            obj.SetActive(true);

            // Passes card number 100 with the current method and class; the last argument is
            // always "R".
            obj.GetComponent<AdjutantAcquireSkillcardPopup>().Init(new List<int> { 100 }, method, cardclass, "R");
        }
    }

    public void OnClickComposite()
    {
        this.method = "composite";
    }
    public void OnClickEnhance()
    {
        this.method = "enhance";
    }
    /// <summary>
    /// The buy buttons set both method and class, while the composite and enhance buttons leave the
    /// class as last chosen.
    /// </summary>
    public void OnClickBuyBClass()
    {
        this.method = "buy";
        this.cardclass = "B";
    }
    public void OnClickBuyAClass()
    {
        this.method = "buy";
        this.cardclass = "A";
    }
    public void OnClickBuySClass()
    {
        this.method = "buy";
        this.cardclass = "S";
    }

    /// <summary>
    /// The result buttons write class 3, 4 or 5 (B, A or S) into card 100, which OnStart guarantees
    /// exists.
    /// </summary>
    public void OnClickResultBClass()
    {
        GenericSingleton<UserInfo>.Instance.adjutantSkillcardsData[100].skillcardclass = 3;
    }

    public void OnClickResultAClass()
    {
        GenericSingleton<UserInfo>.Instance.adjutantSkillcardsData[100].skillcardclass = 4;
    }

    public void OnClickResultSClass()
    {
        GenericSingleton<UserInfo>.Instance.adjutantSkillcardsData[100].skillcardclass = 5;
    }
}

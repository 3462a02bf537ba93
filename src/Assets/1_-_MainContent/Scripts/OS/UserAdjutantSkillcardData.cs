/*
 * Plain record of one skill card the player owns and where it is equipped.
 */
using UnityEngine;

public class UserAdjutantSkillcardData {
	public int	skillcardno;	//스킬카드인벤토리번호(유니크한번호)
	public int	skillcardid;	//스킬카드아이템번호
	public int	skillcardclass;	//스킬카드랭크
	public int	regtime; //	스킬카드지급된시간(unixtime)
	public int	equipped_adjutantid;	//장착한부관아이템번호(부관은아이템화된다)
	public int	equipped_adjutantslot;	//장착한부관의슬롯전면위치에서1
}

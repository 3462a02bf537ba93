/*
 * Plain record of an adjutant's level, experience, action timer and state. It also holds three
 * extra skill-card slots, each stored as separate no, id and class fields.
 */
using UnityEngine;

public class UserAdjutantData {
	public int adjutantid;
	public int levelno;
	public int exp;
	public int expmax;
	
	public int action_complete_time;
	public int action_state;
	
	
	public int additional_skillcardno1;
	public int additional_skillcardno2;
	public int additional_skillcardno3;
	public int additional_skillcardid1;
	public int additional_skillcardid2;
	public int additional_skillcardid3;
	public int additional_skillcardclass1;
	public int additional_skillcardclass2;
	public int additional_skillcardclass3;
}

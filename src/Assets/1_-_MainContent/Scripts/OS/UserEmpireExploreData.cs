/*
 * Plain record of an empire explore stage, with its battle id and integer cleared and playing
 * flags.
 */
using UnityEngine;

public class UserEmpireExploreData {
	public int explorestageid;
	public int battleid;
	public int is_cleared;
	public int is_playing;
}

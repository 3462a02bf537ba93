/*
 * Plain record pairing an explore id with its cleared stage id.
 */
using UnityEngine;

public class UserExploreData {
	public int exploreid;
	public int cleared_stageid;
}

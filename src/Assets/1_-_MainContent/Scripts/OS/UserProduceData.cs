/*
 * Plain record of one production queue slot, with its unit, count, next produce time and blocked
 * flag.
 */
using UnityEngine;

public class UserProduceData {
	public int queueno;
	public int unitid;
	public int unitcount;
	public int next_produce_time;
	public int blocked;
}

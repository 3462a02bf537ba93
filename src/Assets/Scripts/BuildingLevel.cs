/*
 * Holds one building level's costs (energy, crystal, gas, antimatter), build time, three effect
 * values and up to three required building and level pairs.
 */
using UnityEngine;

public class BuildingLevel
{
	public int levelno;
	public int energy;
	public int crystal;
	public int gas;
	public int antimatter;
	public int buildtime;
	
	public int effectvalue1;
	public int effectvalue2;
	public int effectvalue3;
	
	/// <summary>
	/// Requirement pairs: requiredbuildingnoN goes with requiredbuildinglevelN, for N from 1 to 3.
	/// </summary>
	public int requiredbuildingno1;
	public int requiredbuildinglevel1;
	public int requiredbuildingno2;
	public int requiredbuildinglevel2;
	public int requiredbuildingno3;
	public int requiredbuildinglevel3;
	
	public BuildingLevel()
	{
	}
	
	/// <summary>
	/// Resets every field to zero so an existing object can be refilled. A new instance is already
	/// all zero, since int fields default to 0 and the constructor does nothing.
	/// </summary>
	public void Init()
	{
		levelno = 0;
		energy = 0;
		crystal = 0;
		gas = 0;
		antimatter = 0;
		buildtime = 0;
		
		effectvalue1 = 0;
		effectvalue2 = 0;
		effectvalue3 = 0;
		
		requiredbuildingno1 = 0;
		requiredbuildinglevel1 = 0;
		requiredbuildingno2 = 0;
		requiredbuildinglevel2 = 0;
		requiredbuildingno3 = 0;
		requiredbuildinglevel3 = 0;
	}
}

/*
 * Describes a building: its name, description, three effects with their messages, and per-level
 * data.
 */
using System.Collections.Generic;

public class BuildingInfo
{
	public int buildingId;
	public string buildingName;
	public string buildingDesc;
	public string effect1;
	public string effect2;
	public string effect3;
	public string effect1_msg;
	public string effect2_msg;
	public string effect3_msg;
	public List<BuildingLevel> buildingLevels;
}

/*
 * An exploration: id, type, name, lock flag and its list of stages.
 */
using System.Collections.Generic;

public class ExploreInfo
{
	public int exploreid;
	public string exploretype;
	public string explorename;
	public bool locked;
	public List<ExploreStageInfo> exploreStageInfos;
}

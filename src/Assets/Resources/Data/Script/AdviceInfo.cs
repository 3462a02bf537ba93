/*
 * Names an advice and maps int keys to its step records.
 */
using System.Collections.Generic;

public class AdviceInfo
{
	public string advice_name;
	public Dictionary<int, AdviceStepInfo> adviceStepInfos;
}

using System.Collections.Generic;

public class TutorialInfo
{
	public string tutorial_name;
	public string scene;
	public Dictionary<int, AdviceStepInfo> tutorialStepInfos;	// 튜토리얼 단계는 조언 단계와 같은 형식
}

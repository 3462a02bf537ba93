using System.Collections.Generic;

public class UserBuildingData {
	public int buildingId;
	public int level;
	public int upgradeTime; // 업그레이드 완료 시간(클라이언트 시각), 0이면 업그레이드 중 아님
	public List<string> requiredBuildings; // 다음 레벨에 필요한 건물 ("Lv.2 본부")
}

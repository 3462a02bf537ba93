/* get_app_info의 maintainance 값 (0 = 정상 운영; 서버 값이 보이지 않으므로 순서대로 번호를 매김, 서버 stand-in도 같은 번호 사용) */
public enum MaintainanceType
{
	MAINTAINANCE_STOP = 1,	// 서버 점검 (모두 접속 불가)
	MAINTAINANCE_GM = 2,	// GM만 접속 가능
}

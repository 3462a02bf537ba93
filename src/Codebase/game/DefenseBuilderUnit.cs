/*
 * Shows an in-progress defense unit upgrade with a countdown label, a progress gauge and a looping
 * spark animation. Init arms the display only when a completion time is given and level data
 * exists; otherwise the object stays inactive. Each Update, it re-sorts child sprite depth from
 * the parent's height, advances the sparks, and, once per second, refreshes the timer and gauge.
 * When the countdown reaches zero it asks the game server for defense data a single time.
 */
using UnityEngine;
using System;

public class DefenseBuilderUnit : MonoBehaviour {

	public UISprite guage;
	public UILabel time;
	public UISprite[] spSparks;
	int upgradetime = 0;
	int buildtime = 0;
	DateTime completedate;
	bool refresh_called = false;
	float lastupdatetime = 0.0f;
	float sparkTimer = 0.0f;
	
	public int depth = -1;

	public virtual void Init(int unitid, int unitlevel, int _upgrade_complete_time)
	{
		// Starts hidden and becomes active only if every check below passes.
		gameObject.SetActive(false);
		
		if(_upgrade_complete_time>0 && GameManager.Instance.unitInfos.ContainsKey(unitid))
		{
			UnitInfo unitInfo = GameManager.Instance.unitInfos[unitid];
			if(unitInfo.unitSpecializationInfos.ContainsKey(0))
			{
				// The target level is clamped to the last defined level, e.g. unitlevel 5 with 5
				// levels gives 5 (index 4), not 6.
				int targetlevel = unitlevel+1;
				if(unitInfo.unitSpecializationInfos[0].unitLevelInfos.Count < targetlevel)
					targetlevel = unitInfo.unitSpecializationInfos[0].unitLevelInfos.Count;

				UnitLevelInfo levelinfo = unitInfo.unitSpecializationInfos[0].unitLevelInfos[targetlevel-1];
				upgradetime = _upgrade_complete_time;
				// The build time is reduced by the user's percentage, e.g. 600 s with reduce 20
				// gives 600*80*0.01 = 480.
				buildtime = Mathf.RoundToInt(levelinfo.build_time * (100.0f - GenericSingleton<UserInfo>.Instance.reduce_defense_time) * 0.01f);
				completedate = GameUtils.ToDateTime(upgradetime);
				// Cleared so the completion request can fire again for this new upgrade.
				refresh_called = false;
				gameObject.SetActive(true);
			}
		}
	}

	void Update()
	{
		// Lower parents draw on top, e.g. y = -250 gives depth 25; child sprites are updated only
		// when the value changes.
		int newdepth = (int)(transform.parent.localPosition.y * -0.1f);
		if(depth != newdepth)
		{
			depth = newdepth;
			
			// 현재 빌딩의 depth set~ spriteDepthMod로 depth를 세팅함
			SpriteDepthMod[] list = GetComponentsInChildren<SpriteDepthMod>(true);
			for(int i=0; i<list.Length; i++)
			{
				list[i].SetDepth(depth);
			}
		}

		if (spSparks.Length > 0) {
			var spSparkCount = spSparks.Length;

			// Cycle: each spark shows in turn for 0.5 s as four 0.125 s frames; then all are
			// hidden for 2 s; then the timer resets. With 3 sparks, that is 1.5 s shown and 2 s
			// hidden.
			if (sparkTimer + spSparkCount * 0.5f > Time.time) {
				var focus = (int)((Time.time - sparkTimer) / 0.5f); // 0.5 deltaTime
				if (focus < 0) {
					focus = 0;
				}
				if (focus >= spSparkCount) {
					focus = spSparkCount - 1;
				}

				var frame = (int)((Time.time - sparkTimer - focus * 0.5f) / 0.125f); // 0.125 deltaTime
				if (frame < 0) {
					frame = 0;
				}
				if (frame >= 4) {
					frame = 3;
				}

				for (int i = 0, imax = spSparkCount; i < imax; ++i) {
					var spark = spSparks[i];
					if (i == focus) {
						spark.gameObject.SetActive(true);
						spark.spriteName = "BUILD EFFECT" + (frame + 1);
					} else {
						spark.gameObject.SetActive(false);
					}
				}
			} else if (sparkTimer + spSparkCount * 0.5f + 2f > Time.time) {
				for (int i = 0, imax = spSparkCount; i < imax; ++i) {
					var spark = spSparks[i];
					spark.gameObject.SetActive(false);
				}
			} else {
				sparkTimer = Time.time;
			}
		}

		// 업그레이드 남은 시간 표시
		if(upgradetime>0)
		{
			// Throttled to once per second; a zero value forces the first refresh.
			if(lastupdatetime == 0 || lastupdatetime+1.0f <= Time.time)
			{
				lastupdatetime = Time.time;
				int remainseconds = (int)((completedate - DateTime.Now).TotalSeconds);
				if(remainseconds < 0)
				{
					remainseconds = 0;

					// 완료시 업무서버에 갱신해달라고 요청하는 패킷을 보냄
					if(refresh_called ==false)
					{
						refresh_called = true;
						if(GameManager.Instance.isVisitMode==false && GameManager.Instance.showMessageMode)
						{
							WWWForm form = new WWWForm();
							form.AddField("changescene", 0);
							NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "get_defense_data", form, true);
						}
					}

				}

				if(time != null)
				{
					time.text = GameUtils.SecondsToTimeString(remainseconds, true);
				}

				if(guage != null && buildtime >0)
				{
					// The gauge width is the elapsed fraction, e.g. 120 s left of 480 gives 0.75.
					guage.transform.localScale = new Vector3(1.0f - (float)remainseconds / buildtime, 1.0f, 1.0f );
				}
			}
		}
	}

}

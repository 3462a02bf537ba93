/*
 * Fills one achievement row in the player info popup from the static achievement table, and does
 * nothing when the type is unknown. The gauge value is clamped to the table's range and turned
 * into a 0 to 1 fraction that becomes the gauge sprite's X scale. The first state whose max_gauge
 * reaches the clamped value then sets the texts and picks the sprite pair for stage 3, stage 2 or
 * any other stage.
 */
using UnityEngine;

public class PlayerInfoPopupAchieveItem : MonoBehaviour
{
	public UISprite				spBg;
	public UILabel				lbTitle;
	public UILabel				lbValue;
	public UISprite				spGauge;
	public UILabel				lbDesc;
	
	public void Init(int _achieve_type, long _value, long _value2, long _gauge_value)
	{
		if(GameManager.Instance.achieveInfos.ContainsKey(_achieve_type))
		{
			AchieveInfo achieveInfo		= GameManager.Instance.achieveInfos[_achieve_type];
			
			long gauge_value			= _gauge_value;
			if(gauge_value < achieveInfo.gauge_min) gauge_value = achieveInfo.gauge_min;
			else if(gauge_value > achieveInfo.gauge_max) gauge_value = achieveInfo.gauge_max;
			float gauge_percent			= 0f;
			// Example: min 0, max 200 and value 50 give 50/200 = 0.25. When min equals max the
			// division is skipped; only the 0/0 and 1/1 ranges set a fraction explicitly, and any
			// other equal pair stays at 0.
			if(achieveInfo.gauge_min < achieveInfo.gauge_max)
				gauge_percent			= (float)(gauge_value-achieveInfo.gauge_min)/(float)(achieveInfo.gauge_max-achieveInfo.gauge_min);
			else if(achieveInfo.gauge_min == 0 && achieveInfo.gauge_max == 0)
				gauge_percent = 0f;
			else if(achieveInfo.gauge_min == 1 && achieveInfo.gauge_max == 1)
				gauge_percent = 1f;
			
			for(int i=0; i<achieveInfo.achieveStateInfos.Count; i++)
			{
				// The scan stops at the first match, so the order of the states decides which one
				// applies; if none matches, every label and sprite keeps its previous content.
				if(gauge_value <= achieveInfo.achieveStateInfos[i].max_gauge)
				{
					lbTitle.text		= achieveInfo.title;
					lbValue.text		= string.Format(achieveInfo.value, _value);
					spGauge.transform.localScale	= new Vector3(gauge_percent, 1f, 0f);
					if(achieveInfo.achieveStateInfos[i].stage == 3)
					{
						spBg.spriteName	= "info_back1_bar1-1";
						spGauge.spriteName = "info_back1_bar3";
					}
					else if(achieveInfo.achieveStateInfos[i].stage == 2)
					{
						spBg.spriteName	= "info_back1_bar1-2";
						spGauge.spriteName = "info_back1_bar4";
					}
					else
					{
						spBg.spriteName	= "info_back1_bar1";
						spGauge.spriteName = "info_back1_bar2";
					}
					lbDesc.text			= "[9a9e9f]"+string.Format(achieveInfo.achieveStateInfos[i].desc, _value2)+"[-]";
					break;
				}
			}
		}
	}
}

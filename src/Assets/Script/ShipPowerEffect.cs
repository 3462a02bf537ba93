/*
 * Places a power flare sprite on a ship's warp trail point, with the sprite name and scale chosen
 * from the unit id range and the specialization. Every LateUpdate keeps it on that point with no
 * rotation.
 */
using UnityEngine;

public class ShipPowerEffect : MonoBehaviour
{
    private Transform trWarpTrailPoint;

    public UISprite spPowerFlare;

    float scale = 1f;

    public void Init(Transform _trWarpTrailPoint, int _unitid, int _specialization_id)
    {
        trWarpTrailPoint = _trWarpTrailPoint;

        //_unitid에 따른 플레어 모양 분기
        if (_unitid >= 101 && _unitid <= 103)    //투석기 유닛범위
        {    
            spPowerFlare.spriteName = "boost_flare_red";
            scale = 0.5f;
        }
        else if (_unitid >= 104 && _unitid <= 106)    //농축 미사일 유닛범위
        {    
            // Unit 106 with specialization 32 takes the blue flare first. Any other unit here with
            // specialization 11 or below gets orange, and the rest get the plain flare, so unit
            // 105 with specialization 32 gets the plain flare.
            if (_unitid == 106 && _specialization_id == 32)       //장공 특화          
            {
                spPowerFlare.spriteName = "missle_nuke_flare_blue";
            }
            else if (_specialization_id <= 11)       //화력 특화 
            {
                spPowerFlare.spriteName = "missle_nuke_flare_orange";
            }
            else    //특화 없음
            {
                spPowerFlare.spriteName = "missle_nuke_flare";
            }
            
            // Units 104 and 105 use scale 0.33, and unit 106 uses 0.5.
            if (_unitid < 106)
                scale = 0.33f;
            else
                scale = 0.5f;
        }
        else if (_unitid >= 107 && _unitid <= 110)    //소닉 건 유닛 범위
        {    
            spPowerFlare.spriteName = "missle_nuke_flare_blue";
            scale = 0.8f;
        }

        // Ids outside 101 to 110 keep the sprite name already on the prefab and a scale of 1.
        spPowerFlare.MakePixelPerfect();   //pixel perfect 효과 주기(흔들림 때문에 ..)
        spPowerFlare.transform.position = trWarpTrailPoint.position;
        spPowerFlare.transform.rotation = Quaternion.identity;
        spPowerFlare.transform.localScale = new Vector3(scale, scale, scale);
    }

    public void LateUpdate()
    {
        if (trWarpTrailPoint != null)
        {
            spPowerFlare.transform.position = trWarpTrailPoint.position;
            // World rotation is reset every frame, so the flare stays upright even when the trail
            // point rotates.
            spPowerFlare.transform.rotation = Quaternion.identity;
        }
    }
}

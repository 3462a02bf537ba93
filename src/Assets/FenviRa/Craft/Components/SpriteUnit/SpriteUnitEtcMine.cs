/*
 * Animates a cluster of mines. Init scatters unitlevel + 2 mine sprites inside a target box, at
 * positions derived from the grid coordinates. FireMines arms them against a target, and
 * UpdateCallback runs the showing, approach and explosion phases by elapsed time. Damage is dealt
 * once when the approach ends, and after boomTime the object deactivates and sets isMineBoomed.
 * The anchor, body, activate and boom arrays are indexed together, so each must be at least as
 * long as spBodys.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteUnitEtcMine : SpriteUnit 
{
	// 지뢰
	public GameObject[] objAnchors;
	public UISprite[] spBodys;
	public UISprite[] spActivates;
	public UISprite[] spBooms;
	
	/// <summary>
	/// Phase lengths in seconds: wait, fly to the target, then play eight explosion frames.
	/// </summary>
	public float showingTime = 0.4f;
	public float approachTime = 0.2f;
	public float boomTime = 0.8f;
	
	/// <summary>
	/// The world offset of each shown mine from the unit, recorded in Init and used as the starting
	/// spread during the approach.
	/// </summary>
	private List<Vector3> oldAnchorPoses = new List<Vector3>();
	
	private PlaySpaceObject targetPlaySpaceObject;
	private float damage;
	private float fireStartTime;
	private float boomStartTime;
	private bool hit;
	private bool destroyed;
	
	public bool isMineBoomed;
	
	public void Init(int _unitlevel, int _x, int _y, bool _destroyed)
	{
		unitlevel = _unitlevel;
		if (unitlevel < 1) unitlevel = 1;
		hit = false;
		destroyed = _destroyed;
		isMineBoomed = false;
		
		if (spBodys != null && spBodys.Length > 0)
		{
			Transform tfTargetPointMin = transform.Find("Scaler").Find("TargetPointMin");
			Transform tfTargetPointMax = transform.Find("Scaler").Find("TargetPointMax");
			
			oldAnchorPoses.Clear();
			
			for (int i = 0, imax = spBodys.Length; i < imax; i++)
			{
				// Level 1 shows three mines, and the count is capped by the array length.
				if (i < unitlevel + 2)
				{
					spBodys[i].gameObject.SetActive(true);
					spActivates[i].gameObject.SetActive(false);
					spBooms[i].gameObject.SetActive(false);
					
					if (tfTargetPointMin != null && tfTargetPointMax != null)
					{
						Vector3 posLocal = objAnchors[i].transform.localPosition;
						// The fractions come from a fixed hash of the coordinates, so the same
						// coordinates give the same layout. For x=1, y=2, i=0, |237 + 382| % 1000
						// = 619 puts the mine 0.619 of the way from min to max x, and |339 + 126|
						// = 465 gives 0.465 along y.
						posLocal.x = tfTargetPointMin.localPosition.x + (tfTargetPointMax.localPosition.x - tfTargetPointMin.localPosition.x) * ((Mathf.Abs(_x * 237 + _y * 191) + i * 719) % 1000 * 0.001f);
						posLocal.y = tfTargetPointMin.localPosition.y + (tfTargetPointMax.localPosition.y - tfTargetPointMin.localPosition.y) * ((Mathf.Abs(_x * 339 + _y * 63) + i * 913) % 1000 * 0.001f);
						objAnchors[i].transform.localPosition = posLocal;
						
						oldAnchorPoses.Add(objAnchors[i].transform.position - transform.position);
					}
					
					// The side comes from the parity of the tens value. For x=1, y=2, i=0, 3/10 =
					// 0 is even, so the mine uses the "_L" sprite.
					if ((Mathf.Abs(_x + _y) + i * 719) / 10 % 2 == 0)
					{
						spBodys[i].spriteName = unitid + string.Format("{0:00}", unitlevel) + "_L";
					}
					else 
					{
						spBodys[i].spriteName = unitid + string.Format("{0:00}", unitlevel) + "_R";
					}
				}
				else
				{
					spBodys[i].gameObject.SetActive(false);
					spActivates[i].gameObject.SetActive(false);
					spBooms[i].gameObject.SetActive(false);
				}
			}
		}
	}
	
	public void FireMines(PlaySpaceObject _targetPlaySpaceObject, float _damage)
	{
		targetPlaySpaceObject = _targetPlaySpaceObject;
		damage = _damage;
		
		// A start time above 0 is what lets UpdateCallback begin. Until FireMines runs it stays 0,
		// and nothing animates.
		fireStartTime = Time.time;
		for (int i = 0, imax = spActivates.Length; i < imax; i++)
		{
			if (i < unitlevel + 2)
			{
				spActivates[i].gameObject.SetActive(true);
			}
		}
	}
	
	public override void UpdateCallback()
	{
		if (fireStartTime > 0.0f)
		{
			// 폭발 준비 중
			if (hit == true)
			{
				if (boomStartTime + boomTime > Time.time)
				{
					float timeDelta = (Time.time - boomStartTime) / boomTime;
					
					// Maps elapsed time to frames 1 to 8. With boomTime 0.8 and 0.35 s elapsed,
					// 0.4375 * 8 + 1 = 4.5 truncates to frame 4, "mine_boom_04".
					int boomIdx = (int) (timeDelta * 8 + 1);
					if (boomIdx < 1) boomIdx = 1;
					if (boomIdx > 8) boomIdx = 8;
					
					for (int i = 0, imax = spBooms.Length; i < imax; i++)
					{
						if (i < unitlevel + 2)
						{
							spBooms[i].spriteName = "mine_boom_" + string.Format("{0:00}", boomIdx);
						}
					}
				}
				else
				{
					// 폭발 처리, 이펙트 종료
					if (destroyed == false)
					{
						// Guarded by destroyed, so deactivation and the two flags are set only
						// once.
						gameObject.SetActive(false);
						
						destroyed = true;
						isMineBoomed = true;
					}
				}
			}
			// 타겟에게 가기 전
			else if (targetPlaySpaceObject != null)
			{
				if (fireStartTime + showingTime > Time.time)
				{
					// 출발 전
				}
				else if (fireStartTime + showingTime + approachTime > Time.time)
				{
					// The mines move along the line to the target while their original spread
					// shrinks to 30 percent. At timeDelta 0.5 each mine is halfway there, with its
					// offset scaled by 0.65.
					float timeDelta = (Time.time - fireStartTime - showingTime) / approachTime;
							
					for (int i = 0, imax = objAnchors.Length; i < imax; i++)
					{
						if (i < unitlevel + 2)
						{
							objAnchors[i].transform.position = transform.position + (targetPlaySpaceObject.transform.position - transform.position) * timeDelta + (Vector3) (oldAnchorPoses[i] * (1.0f - timeDelta * 0.7f));
						}
					}
				}
				else
				{
					// 충격			
					hit = true;
							
					boomStartTime = Time.time;
					
					for (int i = 0, imax = spBodys.Length; i < imax; i++)
					{
						if (i < unitlevel + 2)
						{
							spBodys[i].gameObject.SetActive(false);
							spBooms[i].gameObject.SetActive(true);
						}
					}
					
					// Damage is applied once, at the target's current position; hit being set
					// stops this branch from running again.
					targetPlaySpaceObject.Damage(damage, 0.0f, 0.0f, 0, targetPlaySpaceObject.transform.position);
				}
			}
			// 타겟을 잃어버림
			else
			{
				// With no target, the mines explode in place and no damage is dealt.
				hit = true;
				boomStartTime = Time.time;
				
				for (int i = 0, imax = spBodys.Length; i < imax; i++)
				{
					if (i < unitlevel + 2)
					{
						spBodys[i].gameObject.SetActive(false);
						spBooms[i].gameObject.SetActive(true);
					}
				}
			}
		}
	}
}

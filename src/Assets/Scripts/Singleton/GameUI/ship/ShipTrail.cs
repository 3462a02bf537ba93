/*
 * Drives up to two weapon trails on a ship. Init decides from the game options whether the trails
 * should start on their own. Update then sets both trails up against the trail panel once the
 * first sync is done, or at once for a defense ship, and retries each frame until the panel
 * exists. Activate and Deactivate switch the trails at once. Disapear stops them smoothly and
 * starts a countdown, after which Update deactivates them.
 */
using UnityEngine;

public class ShipTrail : MonoBehaviour {
	public bool			auto_inintialize;
	public bool			trail_inintialized;
	private bool		destroyStarted;
	private float		destroyTimer;
	/// <summary>
	/// Seconds between Disapear and full deactivation; Init copies it into destroyTimer.
	/// </summary>
	public float		destroyTime	= 2;

	private Transform	worldOrigin;
	
	public bool			show_trail	= true;

	public Xft.XWeaponTrail weaponTrail01;
	public Xft.XWeaponTrail weaponTrail02;

	public bool isSefenseShipTrail = false;	//2차 방어선의 함선인가

	/// <summary>
	/// Init must run before Update can set the trails up. Clearing trail_inintialized lets a reused
	/// ship run the setup again.
	/// </summary>
	public void Init() {
		destroyStarted	= false;
		destroyTimer	= destroyTime;

		// The trails start automatically only when both the player option and the current game
		// flag are true.
		if (GameManager.Instance.optionShowShipTrail == true && GameManager.Instance.showShipTrail == true) {
			auto_inintialize = true;
		} else {
			auto_inintialize = false;
		}
		trail_inintialized = false;
	}

	public void Activate() {
		destroyStarted = false;

		if (weaponTrail01 != null) {
			weaponTrail01.Activate();
		}
		
		if (weaponTrail02 != null) {
			weaponTrail02.Activate();
		}

		show_trail = true;
	}

	public void Deactivate() {
		if (weaponTrail01 != null) {
			weaponTrail01.Deactivate();
		}
		
		if (weaponTrail02 != null) {
			weaponTrail02.Deactivate();
		}

		show_trail = false;
	}

	public void Disapear() {
		destroyStarted = true;
		if (weaponTrail01 != null) {
			weaponTrail01.StopSmoothly(0.3f);
		}
		
		if (weaponTrail02 != null) {
			weaponTrail02.StopSmoothly(0.3f);
		} 
		
		show_trail = false;
	}

	void Update() {
		// Setup waits until all three flags are true and the panel exists, so it may happen
		// several frames after Init.
		if (trail_inintialized == false && auto_inintialize == true && show_trail == true) {
			if (GenericSingleton<PlayInfo>.Instance.first_sync_ok == true ||
				isSefenseShipTrail == true) {
				if (UIManager.Instance.trTrailPanel != null) {
					worldOrigin = UIManager.Instance.trTrailPanel;
					if (weaponTrail01 != null) {
						weaponTrail01.Init(worldOrigin);
						weaponTrail01.Activate();
					}
					
					if (weaponTrail02 != null) {
						weaponTrail02.Init(worldOrigin);
						weaponTrail02.Activate();
					}
					trail_inintialized = true;
				}
			}
		}

		// The countdown runs only after setup and Disapear. It then stays at 0 until Init resets
		// it, so deactivation fires once; with destroyTime 2 it fires about 2 seconds after
		// Disapear.
		if (trail_inintialized == true && destroyStarted == true && destroyTimer > 0f) {
			destroyTimer -= Time.deltaTime;
			if (destroyTimer < 0f) {
				destroyTimer = 0f;
				if (weaponTrail01 != null) {
                    weaponTrail01.Deactivate();
                }
				
				if (weaponTrail02 != null) {
                    weaponTrail02.Deactivate();
                }
			}
		}
	}

	public void SetAlpha(float _alpha) {
		if (weaponTrail01 != null) {
			// The color is always white, and alpha is scaled to 40%: _alpha 1 gives 0.4 and 0.5
			// gives 0.2.
			weaponTrail01.MyColor = new Color(1f, 1f, 1f, _alpha * 0.4f);
		}
		if (weaponTrail02 != null) {
			weaponTrail02.MyColor = new Color(1f, 1f, 1f, _alpha * 0.4f);
		}
	}

	public Quaternion GetTrailWorldRotation() {
		return this.transform.rotation;
	}

	/// <summary>
	/// Averages PointStart and PointEnd of each trail that is present: four points with both
	/// trails, two with one, and Vector3.zero with none.
	/// </summary>
	public Vector3 GetTrailWorldPosition() {
		int count = 0;
		Vector3 pos = Vector3.zero;
		if (weaponTrail01 != null) {
			pos += weaponTrail01.PointStart.position;
			pos += weaponTrail01.PointEnd.position;
			count += 2;
		}
		
		if (weaponTrail02 != null) {
			pos += weaponTrail02.PointStart.position;
			pos += weaponTrail02.PointEnd.position;
			count += 2;
		}
		if (count > 0)
			pos /= count;
		
		return pos;
	}

	public void SetTrailMaterial(Material _material) {
		if (weaponTrail01 != null) {
			weaponTrail01.ChangeMaterial(_material);
		}
		if (weaponTrail02 != null) {
			weaponTrail02.ChangeMaterial(_material);
		}
	}
}

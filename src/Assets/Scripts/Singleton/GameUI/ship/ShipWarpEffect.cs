/*
 * Shows a ship's warp visuals: a booster sprite and trail that follow a given trail point, and big
 * and small flash sprites. Init must run first. It caches the trail panel as worldOrigin, hides
 * all the sprites and copies the point's pose and scale. The flash methods store the flash offset
 * from worldOrigin and replay their tweens. LateUpdate puts the booster back on the trail point
 * and the flashes at their stored offsets every frame. After Disapear, a countdown of destroyTime
 * seconds disables the whole object.
 */
using UnityEngine;

public class ShipWarpEffect : MonoBehaviour {
	public Transform	trWarpPoint;
	public Transform	trWarpPointSmall;
	public Transform	trWarpBooster;
	public UISprite		spWarpFlash;
	public UISprite		spWarpFlashSmall;
	public UISprite		spWarpBooster;
	public Xft.XWeaponTrail warpTrail;

	private Transform	worldOrigin;
	private Transform	trWarpTrailPoint;
	private Vector3		warpFlashPos;
	private Vector3		warpFlashSmallPos;
	private bool		destroyStarted;
	private float		destroyTimer;
	public float		destroyTime	= 2;
	private bool		initialized;
	/// <summary>
	/// Uniform scale set by Init; the big flash uses four times this value and the small flash
	/// twice it.
	/// </summary>
	private float		scale = 1;

	public void Init(Transform _trWarpTrailPoint, float _scale) {
		worldOrigin = UIManager.Instance.trTrailPanel;

		gameObject.SetActive(true);
		spWarpFlash.gameObject.SetActive(false);
		spWarpFlashSmall.gameObject.SetActive(false);
		spWarpBooster.gameObject.SetActive(false);

		scale					= _scale;
		trWarpTrailPoint		= _trWarpTrailPoint;
		// With a null point, the booster pose and the trail setup are skipped, and LateUpdate also
		// stops following.
		if (trWarpTrailPoint != null) {
			trWarpBooster.position			= trWarpTrailPoint.position;
			trWarpBooster.rotation			= trWarpTrailPoint.rotation;
			trWarpBooster.localScale		= new Vector3(scale, scale, scale);
			if (warpTrail != null) {
				warpTrail.Init(worldOrigin);
			}
		}
		
		destroyStarted = false;
		destroyTimer	= destroyTime;
		
		initialized	= true;
	}

	public void WarpFlash() {
		// The offset is kept relative to worldOrigin so LateUpdate can reapply it each frame and
		// the flash stays put relative to the panel.
		warpFlashPos = trWarpTrailPoint.position - worldOrigin.position;
		spWarpFlash.gameObject.SetActive(true);
		trWarpPoint.position			= worldOrigin.position + warpFlashPos;
		trWarpPoint.localScale			= new Vector3(scale * 4, scale * 4, scale * 4);

		UITweener[]	tweens = spWarpFlash.GetComponentsInChildren<UITweener>(true);
		for (int i = 0, imax = tweens.Length; i < imax; ++i) {
			// Only group-1 tweens restart. The others are disabled so that tweens from an earlier
			// WarpFlashRepeat stop.
			if (tweens[i].tweenGroup == 1) {
				tweens[i].ResetToBeginning();
				tweens[i].enabled	= true;
			} else {
				tweens[i].enabled	= false;
			}
		}
	}

	/// <summary>
	/// Same placement as WarpFlash, but it restarts the group-2 tweens instead.
	/// </summary>
	public void WarpFlashRepeat() {
		warpFlashPos = trWarpTrailPoint.position - worldOrigin.position;
		spWarpFlash.gameObject.SetActive(true);
		trWarpPoint.position			= worldOrigin.position + warpFlashPos;
		trWarpPoint.localScale			= new Vector3(scale * 4, scale * 4, scale * 4);
		
		UITweener[]	tweens = spWarpFlash.GetComponentsInChildren<UITweener>(true);
		for (int i = 0, imax = tweens.Length; i < imax; ++i) {
			if (tweens[i].tweenGroup == 2) {
				tweens[i].ResetToBeginning();
				tweens[i].enabled	= true;
			} else {
				tweens[i].enabled	= false;
			}
		}
	}

	public void WarpFlashSmall() {
		warpFlashSmallPos = trWarpTrailPoint.position - worldOrigin.position;
		spWarpFlashSmall.gameObject.SetActive(true);
		trWarpPointSmall.position		= worldOrigin.position + warpFlashSmallPos;
		trWarpPointSmall.localScale		= new Vector3(scale * 2, scale * 2, scale * 2);
		
		// Every tween under the small flash restarts, whatever its group.
		UITweener[]	tweens = spWarpFlashSmall.GetComponentsInChildren<UITweener>(true);
		for (int i = 0, imax = tweens.Length; i < imax; ++i) {
			tweens[i].ResetToBeginning();
			tweens[i].enabled	= true;
		}
	}

	public void ActivateTrail() {
		// Stops a countdown begun by Disapear from advancing; destroyTimer keeps its current
		// value.
		destroyStarted = false;
		
		spWarpBooster.gameObject.SetActive(true);
		if (warpTrail != null) {
			warpTrail.Create(true);
			warpTrail.Activate();
		}
	}

	public void Disapear() {
		destroyStarted = true;
		spWarpBooster.gameObject.SetActive(false);
		if (warpTrail != null) {
			warpTrail.StopSmoothly(0.3f);
		}
	}

	public void LateUpdate() {
		if (initialized) {
			
			if (trWarpTrailPoint != null) {
				trWarpBooster.position			= trWarpTrailPoint.position;
				trWarpBooster.rotation			= trWarpTrailPoint.rotation;
				
				trWarpPoint.position			= worldOrigin.position + warpFlashPos;
				trWarpPointSmall.position		= worldOrigin.position + warpFlashSmallPos;
			}
			
			// Once the timer drops below zero, the whole object is disabled, which also ends
			// LateUpdate. With destroyTime 2 this is about 2 seconds after Disapear.
			if (destroyStarted == true && destroyTimer > 0f) {
				destroyTimer -= Time.deltaTime;
				if (destroyTimer < 0f) {
					destroyTimer = 0f;
					gameObject.SetActive(false);
					if (warpTrail != null) {
						warpTrail.Deactivate();
					}
				}
			}
		}
	}
}

/*
 * Drives a unit's body and light sprites, picking atlas sprite names from unitid and a two-digit
 * level. Destroyed units switch to the level 00 body and lose both lights, and Die does the same
 * after the base explosion.
 */
using UnityEngine;

public class SpriteUnitController : SpriteUnit {

    public UISprite spBody;
    public UISprite spBodyLight;
    public UISprite spBodyLightRed;

    bool destroyed = false;
    bool under_construction = false;

    public SpriteUnitController() : base() {
    }

    public void Init(int _unitlevel, bool _destroyed, bool _under_construction) {
        unitlevel = _unitlevel;
        // Levels below 1 are raised to 1, so level 0 shows like level 1.
        if (unitlevel < 1) unitlevel = 1;
        destroyed = _destroyed;
        under_construction = _under_construction;

        if (!destroyed && !under_construction) {
            if (spBody != null) {
                // The name is unitid followed by the level padded to two digits; for example,
                // unitid 101 at level 3 gives 10103.
                spBody.spriteName = string.Format("{0}{1:00}", unitid, unitlevel);
                spBody.MakePixelPerfect();
            }

            if (spBodyLight != null) {
                string AltimgName;
                // Searches downwards for the highest level that has a _light sprite; for example,
                // level 3 uses 10102_light when 10103_light is missing. The red light takes the
                // same level without a check. If none is found, the light keeps its old sprite but
                // is still activated.
                for (int i = unitlevel; i > 0; i--) {
                    AltimgName = string.Format("{0}{1:00}{2}", unitid, i, "_light");
                    if (spBodyLight.atlas.GetSprite(AltimgName) != null) {
                        spBodyLight.spriteName = AltimgName;
                        spBodyLight.MakePixelPerfect();
                        if (spBodyLightRed != null) {
                            spBodyLightRed.spriteName = string.Format("{0}{1:00}{2}", unitid, i, "_redlight");
                            spBodyLightRed.MakePixelPerfect();

                            spBodyLightRed.gameObject.SetActive(true);
                        }
                        break;
                    }
                }
                spBodyLight.gameObject.SetActive(true);
            }
        } else {
            if (spBody != null) {
                // Destroyed takes priority over under construction. Under construction shows the
                // normal level sprite but no lights.
                if (destroyed) {
                    spBody.spriteName = unitid + "00";
                    spBody.MakePixelPerfect();
                } else if (under_construction) {
                    spBody.spriteName = string.Format("{0}{1:00}", unitid, unitlevel);
                    spBody.MakePixelPerfect();
                }
            }

            if (spBodyLight != null) {
                spBodyLight.gameObject.SetActive(false);
            }

            if (spBodyLightRed != null) {
                spBodyLightRed.gameObject.SetActive(false);
            }
        }
    }

    void Update() {
        UpdateCallback();

        // Destroyed units skip the HP fade, so their bars keep their last alpha.
        if (!destroyed) {
            UpdateHpAlpha();
        }
    }

    public override void Die(bool _silent) {
        base.Die(_silent);

        if (spBody != null) {
            spBody.spriteName = unitid + "00";
            spBody.MakePixelPerfect();
        }
        if (spBodyLight != null) {
            spBodyLight.gameObject.SetActive(false);
        }
        if (spBodyLightRed != null) {
            spBodyLightRed.gameObject.SetActive(false);
        }
    }
}

/*
 * Runs a camouflage flipbook on a unit in three timed phases. The frames animate for boomTime,
 * then the sprite is hidden for endingTime, and after that the object destroys itself. Init sets
 * the parent SpriteUnit's camouflage depth to 1 and the last phase sets it back to 0, so this
 * object must be a direct child of a SpriteUnit.
 */
using UnityEngine;

public class CamouflageEffect : MonoBehaviour
{
    public UISprite spEffect;
    public float endingTime;

    public string sprite_prefix = "boom_small_";
    public int start_sprite_id = 1;
    public int end_sprite_id = 10;
    public float loopTime = 0.8f;
    public float boomTime = 0.8f;
    private float startTime;
    private float boomScale = 1f;

    /// <summary>
    /// InitTimer replaces the inspector value of boomTime before Init, so all three phases are
    /// measured with the given duration.
    /// </summary>
    public void InitTimer(float scale, float _boomTime)
    {
        boomTime = _boomTime;
        Init(scale);
    }

    public void Init(float scale)
    {
        if (UIManager.Instance.uiRoot == null)
            return;

		startTime = Time.time;

        boomScale = scale;
        if (spEffect != null)
        {
            spEffect.transform.localScale = new Vector3(scale, scale, scale);
        }

        transform.parent.gameObject.GetComponent<SpriteUnit>().SetCamouflagePosZ(1f);
    }

    void Update()
    {
        if (startTime + boomTime > Time.time)
        {
            if (spEffect != null)
            {
                float t = (Time.time - startTime) / loopTime;
                int matchCount = end_sprite_id - start_sprite_id + 1;
                int spriteid = (int)(t * matchCount + 1f);
                if (spriteid < 1)
                    spriteid = 1;

                // Same frame arithmetic as the boom effect: with ids 1 to 10 and a 0.8 s loop, 1.2
                // s elapsed gives t = 1.5, then (int)(15+1) is 16, and 16 % 10 + 1 gives 7. The
                // frames wrap around rather than stop.
                spriteid = spriteid % matchCount + start_sprite_id;

                spEffect.spriteName = sprite_prefix + string.Format("{0:00}", spriteid);
            }
        }
        else if (startTime + boomTime + endingTime > Time.time)
        {
            // The activeSelf check makes the hide a single call across the whole ending phase.
            if (spEffect != null && spEffect.gameObject.activeSelf)
            {
                spEffect.gameObject.SetActive(false);
            }
            
        }
        else
        {
            transform.parent.gameObject.GetComponent<SpriteUnit>().SetCamouflagePosZ(0f);

            GameObject.Destroy(gameObject);
        }
	}
}

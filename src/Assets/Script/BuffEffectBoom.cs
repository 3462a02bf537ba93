/*
 * Plays a timed flipbook explosion that moves with its parent at a fixed offset. Init records the
 * start time and the offset between the given start point and the parent. Each Update then places
 * the object at that offset and picks a numbered frame name from the elapsed time. It destroys the
 * object once boomTime has passed or the parent or sprite is missing.
 */
using UnityEngine;

public class BuffEffectBoom : MonoBehaviour
{
    private Transform trParent;

    public UISprite spBoom;

    Transform worldOrigin = null;
    public string sprite_prefix = "boom_small_";
    public int start_sprite_id = 1;
    public int end_sprite_id = 10;
    public float sprite_loop_time = 0.8f;
    public float boomTime = 0.8f;
    private float startTime;
    private Vector3 startPos;

    /// <summary>
    /// If there is no trail panel, Init returns early and leaves trParent null, so the first Update
    /// destroys the object.
    /// </summary>
    public void Init(Transform _trParent, Vector3 _startPos, float _scale)
    {
        worldOrigin = UIManager.Instance.trTrailPanel;
        if (worldOrigin == null)
            return;

        trParent = _trParent;
		startTime = Time.time;

        startPos = _startPos - trParent.position;

        if (spBoom != null)
        {
            spBoom.transform.localScale = new Vector3(_scale, _scale, _scale);

            // The sprite takes the trail panel's layer, so it renders on the same layer as that
            // panel.
            spBoom.gameObject.layer = worldOrigin.gameObject.layer;

            transform.position = trParent.position + startPos;
        }
    }

    void Update()
    {
        if (startTime + boomTime > Time.time)
        {
            if (trParent != null && spBoom != null)
            {
                transform.position = trParent.position + startPos;
            
                float t = (Time.time - startTime) / sprite_loop_time;
                int matchCount = end_sprite_id - start_sprite_id + 1;
                // Frame trace with ids 1 to 10 and a 0.8 s loop: at 0.4 s, t is 0.5, so
                // (int)(0.5*10+1) is 6, and 6 % 10 + 1 gives 7. The name becomes boom_small_07,
                // because {0:00} pads to two digits.
                int spriteid = (int)(t * matchCount + 1f);
                if (spriteid < 1)
                    spriteid = 1;

                spriteid = spriteid % matchCount + start_sprite_id;

                spBoom.spriteName = sprite_prefix + string.Format("{0:00}", spriteid);
            }
            else
            {
                GameObject.Destroy(gameObject);
            }
        }
        else
        {
            GameObject.Destroy(gameObject);
        }
    }
}

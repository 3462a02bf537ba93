/*
 * Flies a decorative ship across the UI on a random two-leg path: from one side, through a random
 * middle point, to the far side. It switches between three sprites by how steeply it descends.
 * Restart picks the direction, points and timings. Update interpolates along the current leg,
 * holds for three seconds at the end, then restarts.
 */
using UnityEngine;

public class Ship1Moving : MonoBehaviour
{
    public UISprite phase1;
    public UISprite phase2;
    public UISprite phase3;

    bool goLeft;

    Vector3 startpos;
    Vector3 midpos;
    Vector3 endpos;

    float starttime;
    float midtime;
    float endtime;

    Vector3 currentpos;
    Vector3 currentdir;
    // Use this for initialization
    void Start()
    {
        Restart();
    }

    // Update is called once per frame
    void Update()
    {
        float curtime = Time.time;
        if (curtime < midtime)
        {
            // t2 runs from 0 at starttime to 1 at midtime. For example, 4 s into a 10 s leg gives
            // 0.4, so the ship is 40% of the way from startpos to midpos.
            float t2 = 1f - (midtime - curtime) / (midtime - starttime);
            currentpos = midpos * t2 + startpos * (1f - t2);
            currentdir = (midpos - startpos).normalized;
        }
        else if (curtime < endtime)
        {
            float t2 = 1f - ((endtime - curtime) / (endtime - midtime));
            currentpos = endpos * t2 + midpos * (1f - t2);
            currentdir = (endpos - midpos).normalized;
        }
        else if (curtime > endtime + 3f)
        {
            // Between endtime and endtime + 3, the last position and direction are kept, so the
            // ship waits at the edge before the next run.
            Restart();
        }

        transform.localPosition = currentpos;
        // The slope is descent per unit of horizontal travel, with the sign of x dropped. Below
        // -0.15 shows phase3, -0.15 to -0.05 shows phase2, and anything flatter or rising shows
        // phase1; for example (0.98, -0.2) gives about -0.20, so phase3. When |x| is 0.1 or less,
        // the sprites are left as they were.
        float xx = Mathf.Abs(currentdir.x);
        float yy = currentdir.y;
        if (xx > 0.1f)
        {
            if (yy / xx < -0.15f)
            {
                phase1.gameObject.SetActive(false);
                phase2.gameObject.SetActive(false);
                phase3.gameObject.SetActive(true);
            }
            else if (yy / xx < -0.05f)
            {
                phase1.gameObject.SetActive(false);
                phase2.gameObject.SetActive(true);
                phase3.gameObject.SetActive(false);
            }
            else
            {
                phase1.gameObject.SetActive(true);
                phase2.gameObject.SetActive(false);
                phase3.gameObject.SetActive(false);
            }
        }
    }

    public void Restart()
    {
        // A random float above 0.5 means the ship starts on the right and flies left.
        goLeft = (Random.Range(0f, 1f) > 0.5f) ? true : false;

        if (goLeft)
        {
            startpos = new Vector3(550f, -100f + Random.Range(-50f, 50f), 0f);
            midpos = new Vector3(Random.Range(-100f, 100f), startpos.y + Random.Range(-50f, 50f), 0f);
            // endpos is 30 to 100 units below midpos, so the second leg always descends. The x
            // scale is mirrored to -1 for flights to the right, which flips the sprites.
            endpos = new Vector3(-550f, midpos.y + Random.Range(-100f, -30f), 0f);
            transform.localScale = new Vector3(1f, 1f, 1f);
        }
        else
        {
            startpos = new Vector3(-550f, -100f + Random.Range(-50f, 50f), 0f);
            midpos = new Vector3(Random.Range(-100f, 100f), startpos.y + Random.Range(-50f, 50f), 0f);
            endpos = new Vector3(550f, midpos.y + Random.Range(-100f, -30f), 0f);
            transform.localScale = new Vector3(-1f, 1f, 1f);
        }

        starttime = Time.time;
        // Each leg lasts 8 to 11 seconds.
        midtime = starttime + Random.Range(8f, 11f);
        endtime = midtime + Random.Range(8f, 11f);
    }
}

/*
 * Flies a decorative ship on the same kind of random two-leg path, centred on the height posY. It
 * has no sprite switching, and it waits a random time before each run.
 */
using UnityEngine;

public class Ship2Moving : MonoBehaviour
{
    public float posY;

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
            // Before starttime, t2 is negative, so the ship is placed past startpos on the line of
            // the first leg and is already moving inward.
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
            Restart();
        }

        transform.localPosition = currentpos;
    }

    public void Restart()
    {
        goLeft = (Random.Range(0f, 1f) > 0.5f) ? true : false;

        if (goLeft)
        {
            startpos = new Vector3(550f, posY + Random.Range(-50f, 50f), 0f);
            midpos = new Vector3(Random.Range(-100f, 100f), startpos.y + Random.Range(-50f, 50f), 0f);
            endpos = new Vector3(-550f, midpos.y + Random.Range(-100f, -30f), 0f);
            transform.localScale = new Vector3(1f, 1f, 1f);
        }
        else
        {
            startpos = new Vector3(-550f, posY + Random.Range(-50f, 50f), 0f);
            midpos = new Vector3(Random.Range(-100f, 100f), startpos.y + Random.Range(-50f, 50f), 0f);
            endpos = new Vector3(550f, midpos.y + Random.Range(-100f, -30f), 0f);
            transform.localScale = new Vector3(-1f, 1f, 1f);
        }

        // The start is delayed by 3 to 4 s, and each leg lasts 15 to 21 s.
        starttime = Time.time + Random.Range(3f, 4f);
        midtime = starttime + Random.Range(15f, 21f);
        endtime = midtime + Random.Range(15f, 21f);
    }
}

/*
 * Alternates two hand images in a repeating two-second cycle while both are assigned.
 */
using UnityEngine;

public class PlayZoomIndicator : MonoBehaviour
{
    PlayScript playScript;
    PlaySkillDescription playSkillDescription;
    public GameObject objHand1;
    public GameObject objHand2;

    float startZoom = 1.0f;
    
    bool initialized = false;

    float flickTimer;

    /// <summary>
    /// Hand 1 shows during the first second and hand 2 during the second, so at 1.3 s hand 2 is on.
    /// Past 2 the timer resets to 0 without switching, and hand 1 returns on the next frame.
    /// </summary>
    private void Update()
    {
        if(objHand1 != null && objHand2 != null)
        {
            flickTimer += Time.deltaTime;
            if(flickTimer < 1.0f)
            {
                if(!objHand1.activeSelf)
                {
                    objHand1.SetActive(true);
                    objHand2.SetActive(false);
                }
            }else if(flickTimer < 2.0f)
            {
                if(objHand1.activeSelf)
                {
                    objHand1.SetActive(false);
                    objHand2.SetActive(true);
                }
            }
            else
            {
                flickTimer = 0.0f;
            }
        }
    }
}

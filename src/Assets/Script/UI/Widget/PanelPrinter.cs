/*
 * Reveals a clipped UIPanel by sliding its clip offset from the full clip height down to zero.
 * Reset hides it, StartPrint schedules the slide after startDelay, and Update moves it at clip
 * height divided by printTime per second.
 */
using UnityEngine;

public class PanelPrinter : MonoBehaviour
{
    private UIPanel panel;

    private float printStartTime = 0f;
    public float startDelay = 1f;
    public float printTime = 1f;

    private float printSpeedFactor = 540f;
    private float clippingOffsetY = 540f;

    void Start()
    {
        panel = gameObject.GetComponent<UIPanel>();
        Reset();
    }

    void Update()
    {
        if (panel && printStartTime != 0f && Time.time >= printStartTime)
        {
            if (clippingOffsetY > 0f)
            {
                clippingOffsetY -= Time.deltaTime * printSpeedFactor;
                if (clippingOffsetY < 0f) clippingOffsetY = 0f;
                panel.clipOffset = new Vector2(0f, clippingOffsetY);
            }
        }
    }

    public void Reset()
    {
        if (panel)
        {
            // For example, a clip height of 540 with printTime 1 gives 540 per second, so the
            // slide ends one second after it starts. A printTime of 0 keeps the previous speed.
            float frameSizeY = panel.baseClipRegion.w;
            if (printTime > 0f)
                printSpeedFactor = frameSizeY / printTime;

            clippingOffsetY = frameSizeY;
            panel.clipOffset = new Vector2(0f, clippingOffsetY);

            // A start time of 0 means idle, which Update checks before moving anything.
            printStartTime = 0f;
        }
    }

    public void StartPrint()
    {
        printStartTime = Time.time + startDelay;
    }
}

/*
 * On click, activates the target and replays its tweens from the start, rewinds its panel
 * printers, then replays the background's tweens. Both searches include inactive children, so
 * hidden ones are not skipped.
 */
using UnityEngine;

public class OpenBtn : MonoBehaviour
{
    public GameObject bg;
    public GameObject openTarget;

    public void OnClick()
    {
        if (openTarget != null)
        {
            openTarget.SetActive(true);

            UITweener[] anims = openTarget.GetComponentsInChildren<UITweener>(true);
            for (int i = 0, imax = anims.Length; i < imax; ++i)
            {
                anims[i].ResetToBeginning();
                anims[i].Play(true);
            }

            PanelPrinter[] printers = openTarget.GetComponentsInChildren<PanelPrinter>(true);
            for (int i = 0, imax = printers.Length; i < imax; ++i)
            {
                // Reset hides the panel again and clears its start time, so the reveal waits for a
                // later StartPrint.
                printers[i].Reset();
            }
        }

        if (bg != null)
        {
            UITweener[] anims = bg.GetComponentsInChildren<UITweener>(true);
            for (int i = 0, imax = anims.Length; i < imax; ++i)
            {
                anims[i].ResetToBeginning();
                anims[i].Play(true);
            }
        }
    }
}

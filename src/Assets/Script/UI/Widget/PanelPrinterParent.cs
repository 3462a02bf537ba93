/*
 * Starts every PanelPrinter under this object, inactive ones included, each after its own delay.
 */
using UnityEngine;

public class PanelPrinterParent : MonoBehaviour
{
    public void StartPrint()
    {
        PanelPrinter[] printers = gameObject.GetComponentsInChildren<PanelPrinter>(true);
        for (int i = 0, imax = printers.Length; i < imax; ++i)
        {
            printers[i].StartPrint();
        }
    }
}

/*
 * Toggles between two tabs, showing the chosen tab and its highlight while hiding the other pair;
 * it resets to the first tab on every enable.
 */
using UnityEngine;

public class Tap_Select : MonoBehaviour
{
    public GameObject tap1, tap_light1;
    public GameObject tap2, tap_light2;

    private void OnEnable()
    {
        SelectTap(0);
    }

    int currenttap;

    /// <summary>
    /// Values other than 0 or 1 change nothing on screen.
    /// </summary>
    public void SelectTap(int type)
    {
        currenttap = type;

        if (type == 0)
        {
            tap1.SetActive(true);
            tap_light1.SetActive(true);

            tap2.SetActive(false);
            tap_light2.SetActive(false);
        }
        else if (type == 1)
        {
            tap1.SetActive(false);
            tap_light1.SetActive(false);

            tap2.SetActive(true);
            tap_light2.SetActive(true);
        }
    }
}

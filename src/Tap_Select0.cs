/*
 * Shows one tab and its highlight from parallel arrays and hides all the others, resetting to tab
 * 0 each time the object is enabled.
 */
using UnityEngine;

public class Tap_Select0 : MonoBehaviour
{
    public GameObject[] tap;
    public GameObject[] tap_light;

    /// <summary>
    /// Activates every pair first; tap_light must be at least as long as tap.
    /// </summary>
    private void Awake()
    {
        for (int i = 0; i < tap.Length; i++)
        {
            tap[i].SetActive(true);
            tap_light[i].SetActive(true);
        }
    }

    private void OnEnable()
    {
        SelectTap(0);
    }

    int currenttap;

    public void SelectTap(int type)
    {
        currenttap = type;

        for (int i = 0; i < tap.Length; i++)
        {
            if (i == currenttap)
            {
                tap[i].SetActive(true);
                tap_light[i].SetActive(true);
            }
            else
            {
                tap[i].SetActive(false);
                tap_light[i].SetActive(false);
            }
        }
    }
}

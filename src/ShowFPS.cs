/*
 * Every LateUpdate, copies the fps component's current value into the label text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShowFPS : MonoBehaviour
{
    public Fps fps;
    public Text label;

    void LateUpdate()
    {
        // No space is added, so a value of 60 shows as "60FPS".
        label.text = String.Format("{0}{1}", fps.currentfps.ToString(), "FPS");
    }
}

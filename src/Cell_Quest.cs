/*
 * Holds UI references for one quest cell, with no logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class Cell_Quest : MonoBehaviour
{
    public Text Title;
    public Text Start;
    public Text End;
    public Text RewardDesc;
    public Image Gage;
    public GameObject Lock;
}

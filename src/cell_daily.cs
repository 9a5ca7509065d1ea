/*
 * Holds UI references for one daily-reward cell, with no logic.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class cell_daily : MonoBehaviour
{
    public GameObject Done;
    public TextMeshProUGUI day;
    public TextMeshProUGUI Reward;
    public Image dayBack;

}

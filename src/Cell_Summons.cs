/*
 * Holds the level, title, description and price text references of one summons cell.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Cell_Summons : MonoBehaviour
{
    public TextMeshProUGUI Lv;
    public Text Title;
    public Text Desc;
    public TextMeshProUGUI LvUpDesc;
    public TextMeshProUGUI LvUpPrice;
}

/*
 * Holds the text, icon and lock-object references of one list cell, and has no logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Cell_Arti : MonoBehaviour
{
    public Text Lv;
    public Text Title;
    public Text Desc;
    public TextMeshProUGUI LvUpDesc;
    public TextMeshProUGUI LvUpPrice;
    public GameObject MaxLock;
    public Image Icon;
}

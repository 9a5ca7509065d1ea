/*
 * Holds UI references for one lab cell, and has no logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class Cell_Lab : MonoBehaviour
{
    public Text Lv;
    public Text Title;
    public Text Desc;
    public Text LvUpDesc;
    public Text LvUpPrice;
    public GameObject MaxLock;
    public Image Icon;
}

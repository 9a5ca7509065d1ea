/*
 * Shows one equipment-book entry: its icon, a rank-coloured background, and a lock overlay when
 * the item number is not in the player data's list for that type. OpenPop asks the stored
 * Popup_equipbook to show the description of this entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class EqBookCell : MonoBehaviour
{
    Popup_equipbook book;
    public Image Eq_icon;
    public Image Eq_back;
    public GameObject lockobj;
    int currentItemNum;
    ItemType currenttype;

    public CanvasGroup cg;

    GameManager GM;
    Data myData;
    void Awake()
    {
        GM = GameManager.Instance;
        myData = GM.myData;
    }
    public void Init(ItemType type, int num, Popup_equipbook _b)
    {
        // The book is only set on the first Init; later calls keep the first popup passed in.
        if (book == null)
        {
            book = _b;
        }
        // Init can run before Awake has, so the manager and data are fetched here too when they
        // are still null.
        if (GM == null)
        {
            GM = GameManager.Instance;
        }
        if (myData == null)
        {
            myData = GM.myData;
        }

        currenttype = type;
        currentItemNum = num;

        Eq_icon.sprite = GM.EquipImage(type, num);
        Eq_back.color = GM.EquipRankColor(type, num);

        // Types other than these four leave the lock object unchanged.
        switch (type)
        {
            case ItemType.Weapon:
                lockobj.SetActive(!myData.myEquip_weapon.Contains(num));
                break;
            case ItemType.Shield:
                lockobj.SetActive(!myData.myEquip_shield.Contains(num));
                break;
            case ItemType.Amulet:
                lockobj.SetActive(!myData.myEquip_amulet.Contains(num));
                break;
            case ItemType.Ring:
                lockobj.SetActive(!myData.myEquip_ring.Contains(num));
                break;
        }
    }
    public void OpenPop()
    {
        book.ShowDesc(currenttype, currentItemNum);
    }
}

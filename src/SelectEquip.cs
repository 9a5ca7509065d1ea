/*
 * One equipment slot in a list: Init stores the item's id and type, shows its icon, rank color and
 * enchant level, and marks it if equipped; OpenPop hands the id back to the owning Tap_Equipment.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SelectEquip : MonoBehaviour
{
    GameManager GM;
    Tap_Equipment TE;
    public GameObject isEq;
    Transform myT;
    public string Eq_ID;
    public ItemType Eq_Type;
    public Image Eq_icon;
    public Image Eq_back;

    public TextMeshProUGUI Eq_Echant;
    private void Awake()
    {
        GM = GameManager.Instance;
        myT = transform;
    }
    private void OnEnable()
    {
        myT.localScale = Vector3.one;
    }

    public void Init(ItemType type, string ID, Tap_Equipment te)
    {
        TE = te;
        // Init can be called before Awake has run, so the manager is fetched here when still
        // unset.
        if (GM == null)
        {
            GM = GameManager.Instance;
        }

        Eq_ID = ID;
        Eq_Type = type;
        Eq_icon.sprite = GM.invenItem(ID).Image;
        // The item's rank, cast to int, indexes the rank color array.
        Eq_back.color = GM.Item_Rank_Color[(int)GM.invenItem(ID).Rank];
     
        Eq_Echant.text = "+" + GM.invenItem(ID).EnchantValue;
        if (isEq != null)
        {
            isEq.SetActive(false);
            // The marker is switched off first, then on only if the owning tab reports this item
            // as equipped.
            isEq.SetActive(TE.isEqItem(type, ID));
        }
    }
    public void OpenPop()
    {
        TE.ShowEqPop(Eq_Type, Eq_ID);
    }
}

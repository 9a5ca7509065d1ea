/*
 * Shows an equipment collection book with one tab per equipment kind, plus an item detail popup.
 * ShowList takes the item count for the selected tab from GameManager's lists and fills that many
 * cells, in reverse index order, through their EqBookCell components. ShowDesc fills the detail
 * popup for one item from GameManager's item data. The last chosen tab is kept in currenttype and
 * shown again whenever the popup is enabled.
 */
using System.Collections.Generic;
using BackEnd;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Popup_equipbook : MonoBehaviour
{
    GameManager GM;
    public GameObject[] lights;
    public GameObject infoPop; //설명창

    public GridLayoutGroup layoutGroup;
    public List<GameObject> cells = new List<GameObject>();
    /// <summary>
    /// Index-aligned with cells and filled once in Awake, so ShowList does not need to call
    /// GetComponent each time.
    /// </summary>
    List<EqBookCell> bookCells = new List<EqBookCell>();

    int currenttype = 0;
    public Text totalnum;

    public RectTransform rect;
    public ScrollRect scrollRect;

    public Tap_Equipment TE;

    //설명
    public Text GetItemName;
    public Text GetItemRank;
    public Text GetItemValue;
    public Image GetItemImg;
    public Image GetItemType;

    //설명 파티클
    public ParticleSystem GetItemParticle;
    void Awake()
    {
        GM = GameManager.Instance;

        bookCells.Clear();
        for (int i = 0; i < cells.Count; i++)
        {
            bookCells.Add(cells[i].GetComponent<EqBookCell>());
        }
    }
    void OnEnable()
    {
        ShowList(currenttype);
    }

    public void ShowList(int type)
    {
        infoPop.SetActive(false);

        for (int i = 0; i < lights.Length; i++)
        {
            lights[i].SetActive(false);
        }
        // type is used directly as an index into lights and is later cast to ItemType, so the tab
        // order must match both the lights array and the ItemType values.
        lights[type].SetActive(true);

        // Guards against ShowList running before Awake has cached the GameManager.
        if (GM == null)
        {
            GM = GameManager.Instance;
        }

        currenttype = type;

        //장비 갯수 확인
        int count = 0;
        // A type outside 0 to 3 leaves count at 0, which hides every cell.
        switch (type)
        {
            case 0:
                count = GM.Weapon.Count;
                break;
            case 1:
                count = GM.Shield.Count;
                break;
            case 2:
                count = GM.Amulet.Count;
                break;
            case 3:
                count = GM.Ring.Count;
                break;
        }

        //장비 정보 보여주기
        for (int i = 0; i < cells.Count; i++)
        {
            //장비 갯수만큼만 활성화
            if (i < count)
            {
                // Cells list items highest index first: with a count of 3, cells 0, 1 and 2
                // receive items 2, 1 and 0.
                int num = (count - 1) - i;
                cells[i].gameObject.SetActive(true);
                // The popup passes itself to each cell, along with the item kind and index.
                bookCells[i].Init((ItemType)currenttype, num, this);
            }
            else
            {
                cells[i].gameObject.SetActive(false);
            }
        }
        totalnum.text = GM.total_eqbook_num() + "/" + GM.total_eq_num();
    }

    public void ShowDesc(ItemType type, int num)
    {
        Item item = GM.itemData(type, num);
        int rankcode = (int)item.Rank;

        GetItemName.text = GM.EquipName(type, num);
        GetItemRank.text = item.Rank.ToString();

        GetItemName.color = GM.Item_Rank_Color[rankcode];
        GetItemRank.color = GM.Item_Rank_Color[rankcode];

        GetItemImg.sprite = item.Image;
        string valueText = string.Empty;
        int value = item.Value;
        // Amulet values are stored in tenths and shown with at most one decimal: 25 becomes 2.5
        // and 30 becomes 3.
        if (type == ItemType.Amulet)
        {
            valueText = (value * 0.1f).ToString("0.#");
        }
        else
        {
            valueText = GameManager.ToKMB(value);
        }

        string unit = string.Empty;
        // Every kind except Shield gets a percent sign after its value.
        if (type != ItemType.Shield)
        {
            unit = "%";
        }
        GetItemType.sprite = TE.stat_icons[(int)type];

        // The particle colour uses the same rank colour as the name and rank text.
        var pmain = GetItemParticle.main;
        pmain.startColor = GM.Item_Rank_Color[rankcode];

        GetItemValue.text = valueText + unit;
        infoPop.SetActive(true);
    }
}

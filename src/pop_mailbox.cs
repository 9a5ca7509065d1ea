/*
 * Pages through the player's pending gift mail, five entries at a time. On enable it asks
 * UIManager to reload the inventory and subscribes updatelist to MailUpdate. updatelist then
 * redraws the page from UM.gifts, looking up each gift's catalog entry in GM.CurrentCatalog.
 * NextPage and BeforePage move the page within its bounds and redraw, and UnLock passes a gift
 * instance ID to UIManager.
 */
using PlayFab;
using PlayFab.ClientModels;
using Firebase.Analytics;
using BackEnd;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using UnityEngine.Purchasing;

public class pop_mailbox : MonoBehaviour
{
    GameManager GM;
    LocalizeManager LM;
    public UIManager UM;
    Data myData;
    public GameObject loading;

    public Text current;
    public GameObject lockNext;
    public GameObject lockBefore;

    /// <summary>
    /// Zero-based index of the last page; currentpage is kept between 0 and this value.
    /// </summary>
    int maxpage = 0;
    int currentpage = 0;

    public cell_gift[] cellgift;
    public GameObject[] cellgiftobj;
    void Awake()
    {
        GM = GameManager.Instance;
        myData = GM.myData;
        LM = LocalizeManager.Instance;
    }
    void OnEnable()
    {
        // The loading overlay stays up until updatelist runs on the MailUpdate event, and the page
        // is reset to the first one.
        loading.SetActive(true);
        UM.InventoryReload();
        currentpage = 0;
        EventManager.StartListening(MyEvent.MailUpdate, updatelist);
    }
    void OnDisable()
    {
        EventManager.StopListening(MyEvent.MailUpdate, updatelist);
    }
    void updatelist()
    {
        loading.SetActive(true);
        int count = UM.gifts.Count;
        // With no gifts, all five cells are hidden, both page arrows are locked and the page label
        // is fixed at 1.
        if (count <= 0)
        {
            loading.SetActive(false);
            for (int i = 0; i < 5; i++)
            {
                cellgiftobj[i].SetActive(false);
            }
            lockNext.SetActive(true);
            lockBefore.SetActive(true);
            current.text = "1";
        }
        else
        {
            // Five gifts fit on a page, so 12 gifts give ceil(2.4) - 1 = 2, meaning pages 0 to 2.
            // The clamps keep currentpage valid when the list shrinks between redraws.
            maxpage = Mathf.CeilToInt(count / 5f) - 1;
            if (currentpage > maxpage)
            {
                currentpage = maxpage;
            }
            if (currentpage < 0)
            {
                currentpage = 0;
            }

            // Number of gifts on the last page, from 1 to 5: 12 gifts leave 2, while 10 gifts give
            // 0, which is turned into a full page of 5.
            int remain = count % 5;
            if (remain == 0)
            {
                remain = 5;
            }

            int startpos = 0;
            int endpos = 0;

            // For 12 gifts, page 2 covers indexes 10 to 11 and page 0 covers 0 to 4. With a single
            // page, remain equals the gift count.
            if (maxpage > 0)
            {
                if (currentpage == maxpage)
                {
                    startpos = currentpage * 5;
                    endpos = startpos + remain;
                }
                else { 
                    startpos = currentpage * 5;
                    endpos = startpos + 5;
                }
            }
            else {
                startpos = 0;
                endpos = remain;
            }

            for (int i = 0; i < 5; i++)
            {
                // Slots past this page's gift count are hidden, so data left over from a previous
                // page is not shown.
                cellgiftobj[i].SetActive(i < endpos - startpos);
            }

            int cell = 0;
            Debug.Log(maxpage + "/" + startpos + "/" + endpos);
            // Loops over the gift indexes of the current page only; cell is the slot being filled,
            // from 0 to 4.
            for (int i = startpos; i < endpos; i++)
            {
                CatalogItem catalogItem = GM.CurrentCatalog.Find(_item => _item.ItemId == UM.gifts[i].ItemId);

                // Each gift is matched to its catalog entry by ItemId. The cell shows the entry's
                // DI virtual currency amount, its translated display name and the purchase time in
                // local time, and it keeps the gift's instance ID.
                cellgift[cell].value.text = catalogItem.Container.VirtualCurrencyContents["DI"].ToString();
                cellgift[cell].title.text = LM.translate(catalogItem.DisplayName);
                cellgift[cell].date.text = UM.gifts[i].PurchaseDate.Value.ToLocalTime().ToString("yyyy-MM-dd\nHH:mm:ss");
                cellgift[cell].ID = UM.gifts[i].ItemInstanceId;
                cell++;
            }

            // Arrows are locked at each end of the page range, and both are locked when there is
            // only one page.
            if (maxpage <= 0)
            {
                lockNext.SetActive(true);
                lockBefore.SetActive(true);
            }
            else {
                if (currentpage >= maxpage)
                {
                    lockNext.SetActive(true);
                }
                else {
                    lockNext.SetActive(false);
                }


                if (currentpage <= 0)
                {
                    lockBefore.SetActive(true);
                }
                else {
                    lockBefore.SetActive(false);
                }
            }

            current.text = (currentpage + 1).ToString();
            loading.SetActive(false);
            EventManager.TriggerEvent(MyEvent.LoadingOff);
        }
    }

    /// <summary>
    /// Both paging methods clamp the page before redrawing, so repeated taps at an end just redraw
    /// the same page.
    /// </summary>
    public void NextPage()
    {
        currentpage += 1;
        if (currentpage > maxpage)
        {
            currentpage = maxpage;
        }
        updatelist();
    }
    public void BeforePage()
    {
        currentpage -= 1;
        if (currentpage < 0)
        {
            currentpage = 0;
        }
        updatelist();
    }


    public void UnLock(string ID)
    {
        UM.UnLockGift(ID);
    }
}

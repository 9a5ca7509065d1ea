/*
 * Builds the summon upgrade tab from saved summon levels. Init sets each cell's lock, max-level
 * overlay, level, price, title and description, and it re-runs whenever SummonUpdate is raised
 * while the tab is enabled. UpgradeSummon first confirms the login behind a loading overlay. It
 * then pays diamonds through GameManager, raises the level, logs an analytics event, saves, and
 * raises SummonUpdate, which redraws this tab.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Tab_Summons : MonoBehaviour
{
    GameManager GM;
    PlayerManager PM;
    LocalizeManager LM;

    public Cell_Summons[] cells;
    public GameObject[] locks;
    public GameObject[] maxlock;
    /// <summary>
    /// There is one localized description per summon type, and Init indexes it by cell position.
    /// </summary>
    string[] summonDesc = new string[4];

    private void Awake()
    {
        GM = GameManager.Instance;
        PM = FindObjectOfType<PlayerManager>();
        LM = LocalizeManager.Instance;

    }

    private void OnEnable()
    {
        // Init runs before subscribing, so the tab is current each time it is shown.
        Init();

        EventManager.StartListening(MyEvent.SummonUpdate, Init);
    }

    private void OnDisable()
    {
        EventManager.StopListening(MyEvent.SummonUpdate, Init);
    }

    /// <summary>
    /// Concatenates the arguments in order and skips empty ones; for example, MergeText("a", "\n",
    /// "b") gives "a\nb".
    /// </summary>
    string MergeText(string t1 = "", string t2 = "", string t3 = "", string t4 = "", string t5 = "", string t6 = "", string t7 = "")
    {
        StringBuilder mergedText = new StringBuilder();
        if (t1 != string.Empty)
        {
            mergedText.Append(t1);
        }
        if (t2 != string.Empty)
        {
            mergedText.Append(t2);
        }
        if (t3 != string.Empty)
        {
            mergedText.Append(t3);
        }
        if (t4 != string.Empty)
        {
            mergedText.Append(t4);
        }
        if (t5 != string.Empty)
        {
            mergedText.Append(t5);
        }
        if (t6 != string.Empty)
        {
            mergedText.Append(t6);
        }
        if (t7 != string.Empty)
        {
            mergedText.Append(t7);
        }
        return mergedText.ToString();
    }

    void Init()
    {
        for (int j = 0; j < locks.Length; j++)
        {
            // A lock stays visible while the summon is unbought, meaning its level is 0.
            locks[j].SetActive(GM.myData.SummonsLv[j] < 1);
        }
        for (int k = 0; k < maxlock.Length; k++)
        {
            // The max overlay appears once the level reaches PM.SummonMaxLv.
            maxlock[k].SetActive(GM.myData.SummonsLv[k] >= PM.SummonMaxLv);
        }

        summonDesc[0] = MergeText(LM.translate("summondesc1"), "\n", LM.translate("atk"));
        summonDesc[1] = MergeText(LM.translate("summondesc2"), "\n", LM.translate("mspeed"));
        summonDesc[2] = MergeText(LM.translate("summondesc3"), "\n", LM.translate("hp"));
        summonDesc[3] = MergeText(LM.translate("summondesc4"), "\n", LM.translate("aspeed"));

        for (int i = 0; i < cells.Length; i++)
        {
            cells[i].Lv.text = "Lv." + GM.myData.SummonsLv[i];
            // "N0" adds thousands separators with no decimals, so 1000 shows as "1,000" in an
            // English culture.
            cells[i].LvUpPrice.text = summonPrice(i).ToString("N0");
            cells[i].Title.text = LM.translate("summon" + (i + 1));
            // An unbought summon shows "BUY" and previews SummonStats with a second argument of 1.
            // An owned summon shows its per-level gain SummonPer and SummonStats with 0.
            if (GM.myData.SummonsLv[i] < 1)
            {
                cells[i].LvUpDesc.text = "BUY";
                cells[i].Desc.text =MergeText(summonDesc[i], "<color=#00FF41FF>x" , PM.SummonStats(i,1).ToString() , "%</color>");
            }
            else
            {
                cells[i].LvUpDesc.text = MergeText("+", PM.SummonPer[i].ToString(),  "%");
                cells[i].Desc.text =MergeText(summonDesc[i], "<color=#00FF41FF>x" ,PM.SummonStats(i, 0).ToString(), "%</color>");
            }
        }
    }

    /// <summary>
    /// Level 0 is a fixed purchase price per type, and any type outside 0–3 keeps 10000. Otherwise
    /// the formula equals (50 + 20·level)·(1 + type); for type 2 at level 3 that is 110·3 = 330.
    /// </summary>
    CodeStage.AntiCheat.ObscuredTypes.ObscuredInt summonPrice(int type)
    {
        // GM is re-fetched here so a price can be computed even if Awake has not run yet.
        if (GM == null)
        {
            GM = GameManager.Instance;
        }
        int level = GM.myData.SummonsLv[type];
        int price = 10000;
        if (level == 0)
        {
            switch (type)
            {
                case 0:
                    price = 100;
                    break;
                case 1:
                    price = 500;
                    break;
                case 2:
                    price = 1000;
                    break;
                case 3:
                    price = 2000;
                    break;
            }
        }
        else
        {
            price = 50 + type * 50 + 20 * level + type * level * 20;
        }
        return price;
    }

    public void UpgradeSummon(int type)
    {
        // Upgrades stop at a fixed level of 20, checked before any login or payment.
        if (GM.myData.SummonsLv[type] >=20)
        {
            return;
        }
        EventManager.TriggerEvent(MyEvent.LoadingOn);
        // The price is read inside the callback, so it reflects the level at the moment of
        // payment.
        GM.CheckCurrentLogIn(() =>
        {
            EventManager.TriggerEvent(MyEvent.LoadingOff);
            GM.EnoughDiamond(summonPrice(type), () =>
            {

                // The value before the upgrade feeds the analytics text, for example "3 to 4".
                int before = GM.myData.SummonsLv[type];
                GM.myData.SummonsLv[type]++;

                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "Type", type.ToString() },
                    { "Result", before + " to " + GM.myData.SummonsLv[type] }
                };
                GM.SendEvent("Summons_upgrade_", parameters);

                // Saving happens before the event, so listeners see the level that has already
                // been stored.
                GM.Save();
                EventManager.TriggerEvent(MyEvent.SummonUpdate);
            }, true);
  
        });
    }
}

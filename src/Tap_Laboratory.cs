/*
 * Drives a laboratory panel with three tabs (research rows, five potions and three scrolls), each
 * upgraded by spending red gems. Init redraws the main research summary and whichever tab
 * currentType picks. It reads levels from GameManager's shared data and bonus values from
 * PlayerManager. Upgrade_Research, Upgrade_Craft and UpgradeMain check the level cap and the
 * price, raise the level, fire ResearchUpdate (which reruns Init while the panel is enabled) and
 * send an event through GM.SendEvent. Lockinit hides stage-gated locks as MaxStage rises.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;

public class Tap_Laboratory : MonoBehaviour
{
    GameManager GM;
    PlayerManager PM;
    LocalizeManager LM;


    /// <summary>
    /// cells_alche holds potions at indices 0-4 and scrolls at 5-7, so it needs at least eight
    /// entries; cells_other holds the research rows.
    /// </summary>
    public Cell_Lab[] cells_alche;
    public Cell_Lab[] cells_other;

    /// <summary>
    /// One panel per tab, indexed by currentType; Init shows only taps[currentType].
    /// </summary>
    public GameObject[] taps;


    Data myData;

    public Text Total_desc;
    public Text Total_Lab_Lv;
    public Text Total_Lab_Lvup_Price;

    public GameObject MainMax;

    /// <summary>
    /// Stage thresholds paired by index with locks, so stagelock needs at least locks.Length
    /// entries; locks[i] stays visible while MaxStage is below stagelock[i]. With MaxStage 4, the
    /// locks at thresholds 10, 30, 5, 20 and 50 stay shown.
    /// </summary>
    int[] stagelock = new int[] { 1, 2, 3, 10, 30, 5, 20, 50 };
    public GameObject[] locks;

    /// <summary>
    /// Cap on MainResearchLv; at or above it MainMax is shown and UpgradeMain does nothing.
    /// </summary>
    ObscuredInt maxmainlv = 20;

    /// <summary>
    /// Caches the managers before OnEnable, which Unity calls after Awake on the same object and
    /// which uses them through Init.
    /// </summary>
    private void Awake()
    {
        GM = GameManager.Instance;
        myData = GM.myData;
        PM = FindObjectOfType<PlayerManager>();
        LM = LocalizeManager.Instance;
    }

    /// <summary>
    /// Draws once on enable, then redraws on every ResearchUpdate; OnDisable removes both listeners
    /// so a hidden panel stops reacting.
    /// </summary>
    private void OnEnable()
    {
        Init();
        EventManager.StartListening(MyEvent.ResearchUpdate, Init);
        EventManager.StartListening(MyEvent.NewStageStart, Lockinit);
    }

    private void OnDisable()
    {
        EventManager.StopListening(MyEvent.ResearchUpdate, Init);
        EventManager.StopListening(MyEvent.NewStageStart, Lockinit);
    }

    /// <summary>
    /// Index of the shown tab: 0 research, 1 potions, 2 scrolls. SelectTap sets it without a range
    /// check, so it must be a valid index into taps.
    /// </summary>
    int currentType = 0;

    void Lockinit()
    {
        int laststage = myData.MaxStage;

        for (int i = 0; i < locks.Length; i++)
        {
            locks[i].SetActive(laststage < stagelock[i]);
        }
    }

    /// <summary>
    /// The per-item cap is five times MainResearchLv: at main level 3 the cap is 15, so level 15
    /// counts as maxed and blocks further upgrades.
    /// </summary>
    bool isMax(int lv)
    {
        bool a = false;

        if (lv >= myData.MainResearchLv * 5)
        {
            a = true;
        }

        return a;
    }

    /// <summary>
    /// Joins up to seven pieces and skips empty ones, so callers pass only the pieces they need and
    /// the rest default to empty.
    /// </summary>
    string MergeText(string t1 = "", string t2 = "", string t3 = "",
               string t4 = "", string t5 = "", string t6 = "", string t7 = "")
    {
        StringBuilder sb = new StringBuilder();

        if (t1 != string.Empty) sb.Append(t1);
        if (t2 != string.Empty) sb.Append(t2);
        if (t3 != string.Empty) sb.Append(t3);
        if (t4 != string.Empty) sb.Append(t4);
        if (t5 != string.Empty) sb.Append(t5);
        if (t6 != string.Empty) sb.Append(t6);
        if (t7 != string.Empty) sb.Append(t7);

        return sb.ToString();
    }

    void Init()
    {
        MainMax.SetActive(myData.MainResearchLv >= maxmainlv);

        Total_Lab_Lv.text = "Lv." + myData.MainResearchLv;
        Total_Lab_Lvup_Price.text = GameManager.ToKMB(upgradePrice_Main());
        // Shows the item cap (MainResearchLv * 5), the added time (MainResearchLv *
        // MainResearchper seconds) and a reduction of MainResearchLv seconds; at level 4 that is
        // cap 20 and -4s.
        Total_desc.text = LM.translate("re_desc") + " : <color=#00FF41FF>" + (myData.MainResearchLv * 5) +
            "</color>\n" + LM.translate("re_desc1") + "<color=#00FF41FF> +" + (myData.MainResearchLv * PM.MainResearchper) + "s</color>\n" +
            LM.translate("re_desc2") + "<color=#00FF41FF> -" +
            myData.MainResearchLv + "s</color>";


        // Hide every tab panel before showing the selected one, so exactly one stays active.
        for (int i = 0; i < taps.Length; i++)
        {
            taps[i].SetActive(false);
        }

        taps[currentType].SetActive(true);


        switch (currentType)
        {
            case 0:

                // The loop assumes cells_other has at least as many entries as ResearchLevel; row
                // 5 is then rewritten below.
                for (int i = 0; i < myData.ResearchLevel.Length; i++)
                {
                    cells_other[i].Lv.text = "Lv." + myData.ResearchLevel[i];
                    cells_other[i].LvUpPrice.text = GameManager.ToKMB(upgradePrice_research(i));
                    cells_other[i].MaxLock.SetActive(isMax(myData.ResearchLevel[i]));
                    cells_other[i].LvUpDesc.text = "<color=#00FF41FF>+" + PM.Researchper[i].ToString("0.#") + "%</color>";
                }
                // Row 5 shows a flat defense value rather than a percent, so its increment, title
                // and description override what the loop set.
                cells_other[5].LvUpDesc.text = MergeText("<color=#00FF41FF>+", PM.Researchper[5].ToString("0.#"), "</color>");
                cells_other[5].Title.text = LM.translate("re_def");

                cells_other[5].Desc.text = MergeText("<color=#00FF41FF>+", PM.Def_Research2().ToString(), "</color>");


                cells_other[0].Title.text = LM.translate("re_hp");
                cells_other[1].Title.text = LM.translate("re_def") + "(%)";
                cells_other[2].Title.text = LM.translate("re_gold");
                cells_other[3].Title.text = LM.translate("re_mat");
                cells_other[4].Title.text = LM.translate("re_double");

                cells_other[0].Desc.text = MergeText("<color=#00FF41FF>+", PM.Hp_Research().ToString(), "%</color>");
                cells_other[1].Desc.text = MergeText("<color=#00FF41FF>+", PM.Def_Research().ToString(), "%</color>");
                cells_other[2].Desc.text = MergeText("<color=#00FF41FF>+", PM.gold_research().ToString(), "%</color>");
                cells_other[3].Desc.text = MergeText("<color=#00FF41FF>+", PM.mat_research().ToString(), "%</color>");
                cells_other[4].Desc.text = MergeText("<color=#00FF41FF>+", PM.double_research().ToString("0.#"), "%</color>");

                break;


            case 1:
 
                for (int i = 0; i < 5; i++)
                {
                    cells_alche[i].Title.text = LM.translate("potion" + (i + 1));
                    cells_alche[i].Lv.text = "Lv." + myData.CraftLevel[i];
                    cells_alche[i].LvUpPrice.text = GameManager.ToKMB(upgradePrice_craft(i));
                   
                    // The icon tier steps every ten levels and stops at 9, picking from a block of
                    // ten sprites per potion: potion index 2 at level 37 uses tier 3, sprite 23.
                    // PotionImgs therefore needs at least 50 sprites.
                    int tier = myData.CraftLevel[i] / 10;
                   
                    if (tier > 9) tier = 9;
                    
                    cells_alche[i].Icon.sprite = GM.PotionImgs[tier + (i * 10)];
                    cells_alche[i].MaxLock.SetActive(isMax(myData.CraftLevel[i]));
                }
                // Each potion description pairs a flat amount with a level-scaled multiplier;
                // healing starts from a 10 percent base, while attack and defense start from zero.
                cells_alche[0].Desc.text = MergeText("<color=#00FF41FF>", PM.HealPoint1().ToString()," + </color>", LM.translate("hp"),
                    "<color=#00FF41FF>x", (10f + PM.healPer * myData.CraftLevel[0]).ToString(), "%</color>");

                cells_alche[1].Desc.text = MergeText("<color=#00FF41FF>", PM.AtkBuff1().ToString(), " + </color>", LM.translate("atk"),
                    "<color=#00FF41FF>x",(PM.atkbuffPer * myData.CraftLevel[1]).ToString(), "%</color>");

                cells_alche[2].Desc.text = MergeText("<color=#00FF41FF>", PM.DefBuff1().ToString()," + </color>", LM.translate("def"),
                    "<color=#00FF41FF>x", (PM.defbuffPer * myData.CraftLevel[2]).ToString(), "%</color>");
                
                cells_alche[3].Desc.text = MergeText(LM.translate("mspeed"), "<color=#00FF41FF>", "+" ,PM.speedBonus(myData.CraftLevel[3]).ToString(),"%</color>");
                
                cells_alche[4].Desc.text = MergeText(LM.translate("aspeed"), "<color=#00FF41FF>", "+",PM.speedBonus(myData.CraftLevel[4]).ToString(), "%</color>");
              
                break;


            case 2:

                // Crafts 5 to 7 are the scrolls, titled scroll1 to scroll3 via i - 4; magicPer is
                // multiplied by 100 to show as a percent.
                for (int i = 5; i < 8; i++)
                {
                    cells_alche[i].MaxLock.SetActive(isMax(myData.CraftLevel[i]));
                    cells_alche[i].Title.text = LM.translate("scroll" + (i - 4));
                    cells_alche[i].Lv.text = "Lv." + myData.CraftLevel[i];
                    cells_alche[i].LvUpPrice.text = GameManager.ToKMB(upgradePrice_craft(i));

                    cells_alche[i].Desc.text = MergeText("<color=#00FF41FF>", PM.MagicDmg1((CraftType)i).ToString(), " + </color>", LM.translate("atk"),
                       "<color=#00FF41FF>x",  (PM.magicPer((CraftType)i) * 100).ToString("0.#"), "%</color>");
                }
                break;
        }

        // Refresh the locks on every redraw, not only on NewStageStart.
        Lockinit();
    }

    /// <summary>
    /// The price uses the current main level, not the next one, plus 5000 per full five levels:
    /// level 7 costs 7*2000 + 1*5000 = 19000.
    /// </summary>
    ObscuredInt upgradePrice_Main()
    {
        int currentMain = myData.MainResearchLv;
        int gap = currentMain / 5;

        return (currentMain * 2000) + (gap * 5000);
    }

    /// <summary>
    /// Priced on the level being bought, with extra steps every 5 and 20 levels: from level 19,
    /// currentLv 20 gives 1200 + 4*120 + 1*240 = 1920.
    /// </summary>
    ObscuredInt upgradePrice_craft(int type)
    {
        int currentLv = myData.CraftLevel[type] + 1;
        int gap = currentLv / 5;
        int gap2 = currentLv / 20;

        return (currentLv * 60) + (gap * 120) + (gap2 * 240);
    }

    /// <summary>
    /// Same formula as upgradePrice_craft, reading ResearchLevel instead.
    /// </summary>
    ObscuredInt upgradePrice_research(int type)
    {
        int currentLv = myData.ResearchLevel[type] + 1;
        int gap = currentLv / 5;
        int gap2 = currentLv / 20;

        return (currentLv * 60) + (gap * 120) + (gap2 * 240);
    }

    /// <summary>
    /// The level is raised first, so the ResearchUpdate redraw and the logged "pre to new" result
    /// both see the new value.
    /// </summary>
    void upgrade_craft_result(int type)
    {
        int pre = myData.CraftLevel[type];
        myData.CraftLevel[type]++;

        EventManager.TriggerEvent(MyEvent.ResearchUpdate);

        var parameters = new System.Collections.Generic.Dictionary<string, object>();
        parameters.Add("Type", type.ToString());
        parameters.Add("Result", pre + " to " + myData.CraftLevel[type]);

        GM.SendEvent("alchemy_upgrade_", parameters);
    }

    void upgrade_research_result(int type)
    {
        int pre = myData.ResearchLevel[type];
        myData.ResearchLevel[type]++;

        EventManager.TriggerEvent(MyEvent.ResearchUpdate);

        var parameters = new System.Collections.Generic.Dictionary<string, object>();
        parameters.Add("Type", type.ToString());
        parameters.Add("Result", pre + " to " + myData.ResearchLevel[type]);

        GM.SendEvent("research_upgrade_", parameters);
    }

    /// <summary>
    /// Does nothing at the cap; otherwise it levels up only when EnoughRedgem returns true for the
    /// price.
    /// </summary>
    public void Upgrade_Research(int type)
    {
        if (isMax(myData.ResearchLevel[type]))
            return;

        if (GM.EnoughRedgem(upgradePrice_research(type)))
        {
            upgrade_research_result(type);
        }
    }

    public void Upgrade_Craft(int type)
    {
        if (isMax(myData.CraftLevel[type]))
            return;

        if (GM.EnoughRedgem(upgradePrice_craft(type)))
        {
            upgrade_craft_result(type);
        }
    }

    /// <summary>
    /// Checked against maxmainlv rather than isMax, because the main level sets the other caps.
    /// </summary>
    public void UpgradeMain()
    {
        if (myData.MainResearchLv >= maxmainlv)
            return;

        if (GM.EnoughRedgem(upgradePrice_Main()))
        {
            upgrade_main_result();
        }
    }

    void upgrade_main_result()
    {
        int pre = myData.MainResearchLv;

        myData.MainResearchLv++;

        EventManager.TriggerEvent(MyEvent.ResearchUpdate);

        // Only the main upgrade calls GM.Save here; the craft and research results do not.
        GM.Save(null);

        var parameters = new System.Collections.Generic.Dictionary<string, object>();
        parameters.Add("Type", "MainLevel");
        parameters.Add("Result", pre + " to " + myData.MainResearchLv);

        GM.SendEvent("research_upgrade_", parameters);
    }

    /// <summary>
    /// Switches the tab and redraws at once; Init reads currentType to choose both the panel and
    /// the switch case.
    /// </summary>
    public void SelectTap(int type)
    {
        currentType = type;

        Init();
    }
}

/*
 * Drives an equipment tab with four parts. Gold and red-gem attack/HP upgrades repeat while a
 * button is held. A bag list shows inventory items of the selected class. Detail and enchant
 * popups act on one selected item, and disassembly consumes that item through PlayFab. ShowEqPop
 * sets CurrentItemType and CurrentItemInstanceID, and the enchant, disassemble and equip actions
 * read them afterwards, so an item must be selected before any of those run. While the component
 * is enabled, EventManager events route to ShowEquip, BagUpdate and LabelUpdate. Text is assembled
 * through MergeText, and lock and MAX markers are refreshed every LateUpdate from myData and PM
 * costs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using EZObjectPools;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Tap_Equipment : MonoBehaviour
{
    /// <summary>
    /// Both GM and myData are filled once in Awake from GameManager.Instance. Every method below
    /// reads and writes myData for levels, equipped IDs and quest counters.
    /// </summary>
    private GameManager GM;
    public PlayerManager PM;

    public UIManager UM;

    /// <summary>
    /// A shared 0.1 second wait reused by the four hold-to-repeat coroutines, so each repeat step
    /// after the first 0.5 second delay reuses this one instance instead of allocating a new one.
    /// </summary>
    private WaitForSeconds ms = new WaitForSeconds(0.1f);

    /// <summary>
    /// Caps all four upgrade levels (gold attack/HP, red attack/HP). The upgrade methods return
    /// early at or above it, and LockUpdate shows MAX0 to MAX3 from the same comparison.
    /// </summary>
    private readonly int UpgradeLimit = 99999;

    private Data myData;

    /// <summary>
    /// Keeps the gold hold loops alive. It is cleared on release, when gold runs short, and in
    /// OnEnable.
    /// </summary>
    private bool isPressAtk;

    private bool isPressHp;

    private Coroutine goCoAtk;

    private Coroutine goCoHp;

    public TextMeshProUGUI Label_AtkLv;

    public TextMeshProUGUI Label_HpLv;

    public TextMeshProUGUI Label_AtkDesc;

    public TextMeshProUGUI Label_HpDesc;

    public TextMeshProUGUI Label_AtkCost;

    public TextMeshProUGUI Label_HpCost;

    public GameObject Redlock1;

    public GameObject Redlock2;

    /// <summary>
    /// Red-gem counterparts of the gold hold flags and coroutine handles. They follow the same
    /// rules.
    /// </summary>
    private bool RedisPressAtk;

    private bool RedisPressHp;

    private Coroutine RedgoCoAtk;

    private Coroutine RedgoCoHp;

    public TextMeshProUGUI RedLabel_AtkLv;

    public TextMeshProUGUI RedLabel_HpLv;

    public TextMeshProUGUI RedLabel_AtkDesc;

    public TextMeshProUGUI RedLabel_HpDesc;

    public TextMeshProUGUI RedLabel_AtkCost;

    public TextMeshProUGUI RedLabel_HpCost;

    /// <summary>
    /// Chooses which taps entry is active. It also filters the bag: an item is listed when its
    /// ItemClass string equals this enum's name.
    /// </summary>
    public ItemType Tap_Selected_Type;

    public EZObjectPool bagitemPool;

    public List<GameObject> bagitems = new List<GameObject>();

    /// <summary>
    /// Holds the InvenInfo of every filtered item, sorted by itemNumber descending before the cells
    /// are filled. equips holds the matching raw PlayFab instances and is rebuilt on each bag
    /// refresh.
    /// </summary>
    private List<InvenInfo> bag = new List<InvenInfo>(); // 실제 인벤토리 정보들 

    private List<ItemInstance> equips = new List<ItemInstance>(); // view에 보여질 장비들

    /// <summary>
    /// Paired by index with EqCells. Only the first EqCellObjs.Length bag entries get a visible
    /// cell.
    /// </summary>
    public GameObject[] EqCellObjs;

    public SelectEquip[] EqCells;

    public TextMeshProUGUI[] Stat_values;

    public GameObject EnchantPop;

    public Text EnPop_Rank;

    public Text EnPop_Name;

    public Text EnPop_Per;

    public Text EnPop_Val;

    public Text EnPop_enVal1;

    public Text EnPop_enVal2;

    public Image EnPop_back1;

    public Image EnPop_back2;

    public Image EnPop_icon1;

    public Image EnPop_icon2;

    public Image EnPop_stat;

    public Text EnPop_Cost;

    public GameObject EnPop_Max;

    /// <summary>
    /// Snapshot taken in TryEnchant before the login check, so EnchantResult rolls with the rank
    /// and level that priced the attempt.
    /// </summary>
    private InvenInfo enchantInfo;

    public GameObject EnPop_Success;

    public GameObject EnPop_Fail;

    public GameObject disPop;

    public Text disassembleLabel;

    /// <summary>
    /// Set when the disassemble popup opens, so Disassemble grants exactly the amount the label
    /// showed.
    /// </summary>
    private long tempDisreward;

    public GameObject MAX0;

    public GameObject MAX1;

    public GameObject MAX2;

    public GameObject MAX3;

    public GameObject lock1;

    public GameObject lock2;

    private string atkBuffText;

    private string defBuffText;

    public GameObject[] taps;

    /// <summary>
    /// Four equipped-slot views, indexed 0 weapon, 1 shield, 2 amulet and 3 ring, as ShowEquip
    /// fills them.
    /// </summary>
    public SelectEquip[] CurrentEq;

    public ItemType CurrentItemType;

    /// <summary>
    /// The instance selected by ShowEqPop. EqInit, Eninit, TryEnchant, EnchantResult, OpenDisPop,
    /// Disassemble and EquipCurrentItem all act on it.
    /// </summary>
    public string CurrentItemInstanceID;

    public Image[] Eq_icons;

    public Image[] Eq_back;

    public Text[] Eq_enchant;

    public Sprite[] stat_icons;

    public GameObject eqPop;

    public Image eqPop_staticon;

    public Text eqPop_rank;

    public Text eqPop_name;

    public Text eqPop_value;

    public Text eqPop_ehchant;

    public Image eqPop_icon;

    public Image eqPop_back;

    public GameObject eqLock;

    public GameObject disasLock;

    public GameObject enchantLock;

    public Text itemQuantity;

    /// <summary>
    /// Handle to the running bag rebuild, so a new BagUpdate can stop it before starting another.
    /// </summary>
    private Coroutine bco;

    /// <summary>
    /// Unity runs Awake before OnEnable, so GM and myData are ready when OnEnable first builds
    /// labels and the bag.
    /// </summary>
    private void Awake()
    {
        GM = GameManager.Instance;
        myData = GM.myData;
    }

    public void OffEqs()
    {
        eqPop.SetActive(false);
        disPop.SetActive(false);
        EnchantPop.SetActive(false);
    }

    /// <summary>
    /// These subscriptions pair with the unsubscriptions in OnDisable. The BagUpdate trigger below
    /// fires after subscribing, so this component's own handler rebuilds the bag.
    /// </summary>
    private void OnEnable()
    {
        EventManager.StartListening(MyEvent.EquipUpdate, ShowEquip);
        EventManager.StartListening(MyEvent.BagUpdate, BagUpdate);
        EventManager.StartListening(MyEvent.UseItem, LabelUpdate);
        EventManager.StartListening(MyEvent.BuffOver, LabelUpdate);
        tapinit();
        LabelUpdate();
        ShowEquip();
        EventManager.TriggerEvent(MyEvent.BagUpdate);
        eqPop.SetActive(false);
        disPop.SetActive(false);
        EnchantPop.SetActive(false);
        // Clears any hold state left from before, so no repeat loop or pressed flag carries over
        // into the reopened tab.
        if (goCoAtk != null)
        {
            StopCoroutine(goCoAtk);
        }

        if (goCoHp != null)
        {
            StopCoroutine(goCoHp);
        }

        isPressAtk = false;
        isPressHp = false;
        if (RedgoCoAtk != null)
        {
            StopCoroutine(RedgoCoAtk);
        }

        if (RedgoCoHp != null)
        {
            StopCoroutine(RedgoCoHp);
        }

        RedisPressAtk = false;
        RedisPressHp = false;
    }

    private void OnDisable()
    {
        EventManager.StopListening(MyEvent.EquipUpdate, ShowEquip);
        EventManager.StopListening(MyEvent.BagUpdate, BagUpdate);
        EventManager.StopListening(MyEvent.UseItem, LabelUpdate);
        EventManager.StopListening(MyEvent.BuffOver, LabelUpdate);
    }

    /// <summary>
    /// The attack level rises by one only when GM.EnoughGold accepts the cost for the current
    /// level. On refusal both gold hold loops stop and their flags clear, so holding the button
    /// ends at the first step the player cannot afford.
    /// </summary>
    public void UpgradeAtk()
    {
        if (myData.AtkLv >= UpgradeLimit)
        {
            return;
        }

        if (GM.EnoughGold(PM.UpgradeCost(myData.AtkLv)))
        {
            myData.AtkLv += 1;
            LabelUpdate();
        }
        else
        {
            // This can run from inside pressAtk or pressHp, so the running coroutine stops itself
            // here.
            if (goCoAtk != null)
            {
                StopCoroutine(goCoAtk);
            }

            if (goCoHp != null)
            {
                StopCoroutine(goCoHp);
            }

            isPressAtk = false;
            isPressHp = false;
        }
    }

    /// <summary>
    /// Mirrors UpgradeAtk, but the level change itself is left to PM.UpgradeHP rather than done
    /// here.
    /// </summary>
    public void UpgradeHp()
    {
        if (myData.HpLv >= UpgradeLimit)
        {
            return;
        }

        if (GM.EnoughGold(PM.UpgradeCost(myData.HpLv)))
        {
            PM.UpgradeHP();
            LabelUpdate();
        }
        else
        {
            if (goCoAtk != null)
            {
                StopCoroutine(goCoAtk);
            }

            if (goCoHp != null)
            {
                StopCoroutine(goCoHp);
            }

            isPressAtk = false;
            isPressHp = false;
        }
    }

    /// <summary>
    /// Only one gold hold loop runs at a time: pressing attack stops the HP loop before starting
    /// the attack loop.
    /// </summary>
    public void PressAtk()
    {
        isPressAtk = true;
        isPressHp = false;
        if (goCoHp != null)
        {
            StopCoroutine(goCoHp);
        }

        goCoAtk = StartCoroutine(pressAtk());
    }

    public void UpAtk()
    {
        isPressAtk = false;
        // Expects PressAtk to have run first so goCoAtk is set.
        StopCoroutine(goCoAtk);
    }

    /// <summary>
    /// Mirrors PressAtk, stopping the attack loop first.
    /// </summary>
    public void PressHp()
    {
        isPressAtk = false;
        isPressHp = true;
        if (goCoAtk != null)
        {
            StopCoroutine(goCoAtk);
        }

        goCoHp = StartCoroutine(pressHp());
    }

    /// <summary>
    /// Like UpAtk, this expects PressHp to have set goCoHp.
    /// </summary>
    public void UpHp()
    {
        isPressHp = false;
        StopCoroutine(goCoHp);
    }

    /// <summary>
    /// Upgrades once right away, waits 0.5 seconds, then upgrades every 0.1 seconds while the flag
    /// holds. Holding for one second gives upgrades at about 0, 0.5, 0.6, 0.7, 0.8, 0.9 and 1.0
    /// seconds, roughly seven steps, depending on frame timing.
    /// </summary>
    private IEnumerator pressAtk()
    {
        UpgradeAtk();
        yield return new WaitForSeconds(0.5f);
        while (isPressAtk)
        {
            UpgradeAtk();
            yield return ms;
        }
    }

    private IEnumerator pressHp()
    {
        UpgradeHp();
        yield return new WaitForSeconds(0.5f);
        while (isPressHp)
        {
            UpgradeHp();
            yield return ms;
        }
    }

    /// <summary>
    /// The red-gem version of UpgradeAtk. It checks GM.EnoughRedgem against PM.RedUpgradeCost, and
    /// on refusal stops only the red hold loops.
    /// </summary>
    public void RedUpgradeAtk()
    {
        if (myData.Red_AtkLv >= UpgradeLimit)
        {
            return;
        }

        if (GM.EnoughRedgem(PM.RedUpgradeCost(myData.Red_AtkLv)))
        {
            myData.Red_AtkLv += 1;
            LabelUpdate();
        }
        else
        {
            if (RedgoCoAtk != null)
            {
                StopCoroutine(RedgoCoAtk);
            }

            if (RedgoCoHp != null)
            {
                StopCoroutine(RedgoCoHp);
            }

            RedisPressAtk = false;
            RedisPressHp = false;
        }
    }

    public void RedUpgradeHp()
    {
        if (myData.Red_HpLv >= UpgradeLimit)
        {
            return;
        }

        if (GM.EnoughRedgem(PM.RedUpgradeCost(myData.Red_HpLv)))
        {
            PM.RedUpgradeHP();
            LabelUpdate();
        }
        else
        {
            if (RedgoCoAtk != null)
            {
                StopCoroutine(RedgoCoAtk);
            }

            if (RedgoCoHp != null)
            {
                StopCoroutine(RedgoCoHp);
            }

            RedisPressAtk = false;
            RedisPressHp = false;
        }
    }

    /// <summary>
    /// Red hold loops follow the same one-at-a-time rule as the gold ones, but they never stop the
    /// gold loops.
    /// </summary>
    public void RedPressAtk()
    {
        RedisPressAtk = true;
        RedisPressHp = false;
        if (RedgoCoHp != null)
        {
            StopCoroutine(RedgoCoHp);
        }

        RedgoCoAtk = StartCoroutine(RedpressAtk());
    }

    public void RedUpAtk()
    {
        RedisPressAtk = false;
        StopCoroutine(RedgoCoAtk);
    }

    public void RedPressHp()
    {
        RedisPressAtk = false;
        RedisPressHp = true;
        if (RedgoCoAtk != null)
        {
            StopCoroutine(RedgoCoAtk);
        }

        RedgoCoHp = StartCoroutine(RedpressHp());
    }

    public void RedUpHp()
    {
        RedisPressHp = false;
        StopCoroutine(RedgoCoHp);
    }

    /// <summary>
    /// Same timing as pressAtk: one immediate upgrade, then repeats every 0.1 seconds after a 0.5
    /// second delay.
    /// </summary>
    private IEnumerator RedpressAtk()
    {
        RedUpgradeAtk();
        yield return new WaitForSeconds(0.5f);
        while (RedisPressAtk)
        {
            RedUpgradeAtk();
            yield return ms;
        }
    }

    private IEnumerator RedpressHp()
    {
        RedUpgradeHp();
        yield return new WaitForSeconds(0.5f);
        while (RedisPressHp)
        {
            RedUpgradeHp();
            yield return ms;
        }
    }

    /// <summary>
    /// Hides the success and fail markers left from the previous attempt before refilling the popup
    /// for the current item.
    /// </summary>
    public void OpenEnPop()
    {
        EnPop_Success.SetActive(false);
        EnPop_Fail.SetActive(false);
        Eninit();
        EnchantPop.SetActive(true);
    }

    /// <summary>
    /// Fills the enchant popup with the current stat and its bonus at the current and next enchant
    /// level. It reads the selected item from GM.invenItem each time it needs it.
    /// </summary>
    private void Eninit()
    {
        EnPop_Max.SetActive(false);
        var info = GM.invenItem(CurrentItemInstanceID);
        // At enchant level 20 or more the MAX marker is shown. The rest of the popup is still
        // filled.
        if (info.EnchantValue >= 20)
        {
            EnPop_Max.SetActive(true);
        }

        var perText = string.Empty;
        // Shield values are shown as plain numbers; every other type gets a percent sign.
        if (CurrentItemType != ItemType.Shield)
        {
            perText = "%";
        }

        var EnchantStat = string.Empty;
        var enchantLv = GM.invenItem(CurrentItemInstanceID).EnchantValue;
        var baseValue = GM.invenItem(CurrentItemInstanceID).Value;
        var value = string.Empty;

        // Amulet values are shown in tenths: a base value of 125 is formatted as "12.5", and 120
        // as "12". Their enchant bonus comes from EnValueAmulet rather than EnValue.
        if (CurrentItemType == ItemType.Amulet)
        {
            value = (baseValue * 0.1f).ToString("0.#");
            if (enchantLv > 0)
            {
                EnchantStat = MergeText("<color=#FF6400FF> + ", (GM.EnValueAmulet(baseValue, enchantLv) * 0.1f).ToString("0.#"), perText, " > ", (GM.EnValueAmulet(baseValue, enchantLv + 1) * 0.1f).ToString("0.#"), perText, "</color>");
            }
            else
            {
                // At level 0 the current bonus is written as a literal "+ 0", followed by the
                // bonus for level 1.
                EnchantStat = MergeText("<color=#FF6400FF> + 0", perText, " > ", (GM.EnValueAmulet(baseValue, enchantLv + 1) * 0.1f).ToString("0.#"), perText, "</color>");
            }
        }
        else
        {
            value = GameManager.ToKMB(baseValue);
            if (enchantLv > 0)
            {
                EnchantStat = MergeText("<color=#FF6400FF> + ", GameManager.ToKMB(GM.EnValue(baseValue, enchantLv)), perText, " > ", GameManager.ToKMB(GM.EnValue(baseValue, enchantLv + 1)), perText, "</color>");
            }
            else
            {
                EnchantStat = MergeText("<color=#FF6400FF> + 0", perText, " > ", GameManager.ToKMB(GM.EnValue(baseValue, 1)), perText, "</color>");
            }
        }

        // stat_icons, taps and the rank color table are indexed by enum integer values, so their
        // order must follow ItemType and the rank enum.
        EnPop_stat.sprite = stat_icons[(int)CurrentItemType];
        EnPop_Rank.text = info.Rank.ToString();
        EnPop_Name.text = GM.EquipName(CurrentItemType, info.itemNumber);
        EnPop_Val.text = value + perText + EnchantStat;
        EnPop_enVal1.text = "+" + enchantLv;
        EnPop_enVal2.text = "+" + (enchantLv + 1);
        // EnchantPer returns a fraction, shown as a percent: 0.35 becomes "35%". The price shown
        // comes from the same rank and level that TryEnchant charges.
        EnPop_Per.text = (PM.EnchantPer((int)info.Rank, info.EnchantValue) * 100f).ToString("0.#") + "%";
        EnPop_Cost.text = GameManager.ToKMB(PM.EnchantCost((int)info.Rank, info.EnchantValue));
        EnPop_back1.color = GM.Item_Rank_Color[(int)info.Rank];
        EnPop_back2.color = GM.Item_Rank_Color[(int)info.Rank];
        EnPop_Rank.color = GM.Item_Rank_Color[(int)info.Rank];
        EnPop_icon1.sprite = info.Image;
        EnPop_icon2.sprite = info.Image;
    }

    /// <summary>
    /// Joins up to seven parts in order, skipping parts equal to the empty string. With no
    /// arguments it returns an empty string.
    /// </summary>
    private string MergeText(string t1 = "", string t2 = "", string t3 = "", string t4 = "", string t5 = "", string t6 = "", string t7 = "")
    {
        var sb = new StringBuilder();
        if (t1 != string.Empty)
            sb.Append(t1);
        if (t2 != string.Empty)
            sb.Append(t2);
        if (t3 != string.Empty)
            sb.Append(t3);
        if (t4 != string.Empty)
            sb.Append(t4);
        if (t5 != string.Empty)
            sb.Append(t5);
        if (t6 != string.Empty)
            sb.Append(t6);
        if (t7 != string.Empty)
            sb.Append(t7);
        return sb.ToString();
    }

    /// <summary>
    /// The loading overlay goes on before the login check. The roll happens only when
    /// GM.EnoughRedgem accepts the price, and the overlay is turned off afterwards on both the
    /// enough and not-enough paths.
    /// </summary>
    public void TryEnchant()
    {
        EventManager.TriggerEvent(MyEvent.LoadingOn);
        enchantInfo = GM.invenItem(CurrentItemInstanceID);
        var price = PM.EnchantCost((int)enchantInfo.Rank, enchantInfo.EnchantValue);
        GM.CheckCurrentLogIn(()=> {
            if (GM.EnoughRedgem(price))
            {
                EnchantResult();
            }
            EventManager.TriggerEvent(MyEvent.LoadingOff);
        });
    }

    /// <summary>
    /// UnityEngine.Random.value lies in [0, 1], so a rate of 0.35 succeeds when the roll is below
    /// 0.35, about 35% of attempts.
    /// </summary>
    public void EnchantResult()
    {
        float enchantPer = PM.EnchantPer((int)enchantInfo.Rank, enchantInfo.EnchantValue);
        if (UnityEngine.Random.value < enchantPer)
        {
            GM.AddEnchant(CurrentItemInstanceID);
            // The daily enchant quest counts successful enchants only. A failure changes nothing
            // but the popup.
            myData.quest_data_daily[(int)quest_type.Enchant]++;
            EventManager.TriggerEvent(MyEvent.QuestUpdate);
            // Eninit runs after AddEnchant, so the popup shows the new level and the next step.
            // EqInit and the bag refresh then update the detail popup and the cell for the same
            // item.
            Eninit();
            EnPop_Success.SetActive(true);
            EqInit();
            EventManager.TriggerEvent(MyEvent.BagUpdate);
            LabelUpdate();
        }
        else
        {
            EnPop_Fail.SetActive(true);
        }
    }

    /// <summary>
    /// The reward uses the rank plus one. It is computed before the popup appears, so the label and
    /// the grant match.
    /// </summary>
    public void OpenDisPop()
    {
        disPop.SetActive(false);
        var info = GM.invenItem(CurrentItemInstanceID);
        int disrank = (int)info.Rank + 1;
        tempDisreward = PM.DiassembleReward(disrank);
        disassembleLabel.text = GameManager.ToKMB(tempDisreward);
        disPop.SetActive(true);
    }

    /// <summary>
    /// Order matters. The server consumes the item first, then the local enchant record is dropped,
    /// then the inventory is fetched again before the bag refreshes, gems are added and data is
    /// saved. Once the item is consumed, its gems are added and saved even if that fetch fails.
    /// </summary>
    public void Disassemble()
    {
        EventManager.TriggerEvent(MyEvent.LoadingOn);
        GM.CheckCurrentLogIn(()=> {
            var request = new ConsumeItemRequest
            {
                ItemInstanceId = CurrentItemInstanceID,
                ConsumeCount = 1
            };
            // If ConsumeItem fails, only the loading overlay is turned off: no gems are added and
            // the local enchant record stays.
            PlayFabClientAPI.ConsumeItem(request, result =>
            {
                // Removes every enchant record for the consumed instance ID, so no enchant entry
                // stays behind for an item that no longer exists.
                if (myData.Equip_Enchant.Exists(item => item.ID == CurrentItemInstanceID))
                {
                    myData.Equip_Enchant.RemoveAll(item => item.ID == CurrentItemInstanceID);
                }

                PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), result2 =>
                {
                    // CurrencyInitResult gets the fresh inventory before BagUpdate fires, so the
                    // rebuilt bag no longer lists the consumed item.
                    GM.CurrencyInitResult(result2);
                    EventManager.TriggerEvent(MyEvent.BagUpdate);
                    GM.AddRedGem(tempDisreward);
                    eqPop.SetActive(false);
                    disPop.SetActive(false);
                    GM.Save();
                    EventManager.TriggerEvent(MyEvent.LoadingOff);
                },error2=> {
                    GM.AddRedGem(tempDisreward);
                    eqPop.SetActive(false);
                    disPop.SetActive(false);
                    GM.Save();
                    EventManager.TriggerEvent(MyEvent.LoadingOff);
                });
            },error=> { EventManager.TriggerEvent(MyEvent.LoadingOff); });
        });
    }

    /// <summary>
    /// Attack and defense buff suffixes appear only when the buff totals are nonzero. Stat_values 0
    /// to 4 are set here; 5 and 6 are set every frame in LateUpdate.
    /// </summary>
    private void LabelUpdate()
    {
        if (PM.atkbufftotal() != 0)
        {
            atkBuffText = MergeText("<color=#FFB300>+", GameManager.ToKMB(PM.atkbufftotal()), "</color>");
        }
        else
        {
            atkBuffText = string.Empty;
        }

        if (PM.defbufftotal() != 0)
        {
            defBuffText = MergeText("<color=#FFB300>+", GameManager.ToKMB(PM.defbufftotal()), "</color>");
        }
        else
        {
            defBuffText = string.Empty;
        }

        // The multiplier is truncated to a whole percent: a TotalAtkPer of 1.5 shows as "x150%"
        // after the base attack.
        Stat_values[0].text = MergeText(GameManager.ToKMB(PM.MyAtk0()), "<color=#00FF41FF>x", GameManager.ToKMB((int)(PM.TotalAtkPer() * 100f)), "%</color>", atkBuffText);
        Stat_values[1].text = MergeText(GameManager.ToKMB(PM.MyHP0()), "<color=#00FF41FF>x", GameManager.ToKMB((int)(PM.TotalHPPer() * 100f)), "%</color>");
        Stat_values[2].text = MergeText(GameManager.ToKMB(PM.ArmorOrigin()), "<color=#00FF41FF>x", GameManager.ToKMB((int)(PM.TotalDefPer() * 100f)), "%</color>", defBuffText);
        // The critical rate is a fraction with one decimal: 0.05 shows as "5%". The critical
        // damage line below is scaled by 0.01 and uses default float formatting instead.
        Stat_values[3].text = (PM.CriticalValue() * 100f).ToString("0.#") + "%";
        Stat_values[4].text = PM.CriticalDmgValue() * 0.01f + "%";
        GoldLabelUpdate();
        RedLabelUpdate();
    }


    /// <summary>
    /// Each label pair shows the stat at the current level and at the next level. The cost shown is
    /// the price charged for leaving the current level.
    /// </summary>
    private void GoldLabelUpdate()
    {
        int atkLv = myData.AtkLv;
        int hpLv = myData.HpLv;
        Label_AtkLv.text = "Lv." + atkLv;
        Label_HpLv.text = "Lv." + hpLv;
        Label_AtkDesc.text = MergeText(GameManager.ToKMB(PM.MyAtk(atkLv)), " > ", GameManager.ToKMB(PM.MyAtk(atkLv + 1)));
        Label_HpDesc.text = MergeText(GameManager.ToKMB(PM.MyHP2(hpLv)), " > ", GameManager.ToKMB(PM.MyHP2(hpLv + 1)));
        Label_AtkCost.text = GameManager.ToKMB(PM.UpgradeCost(atkLv));
        Label_HpCost.text = GameManager.ToKMB(PM.UpgradeCost(hpLv));
    }

    /// <summary>
    /// Same layout as the gold labels, using the red levels, the red stat functions and
    /// RedUpgradeCost.
    /// </summary>
    private void RedLabelUpdate()
    {
        int atkLv = myData.Red_AtkLv;
        int hpLv = myData.Red_HpLv;
        RedLabel_AtkLv.text = "Lv." + atkLv;
        RedLabel_HpLv.text = "Lv." + hpLv;
        RedLabel_AtkDesc.text = MergeText(GameManager.ToKMB(PM.RedMyAtk(atkLv)), " > ", GameManager.ToKMB(PM.RedMyAtk(atkLv + 1)));
        RedLabel_HpDesc.text = MergeText(GameManager.ToKMB(PM.RedMyHP(hpLv)), " > ", GameManager.ToKMB(PM.RedMyHP(hpLv + 1)));
        RedLabel_AtkCost.text = GameManager.ToKMB(PM.RedUpgradeCost(atkLv));
        RedLabel_HpCost.text = GameManager.ToKMB(PM.RedUpgradeCost(hpLv));
    }

    /// <summary>
    /// A lock marker shows whenever the currency is below the next cost. Because this runs every
    /// frame from LateUpdate, it follows currency changes that raise no event.
    /// </summary>
    private void LockUpdate()
    {
        lock1.SetActive(myData.Gold < PM.UpgradeCost(myData.AtkLv));
        lock2.SetActive(myData.Gold < PM.UpgradeCost(myData.HpLv));
        Redlock1.SetActive(myData.RedGem < PM.RedUpgradeCost(myData.Red_AtkLv));
        Redlock2.SetActive(myData.RedGem < PM.RedUpgradeCost(myData.Red_HpLv));
        MAX0.SetActive(myData.AtkLv >= UpgradeLimit);
        MAX1.SetActive(myData.HpLv >= UpgradeLimit);
        MAX2.SetActive(myData.Red_AtkLv >= UpgradeLimit);
        MAX3.SetActive(myData.Red_HpLv >= UpgradeLimit);
    }

    /// <summary>
    /// Speed totals are fractions, truncated to a whole percent: 1.25 becomes "125%".
    /// </summary>
    private void LateUpdate()
    {
        Stat_values[5].text = (int)(PM.totalMoveSpeed() * 100f) + "%";
        Stat_values[6].text = (int)(PM.totalAtkSpeed() * 100f) + "%";
        LockUpdate();
    }

    /// <summary>
    /// The integer comes from the UI and is cast to ItemType. It must be a valid index into taps,
    /// or tapinit will throw.
    /// </summary>
    public void SetTapType(int type)
    {
        eqPop.SetActive(false);
        Tap_Selected_Type = (ItemType)type;
        tapinit();
        EventManager.TriggerEvent(MyEvent.BagUpdate);
    }

    /// <summary>
    /// Deactivates every tab, then activates only the one at the selected type's index.
    /// </summary>
    private void tapinit()
    {
        for (int i = 0; i < taps.Length; i++)
        {
            taps[i].SetActive(false);
        }

        taps[(int)Tap_Selected_Type].SetActive(true);
    }

    /// <summary>
    /// Writes the selected ID into the slot for its type; a type other than these four changes
    /// nothing. The slot views, the bag and the labels are then refreshed.
    /// </summary>
    public void EquipCurrentItem()
    {
        switch (CurrentItemType)
        {
            case ItemType.Weapon:
                myData.Eq_Weapon = CurrentItemInstanceID;
                break;
            case ItemType.Shield:
                myData.Eq_Shield = CurrentItemInstanceID;
                break;
            case ItemType.Amulet:
                myData.Eq_Amulet = CurrentItemInstanceID;
                break;
            case ItemType.Ring:
                myData.Eq_Ring = CurrentItemInstanceID;
                break;
        }
        
        GM.SetCurrentEquipment();
        eqPop.SetActive(false);
        EventManager.TriggerEvent(MyEvent.EquipUpdate);
        EventManager.TriggerEvent(MyEvent.BagUpdate);
        LabelUpdate();
    }

    /// <summary>
    /// Rebuilds the four slot views from the equipped IDs in myData, passing this component so the
    /// views can call back into it.
    /// </summary>
    private void ShowEquip()
    {
        CurrentEq[0].Init(ItemType.Weapon, myData.Eq_Weapon, this);
        CurrentEq[1].Init(ItemType.Shield, myData.Eq_Shield, this);
        CurrentEq[2].Init(ItemType.Amulet, myData.Eq_Amulet, this);
        CurrentEq[3].Init(ItemType.Ring, myData.Eq_Ring, this);
    }

    /// <summary>
    /// Stores the selection before EqInit reads it. Every later popup action works on this item.
    /// </summary>
    public void ShowEqPop(ItemType type, string ID)
    {
        eqPop.SetActive(false);
        CurrentItemInstanceID = ID;
        CurrentItemType = type;
        EqInit();
        eqPop.SetActive(true);
    }

    /// <summary>
    /// Fills the detail popup like Eninit, but shows only the current enchant bonus. Equip and
    /// disassemble are locked for an equipped item, and enchant is locked at level 20 or more.
    /// </summary>
    private void EqInit()
    {
        var type = CurrentItemType;
        var id = CurrentItemInstanceID;
        var info = GM.invenItem(id);
        eqPop_staticon.sprite = stat_icons[(int)type];
        eqPop_rank.text = info.Rank.ToString();
        eqPop_name.text = GM.EquipName(CurrentItemType, info.itemNumber);
        eqPop_ehchant.text = "+" + info.EnchantValue;

        var perText = string.Empty;
        if (type != ItemType.Shield)
        {
            perText = "%";
        }

        var EnchantStat = string.Empty;
        var enchantLv = info.EnchantValue;
        var baseValue = info.Value;
        var value = string.Empty;

        if (type == ItemType.Amulet)
        {
            value = (baseValue * 0.1f).ToString("0.#");
            if (enchantLv > 0)
            {
                // Unlike the enchant popup, nothing is appended at level 0, so an unenchanted item
                // shows only its base value.
                EnchantStat = MergeText("<color=#FF6400FF> + ", (GM.EnValueAmulet(baseValue, enchantLv) * 0.1f).ToString("0.#"), perText, "</color>");
            }
        }
        else
        {
            value = GameManager.ToKMB(baseValue);
            if (enchantLv > 0)
            {
                EnchantStat = MergeText("<color=#FF6400FF> + ", GameManager.ToKMB(GM.EnValue(baseValue, enchantLv)), perText, "</color>");
            }
        }

        eqPop_value.text = value + perText + EnchantStat;
        eqPop_icon.sprite = info.Image;
        eqPop_back.color = GM.Item_Rank_Color[(int)info.Rank];
        eqPop_rank.color = GM.Item_Rank_Color[(int)info.Rank];
        eqLock.SetActive(false);
        disasLock.SetActive(false);
        enchantLock.SetActive(false);
        if (isEqItem(type, id))
        {
            eqLock.SetActive(true);
            disasLock.SetActive(true);
        }

        if (enchantLv >= 20)
        {
            enchantLock.SetActive(true);
        }
    }

    /// <summary>
    /// Compares the ID with the equipped slot for the given type. Any type outside the four cases
    /// returns false.
    /// </summary>
    public bool isEqItem(ItemType type, string ID)
    {
        var isEquipped = false;
        switch (type)
        {
            case ItemType.Weapon:
                if (ID == myData.Eq_Weapon)
                {
                    isEquipped = true;
                }

                break;
            case ItemType.Shield:
                if (ID == myData.Eq_Shield)
                {
                    isEquipped = true;
                }

                break;
            case ItemType.Amulet:
                if (ID == myData.Eq_Amulet)
                {
                    isEquipped = true;
                }

                break;
            case ItemType.Ring:
                if (ID == myData.Eq_Ring)
                {
                    isEquipped = true;
                }

                break;
        }

        return isEquipped;
    }

    /// <summary>
    /// A new request stops any rebuild still in progress, so two rebuilds never fill the cells at
    /// once.
    /// </summary>
    private void BagUpdate()
    {
        if (bco != null)
            StopCoroutine(bco);
        bco = StartCoroutine(bagco());
    }

    /// <summary>
    /// Hides all cells, then rebuilds the filtered list: a Weapon tab keeps items whose ItemClass
    /// is "Weapon". After sorting it waits one frame, then fills the cells in order.
    /// </summary>
    private IEnumerator bagco()
    {
        for (int i = 0; i < EqCellObjs.Length; i++)
        {
            EqCellObjs[i].SetActive(false);
        }
        bag.Clear();
        equips.Clear();
        equips = new List<ItemInstance>(GM.Inventory.Inventory.FindAll(items => items.ItemClass == Tap_Selected_Type.ToString()));
        for (int i = 0; i < equips.Count; i++)
        {
            bag.Add(GM.invenItem(equips[i].ItemInstanceId));
        }
        yield return new WaitUntil(()=> bag.Count == equips.Count);
        // Sorts by itemNumber descending: an item numbered 7 is listed before one numbered 3, and
        // equal numbers compare as 0.
        bag.Sort((InvenInfo A, InvenInfo B) =>
        {
            // 순서
            if (A.itemNumber > B.itemNumber)
            {
                return -1;
            }
            if (A.itemNumber < B.itemNumber)
            {
                return 1;
            }
            return 0;
        });
        yield return null;
        for (int i = 0; i < bag.Count; i++)
        {
            // Bag entries beyond the available cells are skipped and get no view.
            if (i < EqCellObjs.Length)
            {
                EqCellObjs[i].SetActive(true);
                EqCells[i].Init(Tap_Selected_Type, bag[i].instanceID, this);
            }
        }
        // The count turns red at or above the limit: with a limit of 50, both 50/50 and 52/50 show
        // red.
        if(GM.ItemQuantity() >= PM.EquipLimit)
        {
            itemQuantity.color = Color.red;
        }
        else
        {
            itemQuantity.color = Color.white;
        }
        itemQuantity.text = MergeText(GM.ItemQuantity().ToString(), "/", PM.EquipLimit.ToString());
        // Refreshing the slot views last keeps them in step after equip, enchant or disassemble
        // changes.
        ShowEquip();
    }
}

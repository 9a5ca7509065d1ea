/*
 * Drives the game's main in-game HUD and its popups. Awake caches the GameManager,
 * LocalizeManager, PlayerManager and the shared myData object, then Init restores the gift buttons
 * and quick bar from saved flags. OnEnable subscribes handlers to EventManager events and reloads
 * the PlayFab inventory. Per-frame methods keep labels, the stage and boss display, buff cooldowns
 * and quest notification dots in sync with myData. Diamond purchases, ad rewards and cloud-script
 * item grants share the giftType, EqGiftType and tempReward fields, so a reward is always rolled
 * or chosen before the ad or grant completes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// Most methods read and write myData directly, so HUD state and saved progress are the same
/// object.
/// </summary>
public class UIManager : MonoBehaviour {
    public GameObject[] CoolTimeObj;
    public Image[] CoolTimeImg;
    public TextMeshProUGUI[] CoolTimer;

	public TextMeshProUGUI GoldLabel;
    public TextMeshProUGUI DiaLabel;
    public TextMeshProUGUI RedGemLabel;
	public TextMeshProUGUI StageLabel;

    private GameManager GM;

    public GameObject OverPop;
    public GameObject ClearPop;
    public GameObject purcom;
    public GameObject cancelpop;

    public GameObject[] Taps;

    private PlayerManager PM;

    public Tap_Equipment TE;

    public Sprite[] typeImg;

    public Image[] quickpotion;

    public Text playerName;
    private Data myData;
    private LocalizeManager LM;
    public TextMeshProUGUI DiaToGoldLabel0;
    public TextMeshProUGUI DiaToGoldLabel1;
    public TextMeshProUGUI DiaToGoldLabel2;

    public GameObject errorpop;

    public GameObject icon_and;
    public GameObject icon_ios;

    public GameObject PopUpAskDia;
    public Text PopUpAskDiaLabel;

    public GameObject FreeGift;
    public GameObject FreeGift2;
    public GameObject FreeRedgemObj;

    public Text nickerror;
    public GameObject NickNameObj;
    public GameObject NickNameErrorObj;

    public InputField NickNameInput;

    public GameObject VersionPop;

    public GameObject stageObj;
    public Image GameMonitor;
    public TextMeshProUGUI[] quickbarNum;

    public GameObject goldfx;
    public Transform goldicon;

    /// <summary>
    /// Last stage and sub-stage seen by FixedUpdate; both start at 0, so the first frame with a
    /// nonzero stage refreshes the stage label.
    /// </summary>
    long sub;
    long main;

    public GameObject TalkObj;
    public Text TalkLabel;

    public GameObject QuitObj;

    public GameObject VideoPop;
    public GameObject GetItemPop;
    public Text GetItemName;
    public Text GetItemRank;
    public Text GetItemValue;
    public Image GetItemImg;
    public Image GetItemRankImg;
    public ParticleSystem GetItemParticle;


    public GameObject GiftObj_Eq;
    public GameObject GiftObj_Gold;
    public GameObject GiftObj_RedGem;
    public GameObject GiftObj_Dia;
    public Text GiftLabel_Gold;
    public Text GiftLabel_RedGem;
    public Text GiftLabel_Dia;
    public Image ShowGiftType;
    public Image ShowStatType;

    /// <summary>
    /// Equipment type for the pending ad or purchase reward; it is also used to pick the
    /// ShowGiftType sprite for any gift type.
    /// </summary>
    ItemType EqGiftType;
    public enum GiftType { Equip, Gold, Dia, RedGem }
    private GiftType giftType;

    /// <summary>
    /// Reward amount rolled in RandomGift and paid out later in AfterVideoAdsReward.
    /// </summary>
    ObscuredLong tempReward;

    public GameObject FreeRedGem_pop;
    public Text FreeRedGemLabel;
    /// <summary>
    /// Rolled in ShowFreeRedGemPop and paid in AddFreeRedGem, so the popup must be shown before the
    /// reward is claimed.
    /// </summary>
    ObscuredInt freeRedGemReward;

    public GameObject gotPop;
    public GameObject gotGold;
    public GameObject gotRed;
    public GameObject gotDia;
    public Text gotGoldLabel;
    public Text gotRedLabel;
    public Text gotDiaLabel;
    
    /// <summary>
    /// PlayFab inventory items whose ItemClass is "gift"; a nonzero count lights the mail
    /// notification.
    /// </summary>
    public List<ItemInstance> gifts;

    public Transform bossbar;
    public TMP_Text bossbarlabel;

    private float[] BuffTimer;
    private float[] BuffTimerDefault;

    public GameObject[] coolflash;

    public GameObject[] Buffs;

    /// <summary>
    /// Twelve progress values rebuilt every LateUpdate: indices 0 to 5 are level quests and 6 to 11
    /// are count quests.
    /// </summary>
    public int[] quest_data;

    public GameObject mailnoti;
    public GameObject QuestNoti;
    public GameObject QuestNoti1;
    public GameObject QuestNoti2;
    public GameObject QuestNoti3;

    /// <summary>
    /// Per-type caps on QuestProgress for level quests 1 to 5; QuestGoal clamps stored progress to
    /// these values.
    /// </summary>
    ObscuredInt[] questLimit = new ObscuredInt[] { 0,4,140,22,20,8 };
    ObscuredInt[] CraftLevel;
    ObscuredInt[] ResearchLevel;
    ObscuredInt[] ArtifactsLevel;
    ObscuredInt[] SummonsLv;

    public GameObject loadhomeObj;
    public GameObject loadhomeObj_cheat;

    void Awake()
    {
        GM = GameManager.Instance;
        LM = LocalizeManager.Instance;
        // myData is taken from GM, so GM must exist before this component wakes.
        myData = GM.myData;
        PM = FindObjectOfType<PlayerManager>();

        sub = 0;
        main = 0;

        // Sized to match the twelve quest types that QuestGoal handles.
        quest_data = new int[12];

        icon_and.SetActive(false);
        icon_ios.SetActive(false);

        bossbar.gameObject.SetActive(false);

        playerName.text = GM.UserDisplayName;

        purcom.SetActive(false);
        cancelpop.SetActive(false);

        QuitObj.SetActive(false);

        // Runs last, because Init reads myData and touches components that are configured above.
        Init();
    }

    private void DiaToGoldLabelUpdate()
    {
        DiaToGoldLabel0.text = GameManager.ToKMB(DiaToGold(0));
        DiaToGoldLabel1.text = GameManager.ToKMB(DiaToGold(1));
        DiaToGoldLabel2.text = GameManager.ToKMB(DiaToGold(2));
    }

    /// <summary>
    /// Gold offered per diamond pack, scaled by PM.baseMonCoin(). For example, if that returns 40,
    /// pack 1 gives 40 * 500 = 20,000 gold. Any other n gives 0.
    /// </summary>
    private ObscuredLong DiaToGold(int n)
    {
        long reward = 0;
        switch(n)
        {
            case 0:
                reward = PM.baseMonCoin() * 100;
                break;
            case 1:
                reward = PM.baseMonCoin() * 500;
                break;
            case 2:
                reward = PM.baseMonCoin() * 1500;
                break;
        }

        return reward;
    }

    public void BuyGold(int n)
    {
        // Diamond prices are 100, 300 and 500 for packs 0, 1 and 2; any other n falls back to 500.
        int diaPrice = 500;

        switch(n)
        {
            case 0:
                diaPrice = 100;
                break;
            case 1:
                diaPrice = 300;
                break;
            case 2:
                diaPrice = 500;
                break;
        }

        GM.EnoughDiamond(diaPrice, () =>
        {
            // The gold amount is computed inside the callback, so it uses the coin rate at the
            // moment the purchase goes through.
            ObscuredLong reward = DiaToGold(n);
            GM.AddGold(reward);

            ShowGotReward(GiftType.Gold, reward);
        }, true);
    }

    public void BuyBottle()
    {
        // The callback adds 100 to the Value of the first GM.MaterialImgs entry and shows the
        // purchase-complete popup.
        GM.EnoughDiamond(50, () => {
            
            MaterialData g = GM.MaterialImgs[0];
            g.Value += 100;
            PopComp();
        }, true);

    }

    public void PopComp()
    {

        // Turning the popup off and then on restarts it even when it is already visible, so
        // OnEnable logic and animations replay. PopCancel and PopError do the same.
        purcom.SetActive(false);
        purcom.SetActive(true);
        GM.GemSound();
    }

    public void PopCancel()
    {

        cancelpop.SetActive(false);
        cancelpop.SetActive(true);
    }

    public void PopError()
    {

        errorpop.SetActive(false);
        errorpop.SetActive(true);
    }

    /// <summary>
    /// Every listener added here is removed in OnDisable with the same handler, so the two lists
    /// must be edited together.
    /// </summary>
    void OnEnable()
    {
        EventManager.StartListening (MyEvent.PlayerBorn, PlayerBorn);
        EventManager.StartListening (MyEvent.PlayerDead, PlayerDead);
        EventManager.StartListening (MyEvent.NewStage, NewStage);
        EventManager.StartListening (MyEvent.ShowGift, ShowGiftBtn);
        EventManager.StartListening (MyEvent.CraftUpdate, QuickBarInit);
        EventManager.StartListening (MyEvent.CoolTimeOver, CoolOver);
        EventManager.StartListening (MyEvent.ResearchUpdate, quickpotionSpriteShow);
        EventManager.StartListening (MyEvent.CheatDetected, ShowCheatWarn);
        EventManager.StartListening (MyEvent.LogInDuplicate, ShowLoadHome);
        EventManager.StartListening (MyEvent.UseOkDia, ShowAskDia);
        EventManager.StartListening (MyEvent.UseDiaDone, HideAskDia);
        EventManager.StartListening(MyEvent.NewStageStart, DiaToGoldLabelUpdate);

        // The inventory is refreshed on every enable, which also rebuilds the gift list and
        // diamond count.
        InventoryReload();
        DiaToGoldLabelUpdate();
    }

    void OnDisable()
    {
        EventManager.StopListening (MyEvent.PlayerBorn, PlayerBorn);
        EventManager.StopListening (MyEvent.PlayerDead, PlayerDead);
        EventManager.StopListening (MyEvent.NewStage, NewStage);
        EventManager.StopListening(MyEvent.ShowGift, ShowGiftBtn);
        EventManager.StopListening (MyEvent.CraftUpdate, QuickBarInit);
        EventManager.StopListening (MyEvent.CoolTimeOver, CoolOver);
        EventManager.StopListening (MyEvent.ResearchUpdate, quickpotionSpriteShow);
        EventManager.StopListening (MyEvent.CheatDetected, ShowCheatWarn);
        EventManager.StopListening (MyEvent.LogInDuplicate, ShowLoadHome);
        EventManager.StopListening(MyEvent.UseOkDia, ShowAskDia);
        EventManager.StopListening(MyEvent.UseDiaDone, HideAskDia);
        EventManager.StopListening(MyEvent.NewStageStart, DiaToGoldLabelUpdate);
    }

    void ShowAskDia()
    {
        // GM.tempDiaPrice must be set before UseOkDia fires; the label shows it with thousands
        // separators.
        PopUpAskDiaLabel.text = GM.tempDiaPrice.ToString("N0");
        PopUpAskDia.SetActive(true);
    }
    void HideAskDia()
    {
        PopUpAskDia.SetActive(false);
    }

    public void OkDia()
    {
        GM.UseDiamondReward();
    }

    public void TryChangeNickName()
    {        
        NickNameErrorObj.SetActive(false);

        string tryStr = NickNameInput.text;

        // Names shorter than three characters are rejected locally before any server call.
        if (tryStr.Length < 3)
        {
            NickNameErrorObj.SetActive(true);
            nickerror.text = LocalizeManager.Instance.translate("tooshort");
            return;
        }
        // With fewer than 500 diamonds the method returns without showing an error.
        if (GM.Diamond < 500)
        {
            return;
        }
        EventManager.TriggerEvent(MyEvent.LoadingOn);

        NickNameErrorObj.SetActive(false);

        // GetAccountInfo is looked up by display name. A success means another account already
        // uses the name, so the name is rejected. Only the error path goes on to charge diamonds
        // and rename.
        PlayFabClientAPI.GetAccountInfo(new GetAccountInfoRequest() { TitleDisplayName = tryStr }, result =>
        {
            EventManager.TriggerEvent(MyEvent.LoadingOff);
            NickNameErrorObj.SetActive(true);
            nickerror.text = LocalizeManager.Instance.translate("notavailable");
        }, error =>
        {
            EventManager.TriggerEvent(MyEvent.LoadingOn);

            GM.EnoughDiamond(500, () =>
            {
                PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest() { DisplayName = tryStr }, result2 =>
                {
                    GM.UserDisplayName = result2.DisplayName;
                    playerName.text = GM.UserDisplayName;
                    NickNameObj.SetActive(false);
                    EventManager.TriggerEvent(MyEvent.LoadingOff);
                    GM.LogEvent("NickName_Change", "STAGE_" + myData.StageNum, myData.playtime_all);
                }, error2 =>
                {
                    NickNameErrorObj.SetActive(true);
                    nickerror.text = LocalizeManager.Instance.translate("notavailable");
                    // If the rename fails after the diamond step, 500 diamonds are added back
                    // through GM.AddDia.
                    GM.AddDia(500);
                    Debug.Log(error2.ToString());
                });
            }, true);
        });
    }

    /// <summary>
    /// Chooses each quick-bar potion icon from its craft level in steps of ten, capped at tier 9.
    /// Each slot owns ten consecutive sprites. For example, slot 2 at level 37 gives n = 3 and
    /// sprite index 23.
    /// </summary>
    void quickpotionSpriteShow()
    {
        for(int i = 0; i < quickpotion.Length; i++)
        {
            int n = myData.CraftLevel[i] / 10;
            if (n > 9) {
                n = 9;
            }
            quickpotion[i].sprite = GM.PotionImgs[n + i * 10];
        }
    }

    void ShowGiftBtn()
    {
        // No gift button appears during fever.
        if(PM.isFever)
        {
            return;
        }

        // On the boss sub-stage (10) there is a 40% chance of the boss gift box; otherwise the
        // regular box appears. The matching myData flag is saved so Init can restore the button.
        if (myData.SubStageNum == 10 && Random.value < 0.4f)
        {            
            FreeGift2.SetActive(false);
            FreeGift2.SetActive(true);
            myData.AdsBoxBoss = true;
        }
        else
        {
            FreeGift.SetActive(false);
            FreeGift.SetActive(true);
            myData.AdsBox = true;
        }
    }

    public void UpdateToStore()
    {
        Application.OpenURL(GM.Reviewurl());
    }

    /// <summary>
    /// Compares the app version with the "Google_version" title data entry and blocks play when the
    /// server entry is newer.
    /// </summary>
    public void VersionCheck()
    {
        VersionPop.SetActive(false);
        string keyname = "Google_version";

        int[] clientversion = versionNum(Application.version);

        PlayFabClientAPI.GetTitleData(new GetTitleDataRequest(), titleResult => {
            if (titleResult.Data == null || !titleResult.Data.ContainsKey(keyname))
            {
                Debug.Log("No Version");
            }
            else
            {
                int[] serverversion = versionNum(titleResult.Data[keyname]);

                // The comparison runs from the left. The first part where the server is lower ends
                // the check with no popup, and the first part where it is higher shows the update
                // popup and stops the game. For example, server 1.3.0 against client 1.2.9 shows
                // the popup at the second part.
                for (int i = 0; i < serverversion.Length; i++)
                {
                    if(serverversion[i] < clientversion[i])
                    {
                        break;
                    }
                    else if(serverversion[i] > clientversion[i])
                    {
                        VersionPop.SetActive(true);
                        PM.isStopGame = true;
                        EventManager.TriggerEvent(MyEvent.LoadingOff);
                        break;
                    }
                }
            }
        }, null);
    }

    /// <summary>
    /// Splits a dotted version into three integers, and missing parts stay 0. For example, "1.2.10"
    /// gives [1,2,10] and "1.3" gives [1,3,0]. Each part must be numeric and there can be at most
    /// three parts, or Convert and the array indexing throw.
    /// </summary>
    int[] versionNum(string version)
    {
        string[] parts = version.Split('.');

        int[] verNum = new int[3];

        for(int i = 0; i < parts.Length; i++)
        {
            verNum[i] = System.Convert.ToInt32(parts[i]);
        }

        return verNum;
    }

    public void ShowRedGemBtn()
    {
        FreeRedgemObj.SetActive(false);
        FreeRedgemObj.SetActive(true);
        myData.FreeRedgem = true;
    }

    void NewStage()
    {
        GM.StopBGM();

        // Fades the game monitor overlay in over one second after a two-second delay, then yoyos
        // it back out, because two Yoyo loops means in and then out.
        GameMonitor.DOFade (1, 1).SetDelay(2).SetLoops(2, LoopType.Yoyo);
        ClearPop.SetActive (true);
        stageObj.SetActive (false);
        bossbar.gameObject.SetActive(false);
        // The version is rechecked on every stage clear.
        VersionCheck();
    }


    void PlayerBorn()
    {
    }

    void QuickBarInit()
    {
        for (int i = 0; i < quickbarNum.Length; i++) {
            quickbarNum [i].text = myData.CraftItemNum [i].ToString ();
        }
    }

    void PlayerDead()
    {
        // Running fades are killed first, and the alpha is snapped to 0, so the in-fade at 3
        // seconds and the out-fade at 5 seconds start from a known state.
        GameMonitor.DOKill (false);
        GameMonitor.DOFade (0, 0);
        GameMonitor.DOFade (1, 1).SetDelay (3);
        GameMonitor.DOFade (0, 1).SetDelay (5);
        OverPop.SetActive (true);
        stageObj.SetActive (false);
        bossbar.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the HUD from saved state: it hides the overlays and reshows gift and red-gem
    /// buttons only when their myData flags are still set.
    /// </summary>
    public void Init()
    {
        GameMonitor.DOKill (false);
        GameMonitor.DOFade(0, 0);
        loadhomeObj.SetActive (false);
        loadhomeObj_cheat.SetActive(false);
        OverPop.SetActive(false);

        FreeGift.SetActive(false);
        FreeGift2.SetActive(false);
        if (myData.AdsBox)
        {
            FreeGift.SetActive(true);
        }
        if(myData.AdsBoxBoss)
        {
            FreeGift2.SetActive(true);
        }

        if(myData.FreeRedgem)
        {
            FreeRedgemObj.SetActive(true);
        }

        QuickBarInit ();

        CoolOver ();
        quickpotionSpriteShow();
    }

    public void GoldFX()
    {
        goldfx.SetActive (false);
        goldfx.SetActive (true);

        goldicon.DOKill(false);
        goldicon.localScale = Vector3.one;
        // From() makes the icon start at 1.2 times scale and shrink back to the scale set on the
        // line above, giving a pop effect.
        goldicon.DOScale (Vector3.one * 1.2f, 0.2f).SetEase (Ease.InBack).From ();
    }

    void ShowTalk()
    {
        TalkObj.SetActive(false);
        TalkObj.SetActive(true);

        TalkLabel.text = RandomTalk();
    }
    public void SaveAndQuit()
    {
        EventManager.TriggerEvent(MyEvent.LoadingOn);

        // The app only quits inside the save callback, so it does not close before the save
        // finishes.
        GM.Save(() =>
        {
            Application.Quit();
        });
    }
    string RandomTalk()
    {
        // The integer Random.Range excludes 17, so the key is one of "talk0" to "talk16".
        int r = Random.Range(0, 17);

        return LM.translate("talk" + r);
    }

    /// <summary>
    /// Clears the box flag, then rolls a reward. When the inventory is at PM.EquipLimit, only gold
    /// (90%) or red gems are possible. Otherwise the odds are gold 50%, red gems 40%, diamonds 8%
    /// and equipment about 2%.
    /// </summary>
    public void ShowVideoPop()
    {
        float perc = Random.value;

        myData.AdsBox = false;

        if (GM.ItemQuantity() >= PM.EquipLimit)
        {
            RandomGift(perc, 0.9f, 0.1f, 0);
        }
        else
        {
            RandomGift(perc, 0.5f, 0.4f, 0.08f);
        }
    }

    /// <summary>
    /// The boss box never gives gold, since per &lt; 0 never holds. When the inventory is full it
    /// gives red gems or diamonds evenly. Otherwise the odds are red gems 60%, diamonds 38% and
    /// equipment about 2%.
    /// </summary>
    public void ShowBossVideoPop()
    {
        float perc = Random.value;

        myData.AdsBoxBoss = false;


        if (GM.ItemQuantity() >= PM.EquipLimit)
        {
            RandomGift(perc, 0, 0.5f, 0.5f);
        }
        else
        {
            RandomGift(perc, 0, 0.6f, 0.38f);
        }
    }

    public void ShowFreeRedGemPop()
    {
        // Integer division applies before the random multiplier. For example, at stage 100: (200 +
        // 20) * 0.9 to 1.2 gives 198 to 264 red gems.
        freeRedGemReward = (int)((200 + myData.StageNum / 5) * Random.Range(0.9f, 1.2f));
        FreeRedGemLabel.text = GameManager.ToKMB(freeRedGemReward);
        FreeRedGem_pop.SetActive(true);
    }

    public void AddFreeRedGem()
    {
        EventManager.TriggerEvent(MyEvent.LoadingOn);

        // The flag is cleared and the gems are granted only after the login check succeeds.
        GM.CheckCurrentLogIn(() =>
        {
            FreeRedGem_pop.SetActive(false);
            myData.FreeRedgem = false;

            EventManager.TriggerEvent(MyEvent.LoadingOff);
            GM.AddRedGem(freeRedGemReward);
        });
    }

    /// <summary>
    /// per is compared against cumulative thresholds: below GoldPer gives gold, then up to GoldPer
    /// + GemPer gives red gems, then up to the sum of all three gives diamonds, and anything above
    /// gives equipment. The result is stored in giftType and tempReward for AfterVideoAdsReward.
    /// </summary>
    void RandomGift(float per, float GoldPer, float GemPer, float DiaPer)
    {
        GiftObj_Eq.SetActive(false);
        GiftObj_Gold.SetActive(false);
        GiftObj_RedGem.SetActive(false);
        GiftObj_Dia.SetActive(false);

        if (per < GoldPer)
        {
            // Gold is based on the upgrade cost one level above the higher of the attack and HP
            // levels, times 2.2 to 2.5.
            int stat = myData.AtkLv;

            if (stat < myData.HpLv)
            {
                stat = myData.HpLv;
            }
            tempReward = (long)(PM.UpgradeCost(stat + 1) * (2f + Random.Range(0.2f, 0.5f)));
            GiftObj_Gold.SetActive(true);
            GiftLabel_Gold.text = GameManager.ToKMB(tempReward);

            giftType = GiftType.Gold;
        }
        else if(per <= GoldPer + GemPer)
        {
            // The integer Random.Range gives 3 or 4. For example, at stage 50 this is 350 or 400
            // red gems.
            tempReward = (200 + Random.Range(3,5) * myData.StageNum);
            GiftObj_RedGem.SetActive(true);
            GiftLabel_RedGem.text = GameManager.ToKMB(tempReward);

            giftType = GiftType.RedGem;
        }
        else if(per <= GoldPer + GemPer + DiaPer)
        {
            // Gives 2 to 19 diamonds, since the upper bound is exclusive.
            tempReward = Random.Range(2, 20);
            GiftObj_Dia.SetActive(true);
            GiftLabel_Dia.text = GameManager.ToKMB(tempReward);

            giftType = GiftType.Dia;
        }
        else
        {
            giftType = GiftType.Equip;
            float itemPer = Random.value;

            // Equipment odds are Amulet 15%, Ring 15%, Shield 35% and Weapon 35%.
            if (itemPer >= 0.85f)
            {
                EqGiftType = ItemType.Amulet;
            }
            else if (itemPer >= 0.70f)
            {
                EqGiftType = ItemType.Ring;
            }
            else if (itemPer >= 0.35f)
            {
                EqGiftType = ItemType.Shield;
            }
            else
            {
                EqGiftType = ItemType.Weapon;
            }

            GiftObj_Eq.SetActive(true);
        }

        ShowGiftType.sprite = typeImg[(int)EqGiftType];

        VideoPop.SetActive(true);
    }

    public void AddEquip()
    {
        // Removes any earlier subscription first, so the reward handler is never registered twice.
        EventManager.StopListening (MyEvent.AdsReward, AfterVideoAdsReward);
        EventManager.TriggerEvent (MyEvent.LoadingOn);

        if(AdsManager.Instance.isLoaded())
        {
            GM.CheckCurrentLogIn(() =>
            {
                VideoPop.SetActive(false);

                // With SkipAds the reward is paid at once; otherwise payment waits for the
                // AdsReward event from the ad.
                if(myData.SkipAds)
                {
                    AfterVideoAdsReward();
                }
                else
                {
                    EventManager.StartListening(MyEvent.AdsReward, AfterVideoAdsReward);
                    AdsManager.Instance.ShowRewardBasedVideo();
                }
            });
        }
        else
        {
            // If no ad is loaded, a new one is requested and the loading overlay closes, so the
            // player has to tap again.
            AdsManager.Instance.RequestRewardBasedVideo();
            EventManager.TriggerEvent(MyEvent.LoadingOff);
        }
    }

    public void GetEquipAds(int type)
    {
        giftType = GiftType.Equip;

        EqGiftType = (ItemType)type;

        EventManager.TriggerEvent(MyEvent.LoadingOn);

        if (AdsManager.Instance.isLoaded())
        {
            PlayFabClientAPI.GetTime(new GetTimeRequest(), result=>
            {
                GM.CheckCurrentLogIn(() =>
                {
                    VideoPop.SetActive(false);
                    // The next ad time is set from PlayFab server time plus ten minutes, so the
                    // device clock does not control it.
                    myData.AdsTime = result.Time.AddMinutes(10);
                    Debug.Log(myData.AdsTime);
                    PM.CheckDay();

                    if (myData.SkipAds)
                    {
                        AfterVideoAdsReward();
                    }
                    else
                    {
                        EventManager.StartListening(MyEvent.AdsReward, AfterVideoAdsReward);
                        AdsManager.Instance.ShowRewardBasedVideo();
                    }
                });
            },
            error => EventManager.TriggerEvent(MyEvent.LoadingOff));
        }
        else
        {
            AdsManager.Instance.RequestRewardBasedVideo();
            EventManager.TriggerEvent(MyEvent.LoadingOff);
        }
    }

    public void ShowGotReward(GiftType type, long value)
    {
        gotPop.SetActive(false);
        gotGold.SetActive(false);
        gotRed.SetActive(false);
        gotDia.SetActive(false);

        switch(type)
        {
            case GiftType.Gold:
                gotGold.SetActive(true);
                gotGoldLabel.text = GameManager.ToKMB(value);
                break;
            case GiftType.RedGem:
                gotRed.SetActive(true);
                gotRedLabel.text = GameManager.ToKMB(value);
                break;
            case GiftType.Dia:
                gotDia.SetActive(true);
                gotDiaLabel.text = value.ToString("N0");
                break;
        }

        gotPop.SetActive(true);
    }


    /// <summary>
    /// Pays out whatever RandomGift or GetEquipAds prepared. It counts a daily video quest and
    /// unsubscribes itself first, so one ad pays once. Gold takes the default branch.
    /// </summary>
    void AfterVideoAdsReward()
    {
        myData.quest_data_daily[(int)quest_type.Video]++;
        EventManager.TriggerEvent(MyEvent.QuestUpdate);

        EventManager.StopListening (MyEvent.AdsReward, AfterVideoAdsReward);

        gotPop.SetActive(false);
        gotGold.SetActive(false);
        gotRed.SetActive(false);
        gotDia.SetActive(false);

        Debug.Log("광고 보상");
        switch (giftType)
        {
            default:
                EventManager.TriggerEvent(MyEvent.LoadingOff);
                GM.AddGold(tempReward);
                ShowGotReward(giftType, tempReward);
                break;
            case GiftType.RedGem:
                EventManager.TriggerEvent(MyEvent.LoadingOff);
                GM.AddRedGem(tempReward);
                ShowGotReward(giftType, tempReward);
                break;
            case GiftType.Dia:
                // Diamonds show the popup only in GM.AddDia's callback, and this branch does not
                // close the loading overlay.
                GM.AddDia(tempReward,()=> {
                    ShowGotReward(giftType, tempReward);
                });
                break;
            case GiftType.Equip:
                ItemType type = EqGiftType;
                // The server grants the equipment through the "GetItemAds" cloud script. The
                // returned item and instance IDs are passed to AfterGetEquip, which closes the
                // loading overlay after refreshing the inventory.
                ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
                {
                    FunctionName = "GetItemAds",
                    FunctionParameter = new
                    {
                        ProductType = type.ToString()
                    },
                    GeneratePlayStreamEvent = true
                };
                PlayFabClientAPI.ExecuteCloudScript(request, (result) => {
                    GrantResult grantResult = JsonUtility.FromJson<GrantResult>(GM.FunctionResult(result.FunctionResult));
                    AfterGetEquip(grantResult.ItemId, grantResult.ItemInstanceId);
                }, (error) => {
                    EventManager.TriggerEvent(MyEvent.LoadingOff);
                });
                break;
        }
    }

    public void GetEquip(int Type)
    {
        GM.EnoughDiamond(500, () =>
        {
            EventManager.TriggerEvent(MyEvent.LoadingOn);

            ItemType type = (ItemType)Type;

            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
            {
                FunctionName = "GetItemBox",
                FunctionParameter = new
                {
                    ProductType = type.ToString()
                },
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, (result) => {
                GrantResult grantResult = JsonUtility.FromJson<GrantResult>(GM.FunctionResult(result.FunctionResult));
                AfterGetEquip(grantResult.ItemId, grantResult.ItemInstanceId);
                EventManager.TriggerEvent(MyEvent.LoadingOff);
            }, (error) => {
                EventManager.TriggerEvent(MyEvent.LoadingOff);
            });
        }, false);
    }

    /// <summary>
    /// Chain of calls in order: the "RevokeOldGift" cloud script, the catalog, then the inventory
    /// with the "DI" diamond balance. Success is passed only when every step succeeds. Any failure
    /// still runs GiftCheck on the previous GM.Inventory and closes the loading overlay.
    /// </summary>
    public void InventoryReload(UnityAction Success = null)
    {
        EventManager.TriggerEvent(MyEvent.LoadingOn);

        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest();
        request.FunctionName = "RevokeOldGift";

        PlayFabClientAPI.ExecuteCloudScript(request, (revokeresult) =>
        {
            gifts.Clear();

            PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest(), (result => {
                GM.CurrentCatalog = new List<CatalogItem>(result.Catalog);
                PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), (result2) =>
                {
                    GM.Inventory = result2;
                    if(result2.VirtualCurrency.ContainsKey("DI"))
                    {
                        GM.Diamond = result2.VirtualCurrency["DI"];
                    }
                    GiftCheck(Success);
                    EventManager.TriggerEvent(MyEvent.LoadingOff);
                }, (error) => {
                    GiftCheck();
                    EventManager.TriggerEvent(MyEvent.LoadingOff);
                });
            }), error => {
                Debug.LogError(error.GenerateErrorReport());
                GiftCheck();
                EventManager.TriggerEvent(MyEvent.LoadingOff);
            });
        }, (error) => {
            GiftCheck();
            EventManager.TriggerEvent(MyEvent.LoadingOff);
        });
    }

    public void GiftCheck(UnityAction Success = null)
    {
        // Rebuilds the gift list from the current GM.Inventory, then calls Success and raises
        // MailUpdate.
        gifts = new List<ItemInstance>(GM.Inventory.Inventory.FindAll(items => items.ItemClass == "gift"));

        if(Success != null)
        {
            Success();
        }
        EventManager.TriggerEvent(MyEvent.MailUpdate);
    }

    public void UnLockGift(string ID, UnityAction Success = null)
    {
        EventManager.TriggerEvent(MyEvent.LoadingOn);
        PlayFabClientAPI.UnlockContainerInstance(new UnlockContainerInstanceRequest(){
            ContainerItemInstanceId = ID
        }, result =>
        {
            // The diamonds granted by opening the container are read from the "DI" entry of the
            // result and shown before the inventory reload.
            ShowGotReward(GiftType.Dia, result.VirtualCurrency["DI"]);
            InventoryReload(Success);
            GM.GemSound();
        }, error => {
            InventoryReload();
        });
    }

    /// <summary>
    /// Counts the item for the lifetime and daily quests, adds it to the book, and fills the
    /// item-acquired popup. The popup is shown only after a fresh inventory fetch succeeds.
    /// </summary>
    public void AfterGetEquip(string itemID, string instanceID)
    {
        InvenInfo item = GM.CatalItem(itemID);

        ItemType type = item.Type;

        // 퀘스트 카운팅
        
        myData.Quest_GetEquip++;
        myData.quest_data_daily[(int)quest_type.Equip]++;
        EventManager.TriggerEvent(MyEvent.QuestUpdate);

        ShowStatType.sprite = TE.stat_icons[(int)type];

        GM.AddtoBook (type, item.itemNumber, instanceID);
        int rank = (int)item.Rank;

        GetItemName.text = GM.EquipName(type, item.itemNumber);
        GetItemRank.text = item.Rank.ToString();
        GetItemName.color = GM.Item_Rank_Color[rank];
        GetItemRank.color = GM.Item_Rank_Color[rank];

        string valueText = string.Empty;
        int value = item.Value;

        // Amulet values are stored in tenths. For example, 125 is shown as "12.5%". Shields have
        // no unit; every other type gets "%".
        if(type == ItemType.Amulet)
        {
            valueText = (value * 0.1f).ToString("0.#");
        }
        else
        {
            valueText = GameManager.ToKMB(value);
        }

        string unit = "%";

        if(type == ItemType.Shield)
        {
            unit = string.Empty;
        }

        GetItemValue.text =valueText + unit;
        ParticleSystem.MainModule main = GetItemParticle.main;
        main.startColor = GM.Item_Rank_Color[rank];
        GetItemImg.sprite = item.Image;
        GetItemRankImg.sprite = TE.stat_icons[(int)type];

        PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), result2 =>
        {
            GM.Inventory = result2;
            GetItemPop.SetActive(true);
            GiftCheck();
            EventManager.TriggerEvent(MyEvent.LoadingOff);
            EventManager.TriggerEvent(MyEvent.BagUpdate);
        }, error => EventManager.TriggerEvent(MyEvent.LoadingOff));
    }

    public void BagUpdate()
    {
        EventManager.TriggerEvent(MyEvent.BagUpdate);
    }

    void FixedUpdate()
    {
        // The stage display updates only when the stage or sub-stage changes. Sub-stage 10 is the
        // boss, which gets a red label and the boss bar with a scale pop.
        if ((sub != myData.SubStageNum) || (main != myData.StageNum))
        {
            sub = myData.SubStageNum;
            main = myData.StageNum;

            if (sub == 10)
            {
                bossbarlabel.text = "STAGE " + myData.StageNum.ToString();
                StageLabel.text = myData.StageNum + "-" + "BOSS";
                StageLabel.color = Color.red;
                bossbar.gameObject.SetActive(true);
                bossbar.DOKill(false);
                bossbar.localScale = Vector3.one;
                bossbar.DOScale (Vector3.one * 1.5f, 0.5f).SetEase (Ease.InBack).From ();
            }
            else
            {
                stageObj.SetActive(true);
                bossbar.gameObject.SetActive(false);
                StageLabel.color = Color.white;
                StageLabel.text = myData.StageNum + "-" + myData.SubStageNum;
            }

            // On sub-stages 3, 6 and 9 there is a 30% chance of a talk bubble.
            if (sub == 3 || sub == 6 || sub == 9)
            {
                if(Random.value < 0.3f)
                {
                    ShowTalk();
                }
            }

            StageLabel.transform.DOKill(false);
            StageLabel.transform.localScale = Vector3.one;
            StageLabel.transform.DOScale (Vector3.one * 2, 0.5f).SetEase (Ease.InBack).From ();
        }

        BuffTimer = myData.BuffTimer;
        BuffTimerDefault = myData.BuffTimerDefault;

        // Cooldown fill is remaining time over total. For example, 12 of 30 seconds gives 0.4 and
        // the label "12". Totals under one second show no number. Expired timers are hidden by
        // CoolOver, not here.
        for(int i = 0; i < BuffTimer.Length; i++)
        {
            if(BuffTimer[i] > 0)
            {
                CoolTimeObj[i].SetActive(true);
                CoolTimeImg[i].fillAmount = BuffTimer[i] / BuffTimerDefault[i];
                if(BuffTimerDefault[i] < 1f)
                {
                    CoolTimer[i].text = string.Empty;
                }
                else
                {
                    CoolTimer[i].text = ((int)BuffTimer[i]).ToString ();
                }
            }
        }
        BuffShow();
    }

    void CoolOver()
    {
        BuffTimer = myData.BuffTimer;
        BuffTimerDefault = myData.BuffTimerDefault;

        // All flashes are cleared first, so only buffs whose timer has reached zero flash.
        for (int i = 0; i < coolflash.Length; i++)
        {
            coolflash[i].SetActive(false);

        }
        for (int i = 0; i < BuffTimer.Length; i++)
        {
            if (BuffTimer[i] <= 0)
            {
                CoolTimeObj[i].SetActive(false);
                coolflash[i].SetActive(true);
            }
        }
    }

    void BuffShow()
    {
        // The buff icon order is attack, defense, move speed, attack speed.
        Buffs[0].SetActive(PM.AtkUp);
        Buffs[1].SetActive(PM.DefUp);
        Buffs[2].SetActive(PM.MoveSpeedUp);
        Buffs[3].SetActive(PM.AtkSpeedUp);
    }

    void LateUpdate()
    {
		GoldLabel.text = GameManager.ToKMB (myData.Gold);
        DiaLabel.text = GameManager.ToKMB(GM.Diamond);
        RedGemLabel.text = GameManager.ToKMB(myData.RedGem);

        quest_data[0] = myData.MaxStage;
        quest_data[1] = myData.MainResearchLv;
        quest_data[2] = total_alchemy_lv();
        quest_data[3] = total_arti_lv();
        quest_data[4] = GM.total_eqbook_num();
        quest_data[5] = total_pet_lv();
        quest_data[6] = myData.Quest_EnchantNum;
        quest_data[7] = myData.Quest_GetEquip;
        quest_data[8] = myData.Quest_CraftNum;
        quest_data[9] = myData.Quest_PlayTime;
        quest_data[10] = myData.Quest_Hunt;
        quest_data[11] = myData.Quest_UsingItem;

        // Currency labels and quest dots are refreshed every frame from myData. The main dot is
        // lit by any ready quest of any kind, including daily quests.
        QuestNoti.SetActive(CheckQuest());
        QuestNoti1.SetActive(CheckLevelQuest());
        QuestNoti2.SetActive(CheckCountQuest());
        QuestNoti3.SetActive(CheckDailyQuest());

        mailnoti.SetActive(gifts.Count > 0);

		// Escape also maps to the Android back button and opens the quit dialog.
		if(Input.GetKeyUp("escape"))
        {
            QuitObj.SetActive(true);
        }
    }

    private bool CheckQuest()
    {
        bool b = false;
        for (int i = 0; i < quest_data.Length; i++)
        {
            // A quest is ready when its progress reaches its current goal. Float division keeps
            // fractional ratios from rounding.
            if (quest_data[i] * 1f / QuestGoal(i) >= 1)
            {
                b = true;
            }
        }
        if(CheckDailyQuest())
        {
            b = true;
        }
        return b;
    }

    private bool CheckDailyQuest()
    {
        bool b = false;
        for (int i = 0; i < 5; i++)
        {
            // Only daily quests not yet claimed (progress below 1) count. The goals come from
            // QuestGoal_daily.
            if(myData.QuestProgressDaily[i] < 1)
            {
                if (myData.quest_data_daily[i] * 1f / QuestGoal_daily(i) >= 1)
                {
                    b = true;
                }
            }
        }
        return b;
    }

    private bool CheckLevelQuest()
    {
        bool b = false;
        // Level quests are quest_data indices 0 to 5.
        for (int i = 0; i < 6; i++)
        {
            if (quest_data[i] * 1f / QuestGoal(i) >= 1)
            {
                b = true;
            }
        }
        return b;
    }

    private bool CheckCountQuest()
    {
        bool b = false;
        // Count quests are quest_data indices 6 to 11.
        for (int i = 6; i < quest_data.Length; i++)
        {
            if (quest_data[i] * 1f / QuestGoal(i) >= 1)
            {
                b = true;
            }
        }
        return b;
    }

    /// <summary>
    /// Alchemy level is the sum of all craft levels plus all research levels.
    /// </summary>
    private int total_alchemy_lv()
    {
        CraftLevel = myData.CraftLevel;
        ResearchLevel = myData.ResearchLevel;
        int i = 0;

        for (int j = 0; j < CraftLevel.Length; j++)
        {
            i += CraftLevel[j];
        }

        for (int j = 0; j < ResearchLevel.Length; j++)
        {
            i += ResearchLevel[j];
        }

        return i;
    }

    private int total_arti_lv()
    {
        ArtifactsLevel = myData.ArtifactsLevel;
        int i = 0;

        for (int j = 0; j < ArtifactsLevel.Length; j++)
        {
            i += ArtifactsLevel[j];
        }

        return i;
    }

    private int total_pet_lv()
    {
        SummonsLv = myData.SummonsLv;
        int i = 0;

        for (int j = 0; j < SummonsLv.Length; j++)
        {
            i += SummonsLv[j];
        }

        return i;
    }

    public ObscuredBool QuestComplete(int type)
    {
        if (GM == null)
        {
            GM = GameManager.Instance;
        }
        // Complete means the stored progress has reached this type's cap in questLimit.
        return questLimit[type] <= myData.QuestProgress[type];
    }

    public ObscuredBool QuestCompleteDaily(int type)
    {
        if(GM == null)
        {
            GM = GameManager.Instance;
        }
        return 1 <= myData.QuestProgressDaily[type];
    }

    /// <summary>
    /// Count quests subtract the goal instead of resetting, so any extra carries over. For example,
    /// 250 hunts minus the goal of 200 leaves 50. Level quest types are not changed here.
    /// </summary>
    public void GetResultQuest(int type)
    {
        switch (type)
        {
            case 6:
                myData.Quest_EnchantNum -= QuestGoal(type);
                break;
            case 7:
                myData.Quest_GetEquip -= QuestGoal(type);
                break;
            case 8:
                myData.Quest_CraftNum -= QuestGoal(type);
                break;
            case 9:
                myData.Quest_PlayTime -= QuestGoal(type);
                break;
            case 10:
                myData.Quest_Hunt -= QuestGoal(type);
                break;
            case 11:
                myData.Quest_UsingItem -= QuestGoal(type);
                break;
        }
    }

    /// <summary>
    /// Daily goals by index are 1, 50, 1, 1 and 5; unknown types return 0.
    /// </summary>
    public int QuestGoal_daily(int type)
    {
        int g = 0;
        switch (type)
        {
            case 0:
                g = 1;
                break;
            case 1:
                g = 50;
                break;
            case 2:
                g = 1;
                break;
            case 3:
                g = 1;
                break;
            case 4:
                g = 5;
                break;
        }
        return g;
    }

    /// <summary>
    /// Level quest goals grow with the number of times claimed (p). For example, type 0 with p = 2
    /// and i = 1 gives 10 + 20 = 30, and type 1 with p = 3 gives 5 + 15 = 20. Count quests use
    /// fixed goals.
    /// </summary>
    public int QuestGoal(int type,int i =1)
    {
        int g = 0;
        int p = myData.QuestProgress[type];


        // For types 1 to 5, stored progress above the cap is clamped and written back to myData.
        if (type != 0 && type < 6 && p > questLimit[type])
        {
            myData.QuestProgress[type] = questLimit[type];
            p = myData.QuestProgress[type];
        }

        switch(type)
        {
            case 0:
                g = 10 * i + 10 * p;
                break;
            case 1:
                g = 5 * i + 5 * p;
                break;
            case 2:
                g = 10 * i + 10 * p;
                break;
            case 3:
                g = 10 * i + 10 * p;
                break;
            case 4:
                g = 10 * i + 10 * p;
                break;
            case 5:
                g = 10 * i + 10 * p;
                break;
            case 6:
                g = 5;
                break;
            case 7:
                g = 10;
                break;
            case 8:
                g = 100;
                break;
            case 9:
                g = 3600;
                break;
            case 10:
                g = 200;
                break;
            case 11:
                g = 100;
                break;
        }
        return g;
    }

	/// <summary>
	/// Fixed reward amount per quest type; unknown types return 0.
	/// </summary>
	public int QuestReward(int type)
	{
		int g = 0;
		switch(type)
		{
		case 0:
		    g = 50;
		    break;
		case 1:
            g = 50;
		    break;
		case 2:
		    g = 5;
		    break;
		case 3:
            g = 50;
		    break;
		case 4:
            g = 50;
		    break;
		case 5:
            g = 100;
		    break;
		case 6:
            g = 10;
		    break;
		case 7:
            g = 50;
		    break;
		case 8:
            g = 5;
		    break;
		case 9:
            g = 5;
		    break;
        case 10:
            g = 5;
            break;
        case 11:
            g = 5;
            break;
        }
		return g;
	}

    void ShowCheatWarn()
    {
        loadhomeObj_cheat.SetActive(true);
    }

    void ShowLoadHome()
    {
        loadhomeObj.SetActive(true);
        // Stops gameplay while the duplicate-login popup is shown; loadHome then returns to the
        // title scene.
        PM.isStopGame = true;
    }

    public void loadHome()
    {
        SceneManager.LoadScene("Title");
    }
}

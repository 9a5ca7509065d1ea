/*
 * Acts as the single persistent game service. It keeps the player's Data in myData, mirrors the
 * PlayFab inventory and diamond balance, and converts between myData and the JSON slices stored as
 * PlayFab user data. On startup Awake pads saved arrays, restores the audio and battery
 * preferences, scales the resolution and starts Firebase analytics. Gold and red gems are charged
 * locally, but diamonds round-trip through PlayFab with LoadingOn and LoadingOff events around the
 * requests. Equipment lookups turn an inventory instance ID, through the catalog, into an item
 * number that indexes the Weapon, Shield, Amulet or Ring lists.
 */
using System;
using System.Collections.Generic;
using Firebase.Analytics;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Audio;
using CodeStage.AntiCheat.Common;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Detectors;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.Networking;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using Firebase;

public class GameManager : MonoBehaviour {
    /// <summary>
    /// Counts every GameManager that has run Awake. It is never decremented, so only the first
    /// instance created in the process keeps index 0 and survives.
    /// </summary>
    static int COUNT = 0;
    /// <summary>
    /// Set once by the surviving instance in Awake; other scripts reach the shared state through
    /// it.
    /// </summary>
    public static GameManager Instance;
    int index;
    public string[] RefundIDs;
    public bool FBLinked = false;
    protected bool firebaseInitialized = false;
    DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;
    public bool LowBattery;
    public string UserDisplayName;
    /// <summary>
    /// CheckCurrentLogIn compares this with the "LastLogIn" user-data value, and a mismatch is
    /// reported as a duplicate login.
    /// </summary>
    public ObscuredString loginvalue;
    public ObscuredString UserID;
    public Data myData;
    public GetPlayerStatisticsResult statisticsResult;
    /// <summary>
    /// Local copy of the PlayFab "DI" virtual currency balance. It is refreshed from each inventory
    /// fetch or add/subtract result rather than changed locally.
    /// </summary>
    public ObscuredInt Diamond;
    /// <summary>
    /// Whole inventory from the last GetUserInventory. isExist, invenItem and ItemQuantity all read
    /// it, so it must be loaded before those run.
    /// </summary>
    public GetUserInventoryResult Inventory;
    /// <summary>
    /// CatalItem and invenItem match entries here by ItemId to read DisplayName, ItemClass and the
    /// CustomData JSON.
    /// </summary>
    public List<CatalogItem> CurrentCatalog = new List<CatalogItem>();
    /// <summary>
    /// tempAction, tempDiaPrice and tempbool carry a pending diamond purchase from EnoughDiamond to
    /// UseDiamondReward.
    /// </summary>
    System.Action tempAction;
    public ObscuredInt tempDiaPrice;
    bool tempbool;
    /// <summary>
    /// Item definitions per equipment type, indexed by the item number taken from the digits of a
    /// catalog ItemId. The book lists in myData hold these same indices.
    /// </summary>
    public List<Item> Weapon = new List<Item>();
    public List<Item> Shield = new List<Item>();
    public List<Item> Amulet = new List<Item>();
    public List<Item> Ring = new List<Item>();
    /// <summary>
    /// Fetched lazily from LocalizeManager.Instance in EquipName.
    /// </summary>
    LocalizeManager LM;
    /// <summary>
    /// BGMAudios plays the music chosen by RandomBGM and FeverBGM. FXAudios plays the effect clips
    /// below through PlayOneShot, so overlapping effects do not cut each other off.
    /// </summary>
    [Header("오디오")]
    public AudioSource BGMAudios;
    public AudioClip[] BGMs;
    public AudioClip[] BGM_Boss;
    public AudioClip BGM_Fever;
    public AudioSource FXAudios;
    public AudioClip pickitem;
    public AudioClip craftitem, pop, monhit, crihit, myhit, deadhit, drink, buff, buff2, Charge;

    /// <summary>
    /// CoinSound indices as used here: 0 when gold, red gems or diamonds are spent, 1 when a
    /// purchase is refused for lack of funds, 2 when gold is gained.
    /// </summary>
    public AudioClip[] Coins;
    public AudioClip[] Hurt_man, Hurt_mon;
    public AudioClip audio_dia, audio_gem, audio_clap;
    /// <summary>
    /// The exposed parameters "fxvol", "bgmvol" and "mastervol" are set in decibels; -80 is the
    /// value used for switched-off groups.
    /// </summary>
    public AudioMixer Mixer;
    /// <summary>
    /// SetColor fills this with six entries, and it is indexed by the integer value of ItemRank.
    /// </summary>
    public Color[] Item_Rank_Color;
    [Header("아이템리스트")]
    public MaterialData[] MaterialImgs;
    public Sprite[] PotionImgs;
    /// <summary>
    /// Order matters here: ArrayChecking pads myData's arrays before anything reads them, and the
    /// sound and battery flags are loaded from ObscuredPrefs before SetLowBattery applies them and
    /// before Start calls SetVol.
    /// </summary>
    private void Awake () {
        index = COUNT; COUNT++;
        // Any later copy destroys itself, leaving the DontDestroyOnLoad original as Instance.
        if (index != 0) { Destroy(gameObject); } else {
            DontDestroyOnLoad (gameObject);
            Instance = this;
            SetColor();
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            ArrayChecking();
            myData.BgmOn = ObscuredPrefs.GetBool("bgmon", true);
            myData.FxOn = ObscuredPrefs.GetBool("fxon", true);
            LowBattery = ObscuredPrefs.GetBool("battery", false);
            SetLowBattery(LowBattery);
            OptimizeRes();
            // Firebase analytics is configured only when the dependency check reports Available.
            // Otherwise the status is logged and firebaseInitialized stays false.
            FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
                dependencyStatus = task.Result;
                if (dependencyStatus == DependencyStatus.Available) {
                    InitializeFirebase();
                } else {
                    Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
                }
            });
        }
    }
    /// <summary>
    /// Turns on analytics collection with a 10-second minimum session and a 30-minute inactivity
    /// timeout, then marks Firebase as ready.
    /// </summary>
    void InitializeFirebase () {
        Debug.Log("Enabling data collection.");
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
        FirebaseAnalytics.SetMinimumSessionDuration(new TimeSpan(0, 0, 10));
        FirebaseAnalytics.SetSessionTimeoutDuration(new TimeSpan(0, 30, 0));
        firebaseInitialized = true;
    }
    /// <summary>
    /// Rebuilds the currentEquipment snapshot from the four equipped instance IDs. Each ID must be
    /// present in Inventory and in CurrentCatalog, because invenItem looks it up in both.
    /// </summary>
    public void SetCurrentEquipment () {
        InvenInfo w = invenItem(myData.Eq_Weapon);
        InvenInfo s = invenItem(myData.Eq_Shield);
        InvenInfo a = invenItem(myData.Eq_Amulet);
        InvenInfo r = invenItem(myData.Eq_Ring);
        myData.currentEquipment = new CurrentEquipment(w.itemNumber, w.EnchantValue, s.itemNumber, s.EnchantValue, a.itemNumber, a.EnchantValue, r.itemNumber, r.EnchantValue);
    }
    /// <summary>
    /// LowQual and HighQual each save the flag under "battery", so the choice is restored in the
    /// next Awake.
    /// </summary>
    public void SetLowBattery (bool yes) {
        if (yes) { LowQual(); } else { HighQual(); }
    }
    [ContextMenu("저전력")]
    public void LowQual () {
        LowBattery = true;
        ObscuredPrefs.SetBool("battery", LowBattery);
        // Low-power mode: 30 fps target with vSync on every frame.
        Application.targetFrameRate = 30;
        QualitySettings.vSyncCount = 1;
    }
    public void HighQual () {
        LowBattery = false;
        ObscuredPrefs.SetBool("battery", LowBattery);
        // Normal mode: 60 fps target with vSync disabled.
        Application.targetFrameRate = 60;
        QualitySettings.vSyncCount = 0;
    }
    public string Reviewurl () {
        return "https://play.google.com/store/apps/details?id=com.example.alchemist";
    }
    /// <summary>
    /// Renders at half the native height, but not below 640 rows, and keeps the screen's aspect
    /// ratio. Example: a 1080x2340 screen gives height 1170 and width 1170*1080/2340 = 540. A
    /// 720x1000 screen gives 500, which is raised to 640, and a width of 460 after truncation.
    /// </summary>
    void OptimizeRes () {
        int height = (int) (Screen.height * 0.5f);
        if (height < 640) { height = 640; }
        int x = (int) ((float) height * Screen.width / Screen.height);
        Screen.SetResolution (x, height, true);
    }
    /// <summary>
    /// Normalises every saved array in myData to the length the game expects, so shorter saves get
    /// zero or false in the new slots. It also resets NaN buff timers to 0.
    /// </summary>
    public void ArrayChecking () {
        myData.CraftItemNum = CheckArray(8, myData.CraftItemNum);
        myData.CraftLevel = CheckArray(8, myData.CraftLevel);
        myData.ResearchLevel = CheckArray(6, myData.ResearchLevel);
        myData.SummonsLv = CheckArray(4, myData.SummonsLv);
        myData.ArtifactsLevel = CheckArray(11, myData.ArtifactsLevel);
        myData.Ad_ArtifactsLevel = CheckArray(9, myData.Ad_ArtifactsLevel);
        myData.QuestProgress = CheckArray(12, myData.QuestProgress);
        myData.QuestProgressDaily = CheckArray(5, myData.QuestProgressDaily);
        myData.quest_data_daily = CheckArray(5, myData.quest_data_daily);
        myData.PurchaseItem = CheckArray(10, myData.PurchaseItem);
        myData.BuffTimerDefault = CheckArray(8, myData.BuffTimerDefault);
        myData.BuffTimer = CheckArray(8, myData.BuffTimer);
        myData.Cos_hair = CheckArray(38, myData.Cos_hair);
        myData.Cos_face = CheckArray(10, myData.Cos_face);
        myData.Cos_body = CheckArray(23, myData.Cos_body);
        myData.Cos_Mount = CheckArray(18, myData.Cos_Mount);
        // The NaN scans run after resizing, so they cover all eight timer slots.
        for (int i = 0; i < myData.BuffTimerDefault.Length; i++) {
            if (float.IsNaN(myData.BuffTimerDefault[i])) { myData.BuffTimerDefault[i] = 0; }
        }
        for (int i = 0; i < myData.BuffTimer.Length; i++) {
            if (float.IsNaN(myData.BuffTimer[i])) { myData.BuffTimer[i] = 0; }
        }
    }
    /// <summary>
    /// Copies the source into a new array of the given length and leaves the extra slots at their
    /// default. The source must be non-null and no longer than length, since every source index is
    /// written into the result.
    /// </summary>
    ObscuredInt[] CheckArray (int length, ObscuredInt[] array) {
        ObscuredInt[] resized = new ObscuredInt[length];
        for (int i = 0; i < array.Length; i++) { resized[i] = array[i]; }
        return resized;
    }
    ObscuredBool[] CheckArray (int length, ObscuredBool[] array) {
        ObscuredBool[] resized = new ObscuredBool[length];
        for (int i = 0; i < array.Length; i++) { resized[i] = array[i]; }
        return resized;
    }
    float[] CheckArray (int length, float[] array) {
        float[] resized = new float[length];
        for (int i = 0; i < array.Length; i++) { resized[i] = array[i]; }
        return resized;
    }
    public bool isExistInven (string ID) {
        return Inventory.Inventory.Exists(item => item.ItemInstanceId == ID);
    }
    /// <summary>
    /// Records that item number num of this type has been obtained. It first gives the instance ID
    /// an enchant record at level 0 if it has none, then adds num to the type's book list.
    /// QuestUpdate fires only the first time a number enters a list, so duplicates raise nothing.
    /// </summary>
    public void AddtoBook (ItemType type, int num, string ID) {
        if (!myData.Equip_Enchant.Exists(item => item.ID == ID)) { myData.Equip_Enchant.Add(new ID_Enchant(ID, 0, type, num)); }
        switch (type) {
            case ItemType.Weapon:
                if (!myData.myEquip_weapon.Contains(num)) {
                    myData.myEquip_weapon.Add(num);
                    EventManager.TriggerEvent(MyEvent.QuestUpdate);
                }
                break;
            case ItemType.Shield:
                if (!myData.myEquip_shield.Contains(num)) {
                    myData.myEquip_shield.Add(num);
                    EventManager.TriggerEvent(MyEvent.QuestUpdate);
                }
                break;
            case ItemType.Amulet:
                if (!myData.myEquip_amulet.Contains(num)) {
                    myData.myEquip_amulet.Add(num);
                    EventManager.TriggerEvent(MyEvent.QuestUpdate);
                }
                break;
            case ItemType.Ring:
                if (!myData.myEquip_ring.Contains(num)) {
                    myData.myEquip_ring.Add(num);
                    EventManager.TriggerEvent(MyEvent.QuestUpdate);
                }
                break;
        }
    }
    /// <summary>
    /// Counts inventory instances whose ItemClass is one of the four equipment classes; instances
    /// of other classes are not counted.
    /// </summary>
    public int ItemQuantity () {
        return Inventory.Inventory.FindAll(items => items.ItemClass == "Weapon").Count + Inventory.Inventory.FindAll(items => items.ItemClass == "Shield").Count + Inventory.Inventory.FindAll(items => items.ItemClass == "Amulet").Count + Inventory.Inventory.FindAll(items => items.ItemClass == "Ring").Count;
    }
    /// <summary>
    /// Sends a copy of the statistics list to PlayFab. Success runs only when the update succeeds,
    /// and errors are ignored.
    /// </summary>
    public void UpdateStatistic (List<StatisticUpdate> statistics, Action Success = null) {
        var request = new UpdatePlayerStatisticsRequest();
        request.Statistics = new List<StatisticUpdate>(statistics);
        PlayFabClientAPI.UpdatePlayerStatistics(request, result => { if (Success != null) Success(); }, (error) => { });
    }
    /// <summary>
    /// Stores the full statistics result. When a "Max Stage" statistic exists, its value is copied
    /// into myData.MaxStage before Success is called.
    /// </summary>
    public void GetStatistic (Action Success = null) {
        PlayFabClientAPI.GetPlayerStatistics(new GetPlayerStatisticsRequest() { },
            (result) => {
                statisticsResult = result;
                if (result.Statistics.Exists(item => item.StatisticName == "Max Stage")) { myData.MaxStage = result.Statistics.Find(item => item.StatisticName == "Max Stage").Value; }
                if (Success != null) Success();
            },
            null);
    }
    /// <summary>
    /// The server's "LastLogIn" value must equal loginvalue. A match runs Correct, and missing data
    /// is only logged. A mismatch or a request error turns the loading overlay off, and a mismatch
    /// also raises LogInDuplicate.
    /// </summary>
    public void CheckCurrentLogIn (Action Correct) {
        PlayFabClientAPI.GetUserData(new GetUserDataRequest() { }, (result) => {
            if (result.Data == null || !result.Data.ContainsKey("LastLogIn")) { Debug.Log("No data"); } else if ((ObscuredString) result.Data["LastLogIn"].Value == loginvalue) {
                if (Correct != null) Correct ();
            } else {
                EventManager.TriggerEvent(MyEvent.LoadingOff);
                EventManager.TriggerEvent(MyEvent.LogInDuplicate);
                Debug.Log("No LastLogIn!!");
            }
        }, (error) => {
            Debug.Log("Got error retrieving user data:");
            Debug.Log(error.GenerateErrorReport());
            EventManager.TriggerEvent(MyEvent.LoadingOff);
        });
    }
    /// <summary>
    /// Each SetData overload copies one saved JSON slice, as produced by Save, into myData.
    /// </summary>
    public void SetData (stageData d) {
        myData.StageNum = d.StageNum;
        myData.AdsBox = d.AdsBox;
        myData.AdsBoxBoss = d.AdsBoxBoss;
        myData.FreeRedgem = d.FreeRedgem;
    }
    /// <summary>
    /// Clears and rebuilds the enchant records, keeping only entries whose instance ID is still in
    /// Inventory and whose enchant is not negative. Inventory must therefore be current before this
    /// runs.
    /// </summary>
    public void SetData (EquipData d) {
        myData.Eq_Weapon = d.Eq_Weapon;
        myData.Eq_Shield = d.Eq_Shield;
        myData.Eq_Amulet = d.Eq_Amulet;
        myData.Eq_Ring = d.Eq_Ring;
        myData.Equip_Enchant.Clear();
        myData.currentEquipment = d.currentEquipment;
        for (int i = 0; i < d.Equip_Enchant.Length; i++) {
            if (isExist(d.Equip_Enchant[i].ID) && d.Equip_Enchant[i].Enchant >= 0) { myData.Equip_Enchant.Add(new ID_Enchant(d.Equip_Enchant[i].ID, d.Equip_Enchant[i].Enchant, d.Equip_Enchant[i].Type, d.Equip_Enchant[i].Num)); }
        }
    }
    /// <summary>
    /// Matches saved materials to MaterialImgs by name and overwrites Value. Saved names with no
    /// match are ignored, and if a name appears twice the later entry wins.
    /// </summary>
    public void SetData (MDJson[] d) {
        for (int i = 0; i < d.Length; i++) {
            for (int j = 0; j < MaterialImgs.Length; j++) {
                if (MaterialImgs[j].Name.Equals(d[i].Name)) { MaterialImgs[j].Value = d[i].Value; }
            }
        }
    }
    /// <summary>
    /// Date fields arrive as strings and are parsed with Convert.ToDateTime. Arrays are replaced
    /// only when present in the slice, so a missing array keeps its current contents.
    /// </summary>
    public void SetData (StatsData d) {
        myData.AtkLv = d.AtkLv;
        myData.HpLv = d.HpLv;
        myData.Red_AtkLv = d.Red_AtkLv;
        myData.Red_HpLv = d.Red_HpLv;
        myData.Gold = d.Gold;
        myData.RedGem = d.RedGem;
        myData.LastConnect = d.LastConnect;
        myData.VIPLv = d.VIPLv;
        myData.Day = d.Day;
        myData.lastDay = Convert.ToDateTime(d.lastDay);
        myData.QuestDay = Convert.ToDateTime(d.QuestDay);
        myData.AdsTime = Convert.ToDateTime(d.AdsTime);
        if (d.quest_data_daily != null) myData.quest_data_daily = Array.ConvertAll(d.quest_data_daily, x => (ObscuredInt) x);
        if (d.PurchaseItem != null) myData.PurchaseItem = Array.ConvertAll(d.PurchaseItem, x => (ObscuredInt) x);
        myData.review = d.review;
        myData.tutorial = d.tutorial;
        myData.SkipAds = d.SkipAds;
    }
    public void SetData (CosData d) {
        myData.isMount = d.isMount;
        myData.Cos_Current_hair = d.Cos_Current_hair;
        myData.Cos_Current_face = d.Cos_Current_face;
        myData.Cos_Current_body = d.Cos_Current_body;
        myData.Cos_Current_Mount = d.Cos_Current_Mount;
        if (d.Cos_hair != null) myData.Cos_hair = Array.ConvertAll(d.Cos_hair, x => (ObscuredBool) x);
        if (d.Cos_face != null) myData.Cos_face = Array.ConvertAll(d.Cos_face, x => (ObscuredBool) x);
        if (d.Cos_body != null) myData.Cos_body = Array.ConvertAll(d.Cos_body, x => (ObscuredBool) x);
        if (d.Cos_Mount != null) myData.Cos_Mount = Array.ConvertAll(d.Cos_Mount, x => (ObscuredBool) x);
    }
    /// <summary>
    /// The level and progress arrays follow the same null rule. The two buff timer arrays are
    /// assigned as they come, without conversion or a null check, and the book lists are copied
    /// into new List&lt;int&gt; instances.
    /// </summary>
    public void SetData (BuffData d) {
        myData.Quest_EnchantNum = d.Quest_EnchantNum;
        myData.Quest_GetEquip = d.Quest_GetEquip;
        myData.Quest_CraftNum = d.Quest_CraftNum;
        myData.Quest_PlayTime = d.Quest_PlayTime;
        myData.Quest_Hunt = d.Quest_Hunt;
        myData.Quest_UsingItem = d.Quest_UsingItem;
        myData.BuffTimerDefault = d.BuffTimerDefault;
        myData.BuffTimer = d.BuffTimer;
        myData.MainResearchLv = d.MainResearchLv;
        myData.playtime_all = d.playtime_all;
        myData.player_dead = d.player_dead;
        myData.player_return = d.player_return;
        if (d.ResearchLevel != null) myData.ResearchLevel = Array.ConvertAll(d.ResearchLevel, x => (ObscuredInt) x);
        if (d.CraftLevel != null) myData.CraftLevel = Array.ConvertAll(d.CraftLevel, x => (ObscuredInt) x);
        if (d.CraftItemNum != null) myData.CraftItemNum = Array.ConvertAll(d.CraftItemNum, x => (ObscuredInt) x);
        if (d.SummonsLv != null) myData.SummonsLv = Array.ConvertAll(d.SummonsLv, x => (ObscuredInt) x);
        if (d.ArtifactsLevel != null) myData.ArtifactsLevel = Array.ConvertAll(d.ArtifactsLevel, x => (ObscuredInt) x);
        if (d.Ad_ArtifactsLevel != null) myData.Ad_ArtifactsLevel = Array.ConvertAll(d.Ad_ArtifactsLevel, x => (ObscuredInt) x);
        if (d.QuestProgress != null) myData.QuestProgress = Array.ConvertAll(d.QuestProgress, x => (ObscuredInt) x);
        if (d.QuestProgressDaily != null) myData.QuestProgressDaily = Array.ConvertAll(d.QuestProgressDaily, x => (ObscuredInt) x);
        if (d.myEquip_weapon != null) myData.myEquip_weapon = new List<int>(d.myEquip_weapon);
        if (d.myEquip_shield != null) myData.myEquip_shield = new List<int>(d.myEquip_shield);
        if (d.myEquip_amulet != null) myData.myEquip_amulet = new List<int>(d.myEquip_amulet);
        if (d.myEquip_ring != null) myData.myEquip_ring = new List<int>(d.myEquip_ring);
    }

    /// <summary>
    /// Returns the rank of item number itemNum in the list for type; an index outside that list
    /// throws.
    /// </summary>
    public ItemRank itemRank (ItemType type, int itemNum) {
        ItemRank output = ItemRank.Normal;
        switch (type) {
            case ItemType.Weapon:
                output = Weapon[itemNum].Rank;
                break;
            case ItemType.Shield:
                output = Shield[itemNum].Rank;
                break;
            case ItemType.Amulet:
                output = Amulet[itemNum].Rank;
                break;
            case ItemType.Ring:
                output = Ring[itemNum].Rank;
                break;
        }
        return output;
    }
    /// <summary>
    /// Strips every square bracket from the object's string form, so "[5]" becomes "5" and "[[a]]"
    /// becomes "a".
    /// </summary>
    public string FunctionResult (object result) {
        string output = result.ToString().Replace("[", string.Empty);
        return output.Replace("]", string.Empty);
    }
    /// <summary>
    /// Forwards a single named integer parameter to Firebase Analytics.
    /// </summary>
    public void LogEvent (string name, string subname, int value) {
        FirebaseAnalytics.LogEvent (name, subname, value);
    }
    /// <summary>
    /// Writes a PlayStream player event with dic as its body. Success is ignored and errors are
    /// only logged.
    /// </summary>
    public void SendEvent (string content, Dictionary < string, object > dic) {
        WriteClientPlayerEventRequest e = new WriteClientPlayerEventRequest() {
            EventName = content,
            Body = dic,
        };
        PlayFabClientAPI.WritePlayerEvent(e, null, (error) => { Debug.Log(error.GenerateErrorReport()); });
    }
    /// <summary>
    /// Inspector context-menu entry that runs the cheat handler as if a memory cheat had been
    /// found.
    /// </summary>
    [ContextMenu("치팅업데이트")]
    void test () {
        OnCheaterDetected("Memory");
    }
    /// <summary>
    /// Stops the music, overwrites myData with the last state saved on the server and raises
    /// CheatDetected. It then appends an App/Type/Time entry to the publisher-data "cheatdata" log,
    /// calls the "AddCheater" CloudScript and writes an event named type plus "_cheating_detected".
    /// Finally it stores the server time under the key type, rechecks the login and reloads the
    /// currency. These requests start without waiting for one another, so their callbacks can
    /// arrive in any order.
    /// </summary>
    public void OnCheaterDetected (string type) {
        StopBGM();
        PlayFabClientAPI.GetUserData(new GetUserDataRequest() { },
            (result) => {
                // Each slice is applied only if its key exists, so a missing slice leaves the
                // current myData values in place.
                if (result.Data.ContainsKey("stagejson")) {
                    stageData s = JsonUtility.FromJson<stageData>(result.Data["stagejson"].Value);
                    SetData(s);
                }
                if (result.Data.ContainsKey("equipjson")) {
                    EquipData e = JsonUtility.FromJson<EquipData>(result.Data["equipjson"].Value);
                    SetData(e);
                }
                if (result.Data.ContainsKey("cosjson")) {
                    CosData c = JsonUtility.FromJson<CosData>(result.Data["cosjson"].Value);
                    SetData(c);
                }
                if (result.Data.ContainsKey("statsjson")) {
                    StatsData d = JsonUtility.FromJson<StatsData>(result.Data["statsjson"].Value);
                    SetData(d);
                }
                if (result.Data.ContainsKey("buffjson")) {
                    BuffData b = JsonUtility.FromJson<BuffData>(result.Data["buffjson"].Value);
                    SetData(b);
                }
                if (result.Data.ContainsKey("materialjson")) {
                    MDJson[] json = JsonHelper.FromJson<MDJson>(result.Data["materialjson"].Value);
                    SetData(json);
                }
                EventManager.TriggerEvent(MyEvent.CheatDetected);
            },
            (error) => { });
        PlayFabClientAPI.GetUserPublisherData(new GetUserDataRequest() { },
            result => {
                // The timestamp comes from PlayFab's server time instead of the device clock.
                PlayFabClientAPI.GetTime(new GetTimeRequest(),
                    result2 => {
                        string t = result2.Time.ToString();
                        // Read-modify-write: an existing log is deserialised and extended,
                        // otherwise a new log with one entry is created. Either way the whole list
                        // is written back under "cheatdata".
                        if (result.Data.ContainsKey("cheatdata")) {
                            cheatdata s = JsonUtility.FromJson<cheatdata>(result.Data["cheatdata"].Value);
                            s.CheatList.Add(new cheatdesc(Application.productName, type, t));
                            string cheatJson = JsonUtility.ToJson(s);
                            var request = new UpdateUserDataRequest() {
                                Data = new Dictionary<string, string>() {
                                    { "cheatdata", cheatJson }
                                }
                            };
                            PlayFabClientAPI.UpdateUserPublisherData(request, null, null);
                        } else {
                            cheatdata d = new cheatdata();
                            d.CheatList.Add(new cheatdesc(Application.productName, type, t));
                            string cheatJson = JsonUtility.ToJson(d);
                            var request = new UpdateUserDataRequest() {
                                Data = new Dictionary<string, string>() {
                                    { "cheatdata", cheatJson }
                                }
                            };
                            PlayFabClientAPI.UpdateUserPublisherData(request, null, null);
                        }
                    },
                    null);
            },
            null);
        ExecuteCloudScriptRequest cloudRequest = new ExecuteCloudScriptRequest() {
            FunctionName = "AddCheater",
            GeneratePlayStreamEvent = true,
        };
        PlayFabClientAPI.ExecuteCloudScript(cloudRequest, (result) => { },
            (error) => { });
        PlayFabClientAPI.WritePlayerEvent(new WriteClientPlayerEventRequest() {
            EventName = type + "_cheating_detected"
        }, null, null);
        // Stores the server time of this detection in publisher data under a key equal to the
        // detection type, such as "Memory" or "Injection".
        PlayFabClientAPI.GetTime(new GetTimeRequest(), (result2) => {
            PlayFabClientAPI.UpdateUserPublisherData(new UpdateUserDataRequest() {
                Data = new Dictionary<string, string>() {
                    {
                        type, result2.Time.ToString ()
                    }
                }
            }, null, null);
        }, (error) => {
            Debug.Log(error.GenerateErrorReport());
        });
        CheckLastLogin();
        CurrencyInit();
    }
    /// <summary>
    /// Shows the loading overlay and refreshes Inventory and Diamond; CurrencyInitResult or
    /// CurrencyFail turns the overlay off.
    /// </summary>
    void CurrencyInit () {
        EventManager.TriggerEvent(MyEvent.LoadingOn);
        PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), CurrencyInitResult, CurrencyFail);
    }
    /// <summary>
    /// Keeps the whole inventory but updates Diamond only when the "DI" currency is present;
    /// otherwise the old balance stays.
    /// </summary>
    public void CurrencyInitResult (GetUserInventoryResult result) {
        EventManager.TriggerEvent(MyEvent.LoadingOff);
        Inventory = result;
        if (result.VirtualCurrency.ContainsKey("DI")) { Diamond = result.VirtualCurrency["DI"]; }
    }
    /// <summary>
    /// Gold and red gems live only in myData and change locally with a sound. They reach the server
    /// only through Save.
    /// </summary>
    public void AddGold (long Value) {
        CoinSound(2);
        myData.Gold += Value;
    }
    public void SubGold (long Value) {
        CoinSound(0);
        myData.Gold -= Value;
    }
    public void AddRedGem (long Value) {
        GemSound();
        myData.RedGem += Value;
    }
    public void SubRedGem (long Value) {
        myData.RedGem -= Value;
        CoinSound(0);
    }
    /// <summary>
    /// Changes the PlayFab diamond balance by Value and sets Diamond to the balance the server
    /// returns. A positive Value adds, a negative one subtracts its absolute value (AddDia(-50)
    /// subtracts 50), and zero only hides the overlay. Successresult runs only on the add path, and
    /// failures go to CurrencyFail.
    /// </summary>
    public void AddDia (long Value, System.Action Successresult = null) {
        EventManager.TriggerEvent (MyEvent.LoadingOn);
        if (Value > 0) {
            AddUserVirtualCurrencyRequest request = new AddUserVirtualCurrencyRequest() {
                Amount = (int) Value,
                    VirtualCurrency = "DI"
            };
            PlayFabClientAPI.AddUserVirtualCurrency(request, (result) => {
                Diamond = result.Balance;
                GemSound();
                if (Successresult != null) Successresult ();
                EventManager.TriggerEvent(MyEvent.LoadingOff);
            }, CurrencyFail, null);
        } else if (Value < 0) {
            SubtractUserVirtualCurrencyRequest request = new SubtractUserVirtualCurrencyRequest() {
                Amount = (int) - Value,
                    VirtualCurrency = "DI"
            };
            PlayFabClientAPI.SubtractUserVirtualCurrency(request, (result) => {
                CoinSound(0);
                Diamond = result.Balance;
                EventManager.TriggerEvent(MyEvent.LoadingOff);
            }, CurrencyFail, null);
        } else {
            EventManager.TriggerEvent(MyEvent.LoadingOff);
        }
    }
    /// <summary>
    /// Checks and charges in one step. With Gold 100, EnoughGold(60) deducts 60 and returns true.
    /// EnoughGold(150) deducts nothing, plays the refusal sound and returns false.
    /// </summary>
    public bool EnoughGold (long value) {
        if (myData.Gold >= value) {
            SubGold(value);
            return true;
        } else {
            CoinSound(1);
            return false;
        }
    }
    /// <summary>
    /// Same check-and-charge rule, applied to red gems.
    /// </summary>
    public bool EnoughRedgem (long value) {
            if (myData.RedGem >= value) {
                SubRedGem(value);
                return true;
            } else {
                CoinSound(1);
                return false;
            }
        }
    /// <summary>
    /// First half of a diamond purchase. It clears any pending purchase and fetches the current
    /// balance from PlayFab. If the balance covers value, it stores resultAction and value and
    /// raises UseOkDia; otherwise it plays the refusal sound. No diamonds are taken here, and
    /// autoloadOff is kept for UseDiamondReward.
    /// </summary>
    public void EnoughDiamond (int value, System.Action resultAction, bool autoloadOff = true) {
        tempAction = null;
        tempDiaPrice = 0;
        tempbool = autoloadOff;
        EventManager.TriggerEvent(MyEvent.LoadingOn);
        PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(),
            (result) => {
                if (result.VirtualCurrency.ContainsKey("DI")) {
                    Diamond = result.VirtualCurrency["DI"];
                    if (Diamond >= value) {
                        tempAction = resultAction;
                        tempDiaPrice = value;
                        EventManager.TriggerEvent(MyEvent.LoadingOff);
                        EventManager.TriggerEvent(MyEvent.UseOkDia);
                    } else {
                        EventManager.TriggerEvent(MyEvent.LoadingOff);
                        CoinSound(1);
                    }
                } else {
                    EventManager.TriggerEvent(MyEvent.LoadingOff);
                }
            },
            CurrencyFail);
    }
    /// <summary>
    /// Second half of a diamond purchase: it subtracts the price stored by EnoughDiamond, updates
    /// Diamond, runs the stored action and raises UseDiaDone. It must follow an EnoughDiamond that
    /// raised UseOkDia, since tempAction is invoked without a check. The overlay is hidden
    /// afterwards only when autoloadOff was true; otherwise that is left to the action.
    /// </summary>
    public void UseDiamondReward () {
        EventManager.TriggerEvent(MyEvent.LoadingOn);
        SubtractUserVirtualCurrencyRequest request = new SubtractUserVirtualCurrencyRequest() {
            Amount = tempDiaPrice,
                VirtualCurrency = "DI"
        };
        PlayFabClientAPI.SubtractUserVirtualCurrency(request, (result2) => {
            CoinSound(0);
            Diamond = result2.Balance;
            tempAction();
            EventManager.TriggerEvent(MyEvent.UseDiaDone);
            if (tempbool) { EventManager.TriggerEvent(MyEvent.LoadingOff); }
        }, CurrencyFail, null);
    }
    /// <summary>
    /// Shared PlayFab error handler for the currency calls. It logs the error and hides the loading
    /// overlay so the UI does not stay blocked.
    /// </summary>
    void CurrencyFail (PlayFabError error) {
        Debug.Log(error.ToString());
        EventManager.TriggerEvent(MyEvent.LoadingOff);
    }
    /// <summary>
    /// Runs the duplicate-login check and raises LogInCorrect when the stored login value matches.
    /// </summary>
    public void CheckLastLogin () {
        CheckCurrentLogIn(() => { EventManager.TriggerEvent(MyEvent.LogInCorrect); });
    }
    /// <summary>
    /// Applies the mixer volumes after Awake has loaded the sound toggles.
    /// </summary>
    void Start () {
        SetVol();
    }
    /// <summary>
    /// Entry point for an injection detection, reported with the type "Injection".
    /// </summary>
    void injectdetect () {
        OnCheaterDetected("Injection");
    }
    void OnEnable () {}
    void OnDisable () {}
    public void AddEquipment (ItemType type, ItemRank minrank, ItemRank maxrank) {}
    public void RemoveEquipment (string ID) {}
    /// <summary>
    /// Enchant bonus for a base value. x is a tenth of value (at least 1) and y is a tenth of en,
    /// both truncated, and the result is x*en + 5*x*y*y. Example: value 25 and en 12 give x 2 and y
    /// 1, so 24 + 10 = 34. Value 5 and en 3 give x 1 and y 0, so the result is 3.
    /// </summary>
    public int EnValue (int value, int en) {
        int x = (int) (0.1f * value);
        int y = (int) (0.1f * en);
        if (x < 1) x = 1;
        return x * en + x * y * y * 5;
    }
    /// <summary>
    /// Amulet enchant bonus: 5% of value, at least 0.5, times en. Example: value 4 gives 0.2,
    /// raised to 0.5, so en 6 gives 3; value 20 gives 1, so en 6 gives 6.
    /// </summary>
    public float EnValueAmulet (int value, int en) {
        float x = 0.05f * value;
        if (x < 0.5f) { x = 0.5f; }
        return x * en;
    }
    /// <summary>
    /// Returns the definition from the list for type; an unknown type returns a fresh empty Item.
    /// </summary>
    public Item itemData (ItemType type, int i) {
        Item item = new Item();
        switch (type) {
            case ItemType.Weapon:
                item = Weapon[i];
                break;
            case ItemType.Shield:
                item = Shield[i];
                break;
            case ItemType.Amulet:
                item = Amulet[i];
                break;
            case ItemType.Ring:
                item = Ring[i];
                break;
        }
        return item;
    }
    /// <summary>
    /// Enchant level of an instance, or 0 when it has no record.
    /// </summary>
    int EnchantValue (string ID) {
        int enchant = 0;
        if (myData.Equip_Enchant.Exists(item => item.ID == ID)) { enchant = myData.Equip_Enchant.Find(item => item.ID == ID).Enchant; }
        return enchant;
    }
    /// <summary>
    /// SetData(EquipData) uses this to drop enchant records for instances that are no longer owned.
    /// </summary>
    public bool isExist (string ID) {
        return Inventory.Inventory.Exists(item => item.ItemInstanceId == ID);
    }
    /// <summary>
    /// Builds display info from the catalog alone. The item number is every digit of ItemID joined
    /// together, so an ID like "W12" gives 12, and it indexes the list for the item's class.
    /// ItemClass must match an ItemType name and CustomData must hold a numeric Value, or the
    /// parses throw.
    /// </summary>
    public InvenInfo CatalItem (string ItemID) {
        InvenInfo info = new InvenInfo();
        CatalogItem item = CurrentCatalog.Find(_item => _item.ItemId == ItemID);
        info.Type = (ItemType) System.Enum.Parse(typeof(ItemType), item.ItemClass);
        CustomData itemData = JsonUtility.FromJson<CustomData>(item.CustomData);
        info.Value = int.Parse(itemData.Value);
        int number = int.Parse(Regex.Replace(ItemID, @"\D", string.Empty));
        info.itemNumber = number;
        info.Name = item.DisplayName;
        switch (info.Type) {
            case ItemType.Weapon:
                info.Image = Weapon[number].Image;
                info.Rank = Weapon[number].Rank;
                break;
            case ItemType.Shield:
                info.Image = Shield[number].Image;
                info.Rank = Shield[number].Rank;
                break;
            case ItemType.Amulet:
                info.Image = Amulet[number].Image;
                info.Rank = Amulet[number].Rank;
                break;
            case ItemType.Ring:
                info.Image = Ring[number].Image;
                info.Rank = Ring[number].Rank;
                break;
        }
        return info;
    }
    /// <summary>
    /// Looks up the localized name with a key made of the lowercase type name and the number, such
    /// as "ring" + 3.
    /// </summary>
    public string EquipName (ItemType type, int Num) {
        if (LM == null) { LM = LocalizeManager.Instance; }
        string name = string.Empty;
        switch (type) {
            case ItemType.Weapon:
                name = LM.translate("weapon" + Num);
                break;
            case ItemType.Shield:
                name = LM.translate("shield" + Num);
                break;
            case ItemType.Amulet:
                name = LM.translate("amulet" + Num);
                break;
            case ItemType.Ring:
                name = LM.translate("ring" + Num);
                break;
        }
        return name;
    }
    /// <summary>
    /// Unknown types fall through to the weapon list through the default label.
    /// </summary>
    public Sprite EquipImage (ItemType type, int Num) {
        switch (type) {
            default:
            case ItemType.Weapon:
                return Weapon[Num].Image;
            case ItemType.Shield:
                return Shield[Num].Image;
            case ItemType.Amulet:
                return Amulet[Num].Image;
            case ItemType.Ring:
                return Ring[Num].Image;
        }
    }
    /// <summary>
    /// Colour of the item's rank from Item_Rank_Color, so every rank value must be below its six
    /// entries.
    /// </summary>
    public Color EquipRankColor (ItemType type, int Num) {
        switch (type) {
            default:
            case ItemType.Weapon:
                return Item_Rank_Color[(int) Weapon[Num].Rank];
            case ItemType.Shield:
                return Item_Rank_Color[(int) Shield[Num].Rank];
            case ItemType.Amulet:
                return Item_Rank_Color[(int) Amulet[Num].Rank];
            case ItemType.Ring:
                return Item_Rank_Color[(int) Ring[Num].Rank];
        }
    }
    /// <summary>
    /// Number of distinct item numbers collected across the four book lists.
    /// </summary>
    public ObscuredInt total_eqbook_num () {
        int i = 0;
        i += myData.myEquip_weapon.Count;
        i += myData.myEquip_shield.Count;
        i += myData.myEquip_amulet.Count;
        i += myData.myEquip_ring.Count;
        return i;
    }
    /// <summary>
    /// Number of item definitions across the four lists, which is the total the book can reach.
    /// </summary>
    public ObscuredInt total_eq_num () {
        int i = 0;
        i += Weapon.Count;
        i += Shield.Count;
        i += Amulet.Count;
        i += Ring.Count;
        return i;
    }
    /// <summary>
    /// Builds full info for an owned instance. It finds the instance in Inventory and its catalog
    /// entry by ItemId, takes the type from ItemClass and the value from the catalog CustomData.
    /// The item number comes from the digits of ItemId and the enchant level from Equip_Enchant.
    /// The instance must exist in both Inventory and CurrentCatalog, since the entries found are
    /// used without checks.
    /// </summary>
    public InvenInfo invenItem (string ID) {
        InvenInfo info = new InvenInfo();
        ItemInstance item = Inventory.Inventory.Find(_item => _item.ItemInstanceId == ID);
        CatalogItem Catalitem = CurrentCatalog.Find(_item => _item.ItemId == item.ItemId);
        ItemType type = (ItemType) System.Enum.Parse(typeof(ItemType), item.ItemClass);
        info.Type = type;
        CustomData itemData = JsonUtility.FromJson<CustomData>(Catalitem.CustomData);
        info.Value = int.Parse(itemData.Value);
        int number = int.Parse(Regex.Replace(item.ItemId, @"\D", string.Empty));
        info.itemNumber = number;
        info.Name = item.DisplayName;
        info.EnchantValue = EnchantValue(ID);
        switch (type) {
            case ItemType.Weapon:
                info.Image = Weapon[number].Image;
                info.Rank = Weapon[number].Rank;
                break;
            case ItemType.Shield:
                info.Image = Shield[number].Image;
                info.Rank = Shield[number].Rank;
                break;
            case ItemType.Amulet:
                info.Image = Amulet[number].Image;
                info.Rank = Amulet[number].Rank;
                break;
            case ItemType.Ring:
                info.Image = Ring[number].Image;
                info.Rank = Ring[number].Rank;
                break;
        }
        info.instanceID = ID;
        return info;
    }
    /// <summary>
    /// Picks a random item number of the type whose rank lies between minrank and maxrank
    /// inclusive, redrawing until one fits. The loop exits only on such a pick, so the list must
    /// contain at least one item in that range.
    /// </summary>
    int RandomItem (ItemType type, ItemRank minrank, ItemRank maxrank) {
        int num = 0;
        int min = (int) minrank;
        int max = (int) maxrank;
        int pick = 0;
        int rank = 0;
        switch (type) {
            case ItemType.Weapon:
                pick = UnityEngine.Random.Range(0, Weapon.Count);
                rank = (int) Weapon[pick].Rank;
                while (rank < min || rank > max) {
                    pick = UnityEngine.Random.Range(0, Weapon.Count);
                    rank = (int) Weapon[pick].Rank;
                }
                num = pick;
                break;
            case ItemType.Shield:
                pick = UnityEngine.Random.Range(0, Shield.Count);
                rank = (int) Shield[pick].Rank;
                while (rank < min || rank > max) {
                    pick = UnityEngine.Random.Range(0, Shield.Count);
                    rank = (int) Shield[pick].Rank;
                }
                num = pick;
                break;
            case ItemType.Amulet:
                pick = UnityEngine.Random.Range(0, Amulet.Count);
                rank = (int) Amulet[pick].Rank;
                while (rank < min || rank > max) {
                    pick = UnityEngine.Random.Range(0, Amulet.Count);
                    rank = (int) Amulet[pick].Rank;
                }
                num = pick;
                break;
            case ItemType.Ring:
                pick = UnityEngine.Random.Range(0, Ring.Count);
                rank = (int) Ring[pick].Rank;
                while (rank < min || rank > max) {
                    pick = UnityEngine.Random.Range(0, Ring.Count);
                    rank = (int) Ring[pick].Rank;
                }
                num = pick;
                break;
        }
        return num;
    }
    public void ClapSound () {
        FXAudios.PlayOneShot(audio_clap, 0.5f);
    }
    public void PickSound () {
        FXAudios.PlayOneShot(pickitem, 0.5f);
    }
    public void CraftSound () {
        FXAudios.PlayOneShot(craftitem, 1f);
    }
    public void DiaSound () {
        FXAudios.PlayOneShot(audio_dia, 1f);
    }
    public void GemSound () {
        FXAudios.PlayOneShot(audio_gem, 1f);
    }
    /// <summary>
    /// i selects a clip from Coins; the index meanings are given on that field.
    /// </summary>
    public void CoinSound (int i) {
        FXAudios.PlayOneShot(Coins[i], 1f);
    }
    public void PopSound () {
        FXAudios.PlayOneShot(pop, 1f);
    }
    public void HitSound () {
        FXAudios.PlayOneShot(monhit, 1f);
    }
    public void CriSound () {
        FXAudios.PlayOneShot(crihit, 0.5f);
    }
    public void AttackedSound () {
        FXAudios.PlayOneShot(myhit, 1f);
    }
    public void MonDeadSound () {
        FXAudios.PlayOneShot(deadhit, 0.8f);
    }
    public void DrinkSound () {
        FXAudios.PlayOneShot(drink, 1f);
    }
    public void BuffSound () {
        FXAudios.PlayOneShot(buff, 1f);
    }
    public void BuffSound2 () {
        FXAudios.PlayOneShot(buff2, 1f);
    }
    public void ChargeSound () {
        FXAudios.PlayOneShot(Charge, 1f);
    }
    /// <summary>
    /// Plays a random clip from the pool. Integer Random.Range excludes its upper bound, so every
    /// drawn index is valid when the array is non-empty.
    /// </summary>
    public void Hurt_Mon_Sound () {
        FXAudios.PlayOneShot(Hurt_mon[UnityEngine.Random.Range(0, Hurt_mon.Length)], 1f);
    }
    public void Hurt_Man_Sound () {
        FXAudios.PlayOneShot(Hurt_man[UnityEngine.Random.Range(0, Hurt_man.Length)], 1f);
    }
    /// <summary>
    /// Sub-stage 10 and above draws from the boss tracks at full volume, and lower sub-stages draw
    /// from the normal tracks at 0.7.
    /// </summary>
    [ContextMenu("랜덤브금")]
    public void RandomBGM () {
        if (myData.SubStageNum >= 10) {
            BGMAudios.clip = BGM_Boss[UnityEngine.Random.Range(0, BGM_Boss.Length)];
            BGMAudios.volume = 1f;
        } else {
            BGMAudios.clip = BGMs[UnityEngine.Random.Range(0, BGMs.Length)];
            BGMAudios.volume = 0.7f;
        }
        BGMAudios.Play();
    }
    /// <summary>
    /// Switches to the fever track. Only for groups that are switched on, it lowers effects to -5
    /// dB and raises music to +5 dB, so muted groups stay at -80. NormalMixer returns the enabled
    /// groups to 0 dB.
    /// </summary>
    public void FeverBGM () {
        BGMAudios.volume = 1;
        BGMAudios.clip = BGM_Fever;
        BGMAudios.Play();
        if (myData.FxOn) {
            Mixer.SetFloat("fxvol", -5f);
        }
        if (myData.BgmOn) {
            Mixer.SetFloat("bgmvol", 5f);
        }
    }
    public void NormalMixer () {
        if (myData.FxOn) {
            Mixer.SetFloat("fxvol", 0f);
        }
        if (myData.BgmOn) {
            Mixer.SetFloat("bgmvol", 0f);
        }
    }
    public void StopBGM () {
        BGMAudios.Stop();
    }
    /// <summary>
    /// Applies the two toggles (0 dB on, -80 dB off) and resets master to 0 dB, which also cancels
    /// TempMute. It then saves the toggles to ObscuredPrefs for the next Awake.
    /// </summary>
    public void SetVol () {
        if (myData.FxOn) {
            Mixer.SetFloat("fxvol", 0f);
        } else {
            Mixer.SetFloat("fxvol", -80f);
        }
        if (myData.BgmOn) {
            Mixer.SetFloat("bgmvol", 0f);
        } else {
            Mixer.SetFloat("bgmvol", -80f);
        }
        Mixer.SetFloat("mastervol", 0f);
        ObscuredPrefs.SetBool("bgmon", myData.BgmOn);
        ObscuredPrefs.SetBool("fxon", myData.FxOn);
    }
    /// <summary>
    /// Mutes or restores only the master group and leaves the per-group toggles untouched.
    /// </summary>
    public void TempMute (bool mute) {
        if (!mute) {
            Mixer.SetFloat("mastervol", 0f);
        } else { Mixer.SetFloat("mastervol", -80f); }
    }
    /// <summary>
    /// Picks one of nine map types, changing every 20 stages. StageNum 45 gives 45/20 = 2, and 185
    /// gives 9, which wraps to 0.
    /// </summary>
    public int MapType () {
        return (int) (myData.StageNum / 20) % 9;
    }
    /// <summary>
    /// Raises an instance's enchant by one and counts it for quests; an instance with no record
    /// gets one at level 1. Afterwards the equipment snapshot is rebuilt and the whole save is
    /// uploaded.
    /// </summary>
    public void AddEnchant (string ID) {
        myData.Quest_EnchantNum += 1;
        if (myData.Equip_Enchant.Exists(item => item.ID == ID)) {
            ID_Enchant record = myData.Equip_Enchant.Find(item => item.ID == ID);
            record.Enchant += 1;
        } else {
            InvenInfo info = invenItem(ID);
            myData.Equip_Enchant.Add(new ID_Enchant(ID, 1, info.Type, info.itemNumber));
        }
        SetCurrentEquipment();
        Save();
    }
    /// <summary>
    /// Stores the PlayFab server time under "LastConnect" in user data; errors are ignored.
    /// </summary>
    public void SaveLastConnect () {
        string key = "LastConnect";
        PlayFabClientAPI.GetTime(new GetTimeRequest(),
            (result2) => {
                string value = result2.Time.ToString();
                var request = new UpdateUserDataRequest() {
                    Data = new Dictionary<string, string>() {
                        { key, value }
                    }
                };
                PlayFabClientAPI.UpdateUserData(request,
                    (result) => {
                        Debug.Log("Successfully updated Last Connect");
                    },
                    (error) => {});
            },
            (error) => {});
    }
    /// <summary>
    /// Reports offline time as 3-minute periods between the saved "LastConnect" and the current
    /// server time, capped at 100. Example: 20 minutes gives 6, and 400 minutes gives 133, capped
    /// to 100; a saved time in the future also gives 100. r is not called when no time is saved,
    /// but after any successful read the new time is stored.
    /// </summary>
    public void LoadLastConnect (System.Action < int > r) {
        DateTime currentTime;
        PlayFabClientAPI.GetTime(new GetTimeRequest(),
            result2 => {
                currentTime = result2.Time;
                PlayFabClientAPI.GetUserData(new GetUserDataRequest() { },
                    (result) => {
                        if (result.Data == null || !result.Data.ContainsKey("LastConnect")) { Debug.Log("No data"); } else {
                            DateTime old = System.DateTime.Parse(result.Data["LastConnect"].Value);
                            TimeSpan diffResult = currentTime - old;
                            // The cast binds to TotalMinutes before the division, so partial
                            // minutes are dropped first.
                            int periods = (int) diffResult.TotalMinutes / 3;
                            if (periods < 0 || periods > 100) { periods = 100; }
                            r(periods);
                        }
                        SaveLastConnect();
                    },
                    (error) => {
                        Debug.Log("Got error retrieving user data:");
                        Debug.Log(error.GenerateErrorReport());
                    });
            },
            (error) => {});
    }
    /// <summary>
    /// Uploads the whole save as six JSON values in one public user-data update, using the same
    /// keys that OnCheaterDetected reads back. r runs only after the server confirms, and errors
    /// are only logged.
    /// </summary>
    public void Save (System.Action r = null) {
        string st = JsonUtility.ToJson(new stageData(myData));
        string et = JsonUtility.ToJson(new EquipData(myData));
        string s = JsonUtility.ToJson(new StatsData(myData));
        string b = JsonUtility.ToJson(new BuffData(myData));
        string c = JsonUtility.ToJson(new CosData(myData));
        List<MDJson> materials = new List<MDJson>();
        for (int i = 0; i < MaterialImgs.Length; i++) {
            materials.Add(new MDJson(MaterialImgs[i]));
        }
        string json = JsonHelper.ToJson<MDJson>(materials.ToArray());
        var request = new UpdateUserDataRequest() {
            Permission = UserDataPermission.Public,
            Data = new Dictionary<string, string>() {
                { "stagejson", st },
                { "cosjson", c },
                { "equipjson", et },
                { "statsjson", s },
                { "buffjson", b },
                { "materialjson", json }
            }
        };
        PlayFabClientAPI.UpdateUserData(request,
            (result) => {
                if (r != null) r ();
                Debug.Log("Successfully updated user data");
            },
            (error) => {
                Debug.Log(error.GenerateErrorReport());
            });
    }
    /// <summary>
    /// Short form for large currency amounts; the formatting is done by ChangeMoney.
    /// </summary>
    public static string ToKMB (long num) {
        return ChangeMoney(num);
    }
    /// <summary>
    /// One suffix per group of three digits dropped; index 0 means no suffix.
    /// </summary>
    static string[] unit = { string.Empty, "A", "B", "C", "D", "E", "F", "G", "H" };
    /// <summary>
    /// Formats a positive amount with letter suffixes. Digits are trimmed three at a time until at
    /// most six remain, with i counting the trims. Four to six remaining digits are shown as
    /// thousands with the next suffix, fewer digits as they are. Examples: 999 gives "999", 12345
    /// gives "12.3A", 123456 gives "123A", and 1234567890 trims twice to 1234 with i 2, giving
    /// "1.23C". Zero or a negative amount gives "0".
    /// </summary>
    public static string ChangeMoney (long gold) {
        if (gold <= 0) return "0";
        string mon = gold.ToString();
        if (unit.Length < 1) { unit = new string[] { string.Empty, "A", "B", "C", "D", "E", "F", "G", "H"}; Debug.Log("재설정"); }
        int i = 0;
        int money;
        while (true) {
            if (mon.Length > 6) { mon = mon.Remove(mon.Length - 3); } else {
                money = int.Parse(mon);
                break;
            }
            i++;
        }
        if (gold == 0) return "0";
        if (i >= 0) {
            switch (mon.Length) {
                case 4:
                    return string.Format("{0:#.##}{1}", money * 0.001f, unit[i + 1]);
                case 5:
                    return string.Format("{0:#.#}{1}", money * 0.001f, unit[i + 1]);
                case 6:
                    return string.Format("{0:#}{1}", money * 0.001f, unit[i + 1]);
                default:
                    return string.Format("{0:#.##}{1}", money, unit[i]);
            }
        } else {
            return mon;
        }
    }
    /// <summary>
    /// Sets the six rank colours in order: white, green and yellow, then the custom blue, purple
    /// and orange for indices 3 to 5.
    /// </summary>
    void SetColor () {
        Item_Rank_Color = new Color[6];
        Color Unique = new Color32(167, 0, 255, 255);
        Color Legendary = new Color32(255, 140, 0, 255);
        Color Epic = new Color32(30, 144, 255, 255);
        Item_Rank_Color[0] = Color.white;
        Item_Rank_Color[1] = Color.green;
        Item_Rank_Color[2] = Color.yellow;
        Item_Rank_Color[3] = Epic;
        Item_Rank_Color[4] = Unique;
        Item_Rank_Color[5] = Legendary;
    }

    /// <summary>
    /// AddItem and MinusItem grow or shrink the definition list chosen by N (0 weapon, 1 shield, 2
    /// amulet, 3 ring), and other values do nothing. MinusItem removes the last entry only when the
    /// list is not empty.
    /// </summary>
    public void AddItem (int N) {
        if (N == 0) {
            Weapon.Add(new Item());
        } else if (N == 1) {
            Shield.Add(new Item());
        } else if (N == 2) {
            Amulet.Add(new Item());
        } else if (N == 3) {
            Ring.Add(new Item());
        }
    }
    public void MinusItem (int N) {
        if (N == 0) {
            if (Weapon.Count > 0) {
                Weapon.RemoveAt(Weapon.Count - 1);
            }
        } else if (N == 1) {
            if (Shield.Count > 0) {
                Shield.RemoveAt(Shield.Count - 1);
            }
        } else if (N == 2) {
            if (Amulet.Count > 0) {
                Amulet.RemoveAt(Amulet.Count - 1);
            }
        } else if (N == 3) {
            if (Ring.Count > 0) {
                Ring.RemoveAt(Ring.Count - 1);
            }
        }
    }
    /// <summary>
    /// Publisher-data cheat log, serialised with JsonUtility under "cheatdata"; OnCheaterDetected
    /// appends to CheatList.
    /// </summary>
    [System.Serializable]
    public class cheatdata {
        public List<cheatdesc> CheatList = new List<cheatdesc>();
    }
    [System.Serializable]
    public class cheatdesc { // JSON 으로 변환 가능한 class 들을 나타냅니다.
        public string App;
        public string Type;
        public string Time;
        /// <summary>
        /// App is the product name, Type the detection type and Time the server time string.
        /// </summary>
        public cheatdesc (string app, string type, string time) {
            App = app;
            Type = type;
            Time = time;
        }
    }
}

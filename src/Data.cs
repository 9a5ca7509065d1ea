/*
 * Holds the game's saved player state in Data and copies parts of it into plain snapshot classes.
 * Data keeps most values in CodeStage anti-cheat obscured types. CosData takes the cosmetic fields
 * and BuffData takes the progress, quest, equipment-list and buff fields. Each snapshot unwraps
 * the obscured values into ordinary ints and bools, copying arrays and lists element by element.
 * CurrentEquipment is a separate holder for the four equipped items, each paired with its enchant
 * level. A Data instance must have all its arrays and lists set before either snapshot is built.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CosData
{
    public int Cos_Current_hair;
    public int Cos_Current_face;
    public int Cos_Current_body;
    public int Cos_Current_Mount;
    public bool[] Cos_hair;
    public bool[] Cos_face;
    public bool[] Cos_body;
    public bool[] Cos_Mount;
    public bool isMount;
    /// <summary>
    /// Scalars convert from their obscured types as they are assigned. Array.ConvertAll builds new
    /// arrays of the same length, so later changes to Data do not reach the snapshot. A null Cos_
    /// array in Data makes ConvertAll throw ArgumentNullException.
    /// </summary>
    public CosData(Data d)
    {
        isMount = d.isMount;
        Cos_Current_hair = d.Cos_Current_hair;
        Cos_Current_face = d.Cos_Current_face;
        Cos_Current_body = d.Cos_Current_body;
        Cos_Current_Mount = d.Cos_Current_Mount;
        Cos_hair = Array.ConvertAll(d.Cos_hair, x => (bool)x);
        Cos_face = Array.ConvertAll(d.Cos_face, x => (bool)x);
        Cos_body = Array.ConvertAll(d.Cos_body, x => (bool)x);
        Cos_Mount = Array.ConvertAll(d.Cos_Mount, x => (bool)x);
    }
}
[Serializable]
public class BuffData
{
    public float[] BuffTimerDefault;
    public float[] BuffTimer;
    public int[] CraftLevel;
    public int[] CraftItemNum;
    public int[] ResearchLevel;
    public int MainResearchLv;
    public int[] SummonsLv;
    public int[] ArtifactsLevel;
    public int[] Ad_ArtifactsLevel;
    public List<int> myEquip_weapon = new List<int>();
    public List<int> myEquip_shield = new List<int>();
    public List<int> myEquip_amulet = new List<int>();
    public List<int> myEquip_ring = new List<int>();
    public int[] QuestProgress;
    public int[] QuestProgressDaily;
    public int Quest_EnchantNum;
    public int Quest_GetEquip;
    public int Quest_CraftNum;
    public int Quest_PlayTime;
    public int Quest_Hunt;
    public int Quest_UsingItem;
    public int playtime_all;
    public int player_dead;
    public int player_return;
    public BuffData(Data d)
    {
        // The two float arrays are assigned by reference, not converted, so the snapshot and Data
        // share them. A later change to a buff timer through either object shows up in the other,
        // unlike the converted int arrays below.
        BuffTimerDefault = d.BuffTimerDefault;
        BuffTimer = d.BuffTimer;
        MainResearchLv = d.MainResearchLv;
        SummonsLv = Array.ConvertAll(d.SummonsLv, x => (int)x);
        ResearchLevel = Array.ConvertAll(d.ResearchLevel, x => (int)x);
        CraftLevel = Array.ConvertAll(d.CraftLevel, x => (int)x);
        CraftItemNum = Array.ConvertAll(d.CraftItemNum, x => (int)x);
        ArtifactsLevel = Array.ConvertAll(d.ArtifactsLevel, x => (int)x);
        Ad_ArtifactsLevel = Array.ConvertAll(d.Ad_ArtifactsLevel, x => (int)x);
        QuestProgress = Array.ConvertAll(d.QuestProgress, x => (int)x);
        QuestProgressDaily = Array.ConvertAll(d.QuestProgressDaily, x => (int)x);
        Quest_EnchantNum = d.Quest_EnchantNum;
        Quest_GetEquip = d.Quest_GetEquip;
        Quest_CraftNum = d.Quest_CraftNum;
        Quest_PlayTime = d.Quest_PlayTime;
        Quest_Hunt = d.Quest_Hunt;
        Quest_UsingItem = d.Quest_UsingItem;
        // Passing the source to the List constructor copies its elements, so the snapshot lists
        // are independent of Data's. A null source list throws instead of giving an empty list.
        myEquip_weapon = new List<int>(d.myEquip_weapon);
        myEquip_shield = new List<int>(d.myEquip_shield);
        myEquip_amulet = new List<int>(d.myEquip_amulet);
        myEquip_ring = new List<int>(d.myEquip_ring);
        playtime_all = d.playtime_all;
        player_dead = d.player_dead;
        player_return = d.player_return;
    }
}


[Serializable]
public class CurrentEquipment
{
    public int Weapon;
    public int WeaponEnchant;
    public int Shield;
    public int ShieldEnchant;
    public int Amulet;
    public int AmuletEnchant;
    public int Ring;
    public int RingEnchant;
    /// <summary>
    /// The parameters alternate between item and enchant in the order weapon, shield, amulet, ring.
    /// Every parameter is an int, so swapping two arguments still compiles without error. For
    /// example, passing 3, 2, 0, 0, 0, 0, 0, 0 gives Weapon 3 with WeaponEnchant 2 and leaves every
    /// other slot at 0.
    /// </summary>
    public CurrentEquipment(int W, int We, int S, int Se, int A, int Ae, int R, int Re)
    {
        Weapon = W;
        WeaponEnchant = We;
        Shield = S;
        ShieldEnchant = Se;
        Amulet = A;
        AmuletEnchant = Ae;
        Ring = R;
        RingEnchant = Re;
    }
}







/// <summary>
/// Obscured fields keep their values encoded in memory and decode them when read. The plain fields,
/// such as review, tutorial, the DateTimes, the float timer arrays and the sound flags, are stored
/// as ordinary values.
/// </summary>
[Serializable]
public class Data 
{
    [Header("스테이지")]
    public ObscuredInt MaxStage;
    public ObscuredLong StageNum;
    public ObscuredLong SubStageNum;
    public ObscuredBool AdsBox;
    public ObscuredBool AdsBoxBoss;
    public ObscuredBool FreeRedgem;
    [Header("업그레이드")]
    public ObscuredInt AtkLv;
    public ObscuredInt HpLv;
    public ObscuredInt Red_AtkLv;
    public ObscuredInt Red_HpLv;
    public ObscuredInt VIPLv;

    public ObscuredInt Day;
    public DateTime lastDay;
    public DateTime QuestDay;

    public DateTime AdsTime;


    public ObscuredInt[] quest_data_daily;
    public ObscuredInt[] PurchaseItem;
    public bool review;
    public ObscuredBool SkipAds;
    public int tutorial;

    [Header("자원")]
    public ObscuredLong Gold;
    public ObscuredLong RedGem;
    public ObscuredInt playtime_all;
    public ObscuredInt player_dead;
    public ObscuredInt player_return;
    public ObscuredString LastConnect;

    [Header("장착된 장비")]
    public ObscuredString Eq_Weapon;
    public ObscuredString Eq_Shield;
    public ObscuredString Eq_Amulet;
    public ObscuredString Eq_Ring;
    /// <summary>
    /// Neither snapshot class copies currentEquipment or Equip_Enchant, so they exist only on Data.
    /// </summary>
    public CurrentEquipment currentEquipment;
    [Header("인벤토리")]
    public List<ID_Enchant> Equip_Enchant = new List<ID_Enchant>();
    public ObscuredInt Cos_Current_hair;
    public ObscuredInt Cos_Current_face;
    public ObscuredInt Cos_Current_body;
    public ObscuredInt Cos_Current_Mount;
    public ObscuredBool[] Cos_hair;
    public ObscuredBool[] Cos_face;
    public ObscuredBool[] Cos_body;
    public ObscuredBool[] Cos_Mount;
    public ObscuredBool isMount;
    /// <summary>
    /// These four lists are the ones BuffData copies into its own separate lists.
    /// </summary>
    public List<int> myEquip_weapon = new List<int>();       // 보유무기,방어구
    public List<int> myEquip_shield = new List<int>();
    public List<int> myEquip_amulet = new List<int>();
    public List<int> myEquip_ring = new List<int>();
    public ObscuredInt[] ArtifactsLevel;       // 유물 레벨
    public ObscuredInt[] Ad_ArtifactsLevel;       // 광고 유물 레벨
    public ObscuredInt[] SummonsLv;           // 소환 레벨
    public ObscuredInt MainResearchLv;
    public ObscuredInt[] ResearchLevel;
    public ObscuredInt[] CraftLevel;          // 아이템 건축 레벨
    public ObscuredInt[] CraftItemNum;        // 아이템 보유개수
    public ObscuredInt[] QuestProgress;       // 퀘스트 진척도
    public ObscuredInt[] QuestProgressDaily;       // 퀘스트 진척도
    public ObscuredInt Quest_EnchantNum;       // 업그레이드 횟수
    public ObscuredInt Quest_GetEquip;       // 획득 장비 수
    public ObscuredInt Quest_CraftNum;       // 제작 횟수
    public ObscuredInt Quest_PlayTime;       // 현재 진행 시간
    public ObscuredInt Quest_Hunt;       // 잡은 마물 수
    public ObscuredInt Quest_UsingItem;       // 아이템 사용 수
    // 유물 소환 관련
    public float[] BuffTimerDefault;       // 초기화 시간 담는 배열
    /// <summary>
    /// BuffTimer is paired with BuffTimerDefault. BuffData shares both arrays by reference, so they
    /// are not copied when a snapshot is built.
    /// </summary>
    public float[] BuffTimer;                 // 유물 버프 타이머
    public bool FxOn;         // 효과음 온오프
    public bool BgmOn;        // 배경음 온오프
}

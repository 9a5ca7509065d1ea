/*
 * Serializable snapshots of player data for saving. stageData, EquipData and StatsData each copy
 * fields from a Data object in their constructors, converting ObscuredInt values to plain ints and
 * some values to strings. GrantResult and CustomData hold item grant and custom value fields, and
 * MDJson is the plain form of MaterialData.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Security.Cryptography;
using System.Linq;
using System;
using BackEnd;
using LitJson;

#region Cloud script and catalog data
[System.Serializable]
public class GrantResult
{
    public string ItemId;
    public string ItemInstanceId;
    public string ItemClass;
    public string DisplayName;
}
[System.Serializable]
public class CustomData
{
    public string Value;
}
#endregion
[System.Serializable]
public class stageData
{
    public long StageNum;
    public bool AdsBox;
    public bool AdsBoxBoss;
    public bool FreeRedgem;
    public stageData(Data d)
    {
        StageNum = d.StageNum;
        AdsBox = d.AdsBox;
        AdsBoxBoss = d.AdsBoxBoss;
        FreeRedgem = d.FreeRedgem;
    }
}
[System.Serializable]
public class MaterialData
{
    public string Name;
    public ObscuredInt Value;
    public Sprite Image;
    public ObscuredInt NeedValue;
}


/// <summary>
/// Only the Name and Value of a MaterialData are copied; the sprite and NeedValue are left out.
/// </summary>
[System.Serializable]
public class MDJson
{
    public string Name;
    public int Value;
    public MDJson(MaterialData d)
    {
        Name = d.Name;
        // d.Value is an ObscuredInt, and assigning it to an int uses its implicit conversion.
        Value = d.Value;
    }
}


[System.Serializable]
public class EquipData
{
    public string Eq_Weapon;
    public string Eq_Shield;
    public string Eq_Amulet;
    public string Eq_Ring;
    public ID_Enchant_Save[] Equip_Enchant;
    public CurrentEquipment currentEquipment;
    public EquipData(Data d)
    {
        Eq_Weapon = d.Eq_Weapon;
        Eq_Shield = d.Eq_Shield;
        Eq_Amulet = d.Eq_Amulet;
        Eq_Ring = d.Eq_Ring;
        // Each ID_Enchant becomes an ID_Enchant_Save, so the saved array holds plain ints, and an
        // empty collection yields an empty array.
        Equip_Enchant = Array.ConvertAll(
            d.Equip_Enchant.ToArray(),
            new Converter<ID_Enchant, ID_Enchant_Save>(
                delegate (ID_Enchant x)
                {
                    return new ID_Enchant_Save(x.ID, x.Enchant, x.Type, x.Num);
                }
            )
        );
        currentEquipment = d.currentEquipment;
    }
}
[System.Serializable]
public class StatsData
{
    public int AtkLv;
    public int HpLv;
    public long Gold;
    public long RedGem;
    public int Red_AtkLv;
    public int Red_HpLv;
    public int VIPLv;
    public string LastConnect;
    public int Day;
    public string lastDay;
    public string QuestDay;
    public string AdsTime;
    public int[] quest_data_daily;
    public int[] PurchaseItem;
    public bool review;
    public int tutorial;
    public bool SkipAds;

    public StatsData(Data d)
    {
        AtkLv = d.AtkLv;
        HpLv = d.HpLv;
        Gold = d.Gold;
        Red_AtkLv = d.Red_AtkLv;
        Red_HpLv = d.Red_HpLv;
        RedGem = d.RedGem;
        LastConnect = d.LastConnect;
        VIPLv = d.VIPLv;
        Day = d.Day;
        // These three values are stored as text through ToString, so reading them back needs a
        // matching parse.
        lastDay = d.lastDay.ToString();
        QuestDay = d.QuestDay.ToString();
        AdsTime = d.AdsTime.ToString();
        // ObscuredInt converts implicitly to int, so the delegate just returns x, and the result
        // is a plain int array of the same length.
        quest_data_daily = Array.ConvertAll(
            d.quest_data_daily,
            new Converter<ObscuredInt, int>(
                delegate (ObscuredInt x)
                {
                    return x;
                }
            )
        );
        review = d.review; //리뷰보기
        tutorial = d.tutorial; //현재 튜토리얼
        SkipAds = d.SkipAds; //광고 보지않기권
        PurchaseItem = Array.ConvertAll(
            d.PurchaseItem,
            new Converter<ObscuredInt, int>(
                delegate (ObscuredInt x)
                {
                    return x;
                }
            )
        );

    }
}

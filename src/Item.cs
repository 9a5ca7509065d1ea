/*
 * Serializable data holders for equipment. They cover an owned piece with an instance id, item
 * number and enchant level, and a sprite-based item description. They also include two enchant
 * records, one in anti-cheat form and one in plain-int form.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class Equipment
{
    public string instanceID;
    public int itemNumber;
    public int EnchantValue = 0;
    public Equipment(int itemNum, string ID)
    {
        instanceID = ID;
        itemNumber = itemNum;
    }
    public Equipment()
    {

    }
}
[System.Serializable]
public class Item
{
    public Sprite Image;
    public string Name;
    public ItemRank Rank;
    public int Value;

    public Item(Sprite image)
    {
        this.Image = image;
    }
    public Item()
    {
    }
}

[System.Serializable]
public class ID_Enchant
{
    public string ID;
    public ObscuredInt Enchant; //강화수치;
    public ItemType Type;
    public ObscuredInt Num;
    public ID_Enchant(string id, int value, ItemType type, int num)
    {
        ID = id;
        Enchant = value;
        Type = type;
        Num = num;

    }
}

/// <summary>
/// Mirrors ID_Enchant with plain ints; EquipData builds these from ID_Enchant values for
/// serialization.
/// </summary>
[System.Serializable]
public class ID_Enchant_Save
{
    public string ID;
    public int Enchant; //강화수치;
    public ItemType Type;
    public int Num;
    public ID_Enchant_Save(string id, int value, ItemType type, int num)
    {
        ID = id;
        Enchant = value;
        Type = type;
        Num = num;

    }
}

using UnityEngine;

/// <summary>
/// One inventory item as the bag shows it: the owned instance (id, item number, enchant) with the
/// catalog's class, value and name and the item's sprite and rank.
/// </summary>
[System.Serializable]
public class InvenInfo : Equipment
{
    public ItemType Type;
    public int Value;
    public string Name;
    public Sprite Image;
    public ItemRank Rank;
}

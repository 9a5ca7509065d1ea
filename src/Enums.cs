/// <summary>
/// Equipment classes. Each name must equal the ItemClass of that gear in the server catalog.
/// </summary>
public enum ItemType { Weapon, Shield, Amulet, Ring }

/// <summary>
/// Equipment ranks in the order of GameManager.Item_Rank_Color.
/// </summary>
public enum ItemRank { Normal, Magic, Rare, Epic, Unique, Legendary }

/// <summary>
/// Potions (0-4) and scrolls (5-7); the index of CraftLevel, CraftItemNum and the buff timers.
/// </summary>
public enum CraftType { Heal, Atk, Def, MoveSpeed, AtkSpeed, Fire, Poison, Ice }

public enum Cos_Type { Hair, Face, Body, Mount }

public enum Cos_Buy_Type { Buy, Equip, Equipped, Lock }

public enum RankType { Top, Cum, Self, Friend }

public enum LoginType { NONE, GAMECENTER, FACEBOOK, GOOGLEPLAY, GUEST }

/// <summary>
/// Daily quest slots, the index of quest_data_daily and QuestProgressDaily: returns, items used,
/// enchants, equipment gained, videos watched.
/// </summary>
public enum quest_type { Return, UseItem, Enchant, Equip, Video }

/// <summary>
/// Event names of the EventManager.
/// </summary>
public enum MyEvent
{
    AdsReward,
    ArtiUpdate,
    BagUpdate,
    BuffOver,
    CheatDetected,
    CoolTimeOver,
    CosUpate,
    CraftUpdate,
    DayOver,
    EquipUpdate,
    LoadingOff,
    LoadingOn,
    LogInCorrect,
    LogInDuplicate,
    MailUpdate,
    MaterialUpdate,
    MountUpdate,
    NewStage,
    NewStageStart,
    PlayerBorn,
    PlayerDead,
    QuestUpdate,
    ResearchUpdate,
    ShowGift,
    SummonUpdate,
    UseDiaDone,
    UseItem,
    UseOkDia
}

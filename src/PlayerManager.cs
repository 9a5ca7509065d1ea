using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using EZObjectPools;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// Sprites of one mount.
/// </summary>
[Serializable]
public class MountSprite
{
    public Sprite Image1;
}

/// <summary>
/// The hero: stats computed from the save data, the stage battle, the quick bar's buffs and
/// cooldowns, costumes and mount, play time and the server's day. Percent tables are whole
/// percents per level unless noted.
/// </summary>
public class PlayerManager : MonoBehaviour
{
    [Header("Costume sprites (set by the scene)")]
    public Sprite[] Cos_Hair;       // 38, by Cos_Current_hair
    public Sprite[] Cos_Face;       // 10, by Cos_Current_face
    public Sprite[] Cos_Body;       // 23, by Cos_Current_body
    public Sprite[] Cos_Leg;        // 23, both legs by Cos_Current_body
    public MountSprite[] Mounts;    // 18, by Cos_Current_Mount

    [Header("Hero renderers (set by the scene)")]
    public SpriteRenderer HairRenderer;
    public SpriteRenderer FaceRenderer;
    public SpriteRenderer BodyRenderer;
    public SpriteRenderer Leg1Renderer;
    public SpriteRenderer Leg2Renderer;
    public SpriteRenderer MountRenderer;    // its object is shown only while mounted

    [Header("State")]
    public bool isDead;
    public bool isFever;
    public bool isWait;
    public bool isStopGame;
    public bool AtkUp;
    public bool DefUp;
    public bool MoveSpeedUp;
    public bool AtkSpeedUp;
    public long CurrentHP;

    [Header("Caps")]
    public int EquipLimit = 50;     // bag size
    public int ArtiMaxLv = 20;
    public int ArtiMaxLv2 = 50;
    public int SummonMaxLv = 20;

    [Header("Tables")]
    // Artifacts: 0 attack, 1 HP, 2 defence, 3 critical chance, 4 critical damage, 5 move speed,
    // 6 attack speed, 7 double craft chance, 8 buff duration (s), 9 attack, 10 HP.
    public int[] ArtiPer = { 5, 5, 5, 1, 10, 2, 2, 1, 1, 10, 10 };
    // Advanced artifacts: 0 attack, 1 HP, 2 return reward, 3 defence, 4 critical damage,
    // 5 critical chance, 6 attack speed, 7 sell price, 8 cooldown reduction (s).
    public int[] Ad_ArtiPer = { 10, 10, 5, 10, 20, 1, 3, 5, 1 };
    // Pets: attack, move speed, HP, attack speed.
    public int[] SummonPer = { 10, 5, 10, 5 };
    // Research in Tap_Laboratory's order: HP, defence, gold, material, double craft (%), flat defence.
    public float[] Researchper = { 5f, 3f, 10f, 5f, 0.5f, 10f };
    public int MainResearchper = 2;         // buff seconds per main laboratory level
    public float healPer = 0.5f;            // heal percent per level, on top of 10%
    public int atkbuffPer = 2;              // attack percent per level of the attack potion
    public int defbuffPer = 2;              // defence percent per level of the defence potion
    // Owned costumes and mounts: HP percent.
    public int[] HairEffect = { 0, 1, 1, 5, 25, 12, 12, 12, 7, 7, 7, 7, 10, 10, 17, 22, 25, 30, 2, 5, 12, 22, 15, 30, 15, 15, 30, 25, 20, 25, 25, 20, 10, 5, 17, 14, 12, 30 };
    public int[] FaceEffect = { 0, 1, 2, 1, 1, 1, 5, 10, 5, 15 };
    public int[] BodyEffect = { 0, 1, 1, 1, 15, 6, 6, 6, 3, 3, 3, 3, 5, 5, 10, 12, 15, 2, 2, 2, 2, 5, 10 };
    public int[] MountEffect = { 15, 3, 3, 5, 10, 8, 10, 10, 15, 3, 12, 5, 15, 5, 20, 25, 30, 40 };
    // The mount ridden: move speed percent.
    public int[] MountEffectEq = { 30, 10, 10, 15, 25, 15, 20, 25, 30, 10, 20, 15, 25, 15, 30, 35, 40, 50 };
    // Max stage that unlocks each mount.
    public int[] MountLock = { 0, 0, 0, 10, 0, 20, 30, 0, 0, 0, 50, 0, 80, 0, 100, 150, 200, 300 };

    [Header("Battle (pools set by the scene)")]
    public EZObjectPool HudPool;            // damage numbers
    public EZObjectPool MaterialPool;       // material pickups
    public SpriteRenderer MonsterRenderer;  // shown while a monster stands
    public long MonHP;
    public long MonMaxHP;
    public float[] BuffRemain = new float[5];   // seconds left of each potion's buff, by CraftType
    public float CoolTimeBase = 60f;        // quick bar cooldown (s)
    public float BuffTimeBase = 30f;        // potion buff time (s)
    public float WalkTime = 1f;             // walk to the next monster at 100% move speed (s)
    public float ClearTime = 3f;            // the clear popup's moment before the next stage (s)
    public float DeadTime = 5f;             // UIManager's death fade (s)
    public float MaterialChance = 0.2f;     // material pickup per kill, plus the material research percent
    public float GiftChance = 0.03f;        // free gift button per kill

    // Server time at syncTime (engine real time); the device clock stands in until it answers.
    static DateTime serverTime;
    static float syncTime;
    static bool timeAsked;

    GetCoin coin;
    UIManager UM;
    float walk;
    float atkTime;
    float monAtkTime;
    float playSec;
    DateTime shownDay;

    GameManager GM;
    Data myData;

    void Awake()
    {
        GM = GameManager.Instance;
        myData = GM.myData;
        // A new save starts at stage 1.
        if (myData.StageNum == 0) myData.StageNum = 1;
    }

    void Start()
    {
        coin = FindObjectOfType<GetCoin>();
        UM = FindObjectOfType<UIManager>();
        CurrentHP = MaxHP();
        NextMonster();
        ShowCos();
        MountUpdate();
        GM.RandomBGM();
        // Gold for the time away: the count LoadLastConnect reports (one per 3 minutes) x one monster's gold.
        GM.LoadLastConnect(n => GM.AddGold(n * baseMonCoin()));
    }

    void Update()
    {
        CountPlayTime();
        CountBuffs();
        if (today != shownDay)
        {
            shownDay = today;
            CheckDay();
        }
        if (isStopGame || isDead || isWait) return;
        Fight();
    }

    /// <summary>
    /// Monster HP at a stage: 25 x (1 + 2 + ... + stage), the boss three times as much.
    /// </summary>
    public long MonsterHP(long stage, bool boss)
    {
        long hp = 25 * stage * (stage + 1) / 2;
        return boss ? hp * 3 : hp;
    }

    /// <summary>
    /// Monster attack at a stage: 100 + 5 x stage x (stage - 1), the boss 10% more; the first
    /// shield's defence is 100.
    /// </summary>
    public long MonsterAtk(long stage, bool boss)
    {
        long atk = 100 + 5 * stage * (stage - 1);
        return boss ? atk + atk / 10 : atk;
    }

    public bool isBoss { get { return myData.SubStageNum >= 10; } }

    /// <summary>
    /// Damage of one strike of the hero before a critical.
    /// </summary>
    public long HeroAtk()
    {
        return (long)(MyAtk0() * TotalAtkPer()) + atkbufftotal();
    }

    public long HeroDef()
    {
        return (long)(ArmorOrigin() * TotalDefPer()) + defbufftotal();
    }

    /// <summary>
    /// The hero walks to the next monster (WalkTime at 100% move speed), then both strike: the hero
    /// every 1 / totalAtkSpeed s from the first moment, the monster each second after it.
    /// </summary>
    void Fight()
    {
        if (walk > 0f)
        {
            walk -= Time.deltaTime * totalMoveSpeed();
            if (walk <= 0f) Spawn();
            return;
        }
        atkTime -= Time.deltaTime;
        if (atkTime <= 0f)
        {
            atkTime += 1f / totalAtkSpeed();
            HeroStrike();
        }
        if (MonHP <= 0)
        {
            Kill();
            return;
        }
        monAtkTime -= Time.deltaTime;
        if (monAtkTime <= 0f)
        {
            monAtkTime += 1f;
            MonsterStrike();
        }
    }

    void NextMonster()
    {
        MonHP = 0;
        walk = WalkTime;
        MonsterRenderer.gameObject.SetActive(false);
    }

    void Spawn()
    {
        MonMaxHP = MonsterHP(myData.StageNum, isBoss);
        MonHP = MonMaxHP;
        atkTime = 0f;
        monAtkTime = 1f;
        MonsterRenderer.gameObject.SetActive(true);
        if (isBoss) GM.RandomBGM();
    }

    void HeroStrike()
    {
        long dmg = HeroAtk();
        bool cri = UnityEngine.Random.value < CriticalValue();
        if (cri)
        {
            dmg = dmg * CriticalDmgValue() / 10000;
            GM.CriSound();
        }
        else
        {
            GM.HitSound();
        }
        HitMonster(dmg, cri ? Color.yellow : Color.white);
    }

    void HitMonster(long dmg, Color color)
    {
        MonHP -= dmg;
        ShowHud(MonsterRenderer.transform.position, dmg, color);
    }

    void MonsterStrike()
    {
        long dmg = Math.Max(1, MonsterAtk(myData.StageNum, isBoss) - HeroDef());
        CurrentHP -= dmg;
        GM.AttackedSound();
        ShowHud(transform.position, dmg, Color.red);
        if (CurrentHP <= 0) Dead();
    }

    void ShowHud(Vector3 pos, long value, Color color)
    {
        GameObject g;
        if (!HudPool.TryGetNextObject(pos, Quaternion.identity, out g)) return;
        TextMeshPro label = g.GetComponent<Hud>().label;
        label.text = GameManager.ToKMB(value);
        label.color = color;
    }

    /// <summary>
    /// A monster down: the hunt count, coins (the boss's five times), maybe a material and the free
    /// gift button, then the next sub-stage or, after the boss, the next stage.
    /// </summary>
    void Kill()
    {
        bool boss = isBoss;
        Vector3 pos = MonsterRenderer.transform.position;
        MonsterRenderer.gameObject.SetActive(false);
        myData.Quest_Hunt += 1;
        GM.MonDeadSound();
        GM.Hurt_Mon_Sound();
        long gold = (long)(baseMonCoin() * (1f + gold_research() * 0.01f));
        coin.GenCoin(pos, boss ? 10 : 3, boss ? gold * 5 : gold);
        if (UnityEngine.Random.value < MaterialChance + mat_research() * 0.01f)
        {
            GameObject g;
            if (MaterialPool.TryGetNextObject(pos, Quaternion.identity, out g))
            {
                // Any material but the bottles, which the store sells.
                g.GetComponent<AlchemyMaterials>().Init(UnityEngine.Random.Range(1, GM.MaterialImgs.Length));
            }
        }
        if (UnityEngine.Random.value < GiftChance) EventManager.TriggerEvent(MyEvent.ShowGift);
        if (boss)
        {
            StartCoroutine(StageClear());
        }
        else
        {
            myData.SubStageNum += 1;
            NextMonster();
        }
    }

    /// <summary>
    /// The boss is down: the record and the statistics now, the next stage after the clear popup's
    /// moment (UIManager hides the stage label on NewStage and shows it when the stage changes).
    /// </summary>
    IEnumerator StageClear()
    {
        isWait = true;
        long next = myData.StageNum + 1;
        if (myData.MaxStage < next) myData.MaxStage = (int)next;
        GM.UpdateStatistic(new List<StatisticUpdate>
        {
            new StatisticUpdate { StatisticName = "Max Stage", Value = myData.MaxStage },
            new StatisticUpdate { StatisticName = "Cumulative Stage", Value = 1 }
        });
        EventManager.TriggerEvent(MyEvent.NewStage);
        yield return new WaitForSeconds(ClearTime);
        myData.StageNum = next;
        myData.SubStageNum = 0;
        CurrentHP = MaxHP();
        NextMonster();
        isWait = false;
        EventManager.TriggerEvent(MyEvent.NewStageStart);
        EventManager.TriggerEvent(MyEvent.PlayerBorn);
        GM.RandomBGM();
        // Every fifth stage offers the free red gems.
        if (next % 5 == 0) UM.ShowRedGemBtn();
        GM.Save();
    }

    void Dead()
    {
        CurrentHP = 0;
        isDead = true;
        myData.player_dead += 1;
        GM.Hurt_Man_Sound();
        EventManager.TriggerEvent(MyEvent.PlayerDead);
        StartCoroutine(Rebirth());
    }

    /// <summary>
    /// After UIManager's death fade, the hero starts the same stage again from its first monster.
    /// </summary>
    IEnumerator Rebirth()
    {
        yield return new WaitForSeconds(DeadTime);
        myData.SubStageNum = 0;
        CurrentHP = MaxHP();
        NextMonster();
        isDead = false;
        EventManager.TriggerEvent(MyEvent.PlayerBorn);
        GM.RandomBGM();
    }

    /// <summary>
    /// Uses one potion or scroll of that CraftType when there is one and its cooldown is over (a
    /// scroll only while a monster stands).
    /// The cooldown is CoolTimeBase less the main laboratory level and the cooldown artifact (s);
    /// a buff lasts BuffTimeBase plus MainResearchper per main laboratory level and the buff artifact (s).
    /// </summary>
    public void UseItem(int type)
    {
        if (myData.CraftItemNum[type] <= 0 || myData.BuffTimer[type] > 0f || (type > (int)CraftType.AtkSpeed && MonHP <= 0)) return;
        myData.CraftItemNum[type] -= 1;
        float cool = Mathf.Max(0.5f, CoolTimeBase - myData.MainResearchLv - Ad_ArtiStats(8));
        myData.BuffTimerDefault[type] = cool;
        myData.BuffTimer[type] = cool;

        CraftType t = (CraftType)type;
        if (t == CraftType.Heal)
        {
            long max = MaxHP();
            CurrentHP = Math.Min(max, CurrentHP + HealPoint1() + (long)(max * (10f + healPer * myData.CraftLevel[type]) * 0.01f));
            GM.DrinkSound();
        }
        else if (t <= CraftType.AtkSpeed)
        {
            BuffRemain[type] = BuffTimeBase + myData.MainResearchLv * MainResearchper + ArtiStats(8);
            SetBuff(t, true);
            GM.BuffSound();
        }
        else
        {
            HitMonster(MagicDmg1(t) + (long)(HeroAtk() * magicPer(t)), Color.green);
            GM.BuffSound2();
        }

        myData.Quest_UsingItem += 1;
        myData.quest_data_daily[(int)quest_type.UseItem]++;
        EventManager.TriggerEvent(MyEvent.QuestUpdate);
        EventManager.TriggerEvent(MyEvent.CraftUpdate);
        EventManager.TriggerEvent(MyEvent.UseItem);
    }

    void SetBuff(CraftType t, bool on)
    {
        switch (t)
        {
            case CraftType.Atk: AtkUp = on; break;
            case CraftType.Def: DefUp = on; break;
            case CraftType.MoveSpeed: MoveSpeedUp = on; break;
            case CraftType.AtkSpeed: AtkSpeedUp = on; break;
        }
    }

    void CountBuffs()
    {
        float[] cool = myData.BuffTimer;
        for (int i = 0; i < cool.Length; i++)
        {
            if (cool[i] <= 0f) continue;
            cool[i] -= Time.deltaTime;
            if (cool[i] <= 0f)
            {
                cool[i] = 0f;
                EventManager.TriggerEvent(MyEvent.CoolTimeOver);
            }
        }
        for (int i = 0; i < BuffRemain.Length; i++)
        {
            if (BuffRemain[i] <= 0f) continue;
            BuffRemain[i] -= Time.deltaTime;
            if (BuffRemain[i] <= 0f)
            {
                BuffRemain[i] = 0f;
                SetBuff((CraftType)i, false);
                EventManager.TriggerEvent(MyEvent.BuffOver);
            }
        }
    }

    void CountPlayTime()
    {
        playSec += Time.deltaTime;
        while (playSec >= 1f)
        {
            playSec -= 1f;
            myData.Quest_PlayTime += 1;
            myData.playtime_all += 1;
        }
    }

    static DateTime Now
    {
        get
        {
            if (!timeAsked) SyncTime();
            if (serverTime == default(DateTime)) return DateTime.UtcNow;
            return serverTime.AddSeconds(Time.realtimeSinceStartup - syncTime);
        }
    }

    static void SyncTime(Action done = null)
    {
        timeAsked = true;
        PlayFabClientAPI.GetTime(new GetTimeRequest(), result =>
        {
            serverTime = result.Time;
            syncTime = Time.realtimeSinceStartup;
            if (done != null) done();
        }, error => { timeAsked = false; });
    }

    /// <summary>
    /// The server's date.
    /// </summary>
    public DateTime today { get { return Now.Date; } }

    /// <summary>
    /// Seconds until the server's next day.
    /// </summary>
    public float remainNext
    {
        get
        {
            DateTime now = Now;
            return (float)(now.Date.AddDays(1) - now).TotalSeconds;
        }
    }

    /// <summary>
    /// Seconds until myData.AdsTime; negative once an ad may be watched.
    /// </summary>
    public float remainNextAds { get { return (float)(myData.AdsTime - Now).TotalSeconds; } }

    /// <summary>
    /// Asks the server's time again; today and the countdowns follow it. On a new day the daily
    /// quests start over and DayOver fires.
    /// </summary>
    public void CheckDay()
    {
        SyncTime(() =>
        {
            if (myData.QuestDay == today) return;
            for (int i = 0; i < myData.quest_data_daily.Length; i++) myData.quest_data_daily[i] = 0;
            for (int i = 0; i < myData.QuestProgressDaily.Length; i++) myData.QuestProgressDaily[i] = 0;
            myData.QuestDay = today;
            EventManager.TriggerEvent(MyEvent.DayOver);
        });
    }

    public long UpgradeCost(int lv)
    {
        return 20 + 10L * lv + (long)lv * lv / 10;
    }

    public long RedUpgradeCost(int lv)
    {
        return 10 + 5L * lv;
    }

    public long MyAtk(int lv)
    {
        return 10 + 5L * lv;
    }

    public long MyHP2(int lv)
    {
        return 100 + 25L * lv;
    }

    public long RedMyAtk(int lv)
    {
        return 20L * lv;
    }

    public long RedMyHP(int lv)
    {
        return 100L * lv;
    }

    /// <summary>
    /// One more HP level; the hero gains the HP the level adds.
    /// </summary>
    public void UpgradeHP()
    {
        long before = MaxHP();
        myData.HpLv += 1;
        CurrentHP += MaxHP() - before;
    }

    public void RedUpgradeHP()
    {
        long before = MaxHP();
        myData.Red_HpLv += 1;
        CurrentHP += MaxHP() - before;
    }

    public long MyAtk0()
    {
        return MyAtk(myData.AtkLv) + RedMyAtk(myData.Red_AtkLv);
    }

    public long MyHP0()
    {
        return MyHP2(myData.HpLv) + RedMyHP(myData.Red_HpLv);
    }

    public long MaxHP()
    {
        return (long)(MyHP0() * TotalHPPer());
    }

    /// <summary>
    /// The equipped item with that instance id, or null when the bag does not hold it.
    /// </summary>
    InvenInfo Equipped(string ID)
    {
        if (string.IsNullOrEmpty(ID) || GM.Inventory == null || GM.Inventory.Inventory == null || !GM.isExist(ID))
        {
            return null;
        }
        return GM.invenItem(ID);
    }

    /// <summary>
    /// Value of an equipped weapon, shield or ring with its enchant.
    /// </summary>
    int EquipValue(string ID)
    {
        InvenInfo info = Equipped(ID);
        if (info == null) return 0;
        return info.Value + GM.EnValue(info.Value, info.EnchantValue);
    }

    /// <summary>
    /// The shield's defence with its enchant, plus the flat defence research.
    /// </summary>
    public long ArmorOrigin()
    {
        return EquipValue(myData.Eq_Shield) + Def_Research2();
    }

    public float TotalAtkPer()
    {
        int per = EquipValue(myData.Eq_Weapon) + ArtiStats(0) + ArtiStats(9) + Ad_ArtiStats(0) + SummonStats(0, 0);
        return 1f + per * 0.01f;
    }

    public float TotalHPPer()
    {
        float per = Hp_Research() + ArtiStats(1) + ArtiStats(10) + Ad_ArtiStats(1) + SummonStats(2, 0) + CostumeHP();
        return 1f + per * 0.01f;
    }

    public float TotalDefPer()
    {
        float per = Def_Research() + ArtiStats(2) + Ad_ArtiStats(3);
        return 1f + per * 0.01f;
    }

    /// <summary>
    /// HP percent of every owned costume and mount.
    /// </summary>
    int CostumeHP()
    {
        int per = 0;
        for (int i = 0; i < HairEffect.Length && i < myData.Cos_hair.Length; i++) if (myData.Cos_hair[i]) per += HairEffect[i];
        for (int i = 0; i < FaceEffect.Length && i < myData.Cos_face.Length; i++) if (myData.Cos_face[i]) per += FaceEffect[i];
        for (int i = 0; i < BodyEffect.Length && i < myData.Cos_body.Length; i++) if (myData.Cos_body[i]) per += BodyEffect[i];
        for (int i = 0; i < MountEffect.Length && i < myData.Cos_Mount.Length; i++) if (myData.Cos_Mount[i]) per += MountEffect[i];
        return per;
    }

    /// <summary>
    /// Critical chance 0..1: the amulet's value is in tenths of a percent.
    /// </summary>
    public float CriticalValue()
    {
        float per = 0f;
        InvenInfo amulet = Equipped(myData.Eq_Amulet);
        if (amulet != null)
        {
            per += (amulet.Value + GM.EnValueAmulet(amulet.Value, amulet.EnchantValue)) * 0.001f;
        }
        per += (ArtiStats(3) + Ad_ArtiStats(5)) * 0.01f;
        return Mathf.Clamp01(per);
    }

    /// <summary>
    /// Critical damage in hundredths of a percent: 150% base plus the ring's percent.
    /// </summary>
    public int CriticalDmgValue()
    {
        return 15000 + (EquipValue(myData.Eq_Ring) + ArtiStats(4) + Ad_ArtiStats(4)) * 100;
    }

    public float totalMoveSpeed()
    {
        int per = SummonStats(1, 0) + ArtiStats(5);
        if (myData.isMount) per += MountEffectEq[myData.Cos_Current_Mount];
        if (MoveSpeedUp) per += speedBonus(myData.CraftLevel[(int)CraftType.MoveSpeed]);
        return 1f + per * 0.01f;
    }

    public float totalAtkSpeed()
    {
        int per = SummonStats(3, 0) + ArtiStats(6) + Ad_ArtiStats(6);
        if (AtkSpeedUp) per += speedBonus(myData.CraftLevel[(int)CraftType.AtkSpeed]);
        return 1f + per * 0.01f;
    }

    public long atkbufftotal()
    {
        if (!AtkUp) return 0;
        return (long)(AtkBuff1() + MyAtk0() * atkbuffPer * myData.CraftLevel[(int)CraftType.Atk] * 0.01f);
    }

    public long defbufftotal()
    {
        if (!DefUp) return 0;
        return (long)(DefBuff1() + ArmorOrigin() * defbuffPer * myData.CraftLevel[(int)CraftType.Def] * 0.01f);
    }

    public float Hp_Research() { return myData.ResearchLevel[0] * Researchper[0]; }
    public float Def_Research() { return myData.ResearchLevel[1] * Researchper[1]; }
    public float gold_research() { return myData.ResearchLevel[2] * Researchper[2]; }
    public float mat_research() { return myData.ResearchLevel[3] * Researchper[3]; }
    public float double_research() { return myData.ResearchLevel[4] * Researchper[4]; }
    public int Def_Research2() { return (int)(myData.ResearchLevel[5] * Researchper[5]); }

    public int ArtiStats(int i)
    {
        return myData.ArtifactsLevel[i] * ArtiPer[i];
    }

    public int Ad_ArtiStats(int i)
    {
        return myData.Ad_ArtifactsLevel[i] * Ad_ArtiPer[i];
    }

    public int SummonStats(int i, int add)
    {
        return (myData.SummonsLv[i] + add) * SummonPer[i];
    }

    /// <summary>
    /// Flat HP of the heal potion; it also heals 10% + healPer per level of the hero's HP.
    /// </summary>
    public long HealPoint1() { return 100L * (myData.CraftLevel[(int)CraftType.Heal] + 1); }
    public long HealPoint2() { return 100L; }
    public float AtkBuff1() { return 20f * (myData.CraftLevel[(int)CraftType.Atk] + 1); }
    public float AtkBuff2() { return 20f; }
    public float DefBuff1() { return 10f * (myData.CraftLevel[(int)CraftType.Def] + 1); }
    public float DefBuff2() { return 10f; }

    /// <summary>
    /// Move or attack speed percent of a speed potion at that level.
    /// </summary>
    public int speedBonus(int level)
    {
        return 20 + level;
    }

    long magicBase(CraftType type)
    {
        switch (type)
        {
            case CraftType.Fire: return 200;
            case CraftType.Poison: return 300;
            case CraftType.Ice: return 500;
        }
        return 0;
    }

    /// <summary>
    /// Flat damage of a scroll; it also deals magicPer of the hero's attack.
    /// </summary>
    public long MagicDmg1(CraftType type) { return magicBase(type) * (myData.CraftLevel[(int)type] + 1); }
    public long MagicDmg2(CraftType type) { return magicBase(type); }

    public float magicPer(CraftType type)
    {
        float b = 0f;
        switch (type)
        {
            case CraftType.Fire: b = 1f; break;
            case CraftType.Poison: b = 1.5f; break;
            case CraftType.Ice: b = 2f; break;
        }
        return b + 0.02f * myData.CraftLevel[(int)type];
    }

    /// <summary>
    /// Enchant chance 0..1: 90% at rank 0 and +0, less 5% per rank and 3.5% per enchant, at least 5%.
    /// </summary>
    public float EnchantPer(int rank, int en)
    {
        return Mathf.Max(0.05f, 0.9f - 0.05f * rank - 0.035f * en);
    }

    /// <summary>
    /// Red gems for one enchant try.
    /// </summary>
    public long EnchantCost(int rank, int en)
    {
        return 100L * (rank + 1) * (en + 1);
    }

    /// <summary>
    /// Red gems for disassembling an item of that tier (rank + 1).
    /// </summary>
    public long DiassembleReward(int tier)
    {
        return 50L * tier * tier;
    }

    /// <summary>
    /// Gold of one monster at the current stage: 20 at stage 1.
    /// </summary>
    public long baseMonCoin()
    {
        return 10L * (myData.StageNum + 1);
    }

    /// <summary>
    /// One more of that material, and a second one with the material research chance.
    /// </summary>
    public void AddMaterial(int type)
    {
        int n = 1;
        if (UnityEngine.Random.value * 100f < mat_research()) n++;
        GM.MaterialImgs[type].Value += n;
        GM.PickSound();
        EventManager.TriggerEvent(MyEvent.MaterialUpdate);
    }

    /// <summary>
    /// Back to stage 1 with gold and the gold upgrades reset, for a reward in red gems.
    /// </summary>
    public void Return(long reward)
    {
        myData.StageNum = 1;
        myData.SubStageNum = 0;
        myData.Gold = 0;
        myData.AtkLv = 0;
        myData.HpLv = 0;
        myData.player_return += 1;
        myData.quest_data_daily[(int)quest_type.Return]++;
        GM.AddRedGem(reward);
        isDead = false;
        CurrentHP = MaxHP();
        NextMonster();
        EventManager.TriggerEvent(MyEvent.QuestUpdate);
        EventManager.TriggerEvent(MyEvent.NewStageStart);
        EventManager.TriggerEvent(MyEvent.PlayerBorn);
        GM.Save();
    }

    /// <summary>
    /// Puts the saved costume on the hero.
    /// </summary>
    public void ShowCos()
    {
        HairRenderer.sprite = Cos_Hair[myData.Cos_Current_hair];
        FaceRenderer.sprite = Cos_Face[myData.Cos_Current_face];
        BodyRenderer.sprite = Cos_Body[myData.Cos_Current_body];
        Leg1Renderer.sprite = Cos_Leg[myData.Cos_Current_body];
        Leg2Renderer.sprite = Cos_Leg[myData.Cos_Current_body];
    }

    /// <summary>
    /// Shows the saved mount under the hero, or none when not mounted.
    /// </summary>
    public void MountUpdate()
    {
        MountRenderer.gameObject.SetActive(myData.isMount);
        if (myData.isMount)
        {
            MountRenderer.sprite = Mounts[myData.Cos_Current_Mount].Image1;
        }
    }

    /// <summary>
    /// Brings MaxStage up to the current stage so the mount locks are current.
    /// </summary>
    public void MountStageCheck()
    {
        if (myData.MaxStage < myData.StageNum)
        {
            myData.MaxStage = (int)myData.StageNum;
        }
    }
}

/*
 * Builds the main scene's hierarchy in code and wires its buttons to the game scripts. BuildMain
 * runs the builders in a fixed order. BuildHero makes the PlayerManager, and BuildScreen takes it
 * so the eight quick-bar slots can call UseItem. BuildTabs, BuildMenuPopups and the coin pool then
 * fill or read fields of the UIManager that BuildScreen returns. Tab panels are created as roots
 * and reparented under their selector, while sprite tables and similar arrays are only sized here
 * and left empty. Loop counters are copied to a local before each lambda so every button keeps its
 * own index.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public static partial class Scenes
{
    /// <summary>
    /// Main: the hero (PlayerManager, created first since the others read it in their Awake), the
    /// screen (UIManager with its bars and popups), the tab bar over the tab panels, the menu
    /// popups, the tutorial, the coin and pickup pools, and the status and effect objects.
    /// </summary>
    static void BuildMain()
    {
        var pm = BuildHero();
        // BuildScreen fills ui.goldicon, which the coin pool reads below. Store, called from
        // BuildTabs, writes the DiaToGoldLabel fields into the same ui.
        var ui = BuildScreen(pm);
        BuildTabs(ui);
        BuildMenuPopups(ui);

        var tuto = Add<TutorialManager>("Tutorial", null);
        tuto.TutoObj = Go("TutoObj", tuto.gameObject);
        tuto.tutodesc = Txt("tutodesc", tuto.TutoObj);
        Btn("Next", tuto.TutoObj, tuto.NextTuto);
        // The eight arrow slots are only sized here; nothing in this builder fills them.
        tuto.Arrows = new GameObject[8];

        var coin = Add<GetCoin>("GetCoin", null);
        // Thirty CoinMove objects are pooled under GetCoin, and their target is the gold icon from
        // the top bar.
        coin.pool = Pool<CoinMove>("Coin", coin.gameObject, 30);
        coin.Target = ui.goldicon;

        Add<DeviceStatus>("DeviceStatus", null);
        var fps = Add<ShowFPS>("ShowFPS", null);
        // Fps is added to the ShowFPS object itself and handed to it.
        fps.fps = fps.gameObject.AddComponent<Fps>();

        var back = Add<RandomSprites>("Background", null);
        back.Images = new Sprite[4];
        // Six tile renderers, with four sprite slots that are left empty here.
        back.Sprites = Many<SpriteRenderer>("tile", 6, back.gameObject);
    }

    /// <summary>A pool of n objects made from an inactive template carrying T.</summary>
    static EZObjectPools.EZObjectPool Pool<T>(string name, GameObject parent, int n) where T : Component
    {
        // The pool object is named after the template plus Pool; for example, Coin gives CoinPool,
        // which holds the Coin template.
        var pool = Add<EZObjectPools.EZObjectPool>(name + "Pool", parent);
        // The template is created inactive under the pool, so the template itself does not run.
        pool.Template = Add<T>(name, pool.gameObject, false).gameObject;
        pool.PoolSize = n;
        return pool;
    }

    static PlayerManager BuildHero()
    {
        var pm = Add<PlayerManager>("PlayerManager", null);
        // These sizes match the costume panel's counts: 38 hair, 10 face, 23 body and 18 mounts.
        // Legs use the body count of 23.
        pm.Cos_Hair = new Sprite[38];
        pm.Cos_Face = new Sprite[10];
        pm.Cos_Body = new Sprite[23];
        pm.Cos_Leg = new Sprite[23];
        pm.Mounts = new MountSprite[18];
        var hero = Add<SpriteAni>("Hero", pm.gameObject);
        Kids(pm, hero.gameObject, "HairRenderer", "FaceRenderer", "BodyRenderer", "Leg1Renderer", "Leg2Renderer", "MountRenderer");
        // The hero animation draws into a SpriteRenderer on the Hero object. Four frames at 0.1 s
        // make a 0.4 s loop that starts on enable.
        hero.Target = hero.gameObject.AddComponent<SpriteRenderer>();
        hero.Sprites = new Sprite[4];
        hero.interval = 0.1f;
        hero.isLoop = true;
        hero.isOnEnable = true;
        var hit = Add<EpicToonFX.ETFXLightFade>("HitLight", hero.gameObject);
        hit.gameObject.AddComponent<Light>();
        pm.MonsterRenderer = Add<SpriteRenderer>("Monster", pm.gameObject);
        pm.HudPool = Pool<Hud>("Hud", pm.gameObject, 20);
        // The Hud settings are written to the template the pool holds, reached through Template.
        var hud = pm.HudPool.Template.GetComponent<Hud>();
        hud.moveY = 1f;
        hud.Delay = 0.3f;
        // A second pool of ten AlchemyMaterials sits on the same PlayerManager.
        pm.MaterialPool = Pool<AlchemyMaterials>("Material", pm.gameObject, 10);
        return pm;
    }

    /// <summary>A box animation playing once on enable and then hiding its object.</summary>
    static void PlayOnceThenHide(GameObject obj, float seconds)
    {
        var anim = obj.AddComponent<BoxAnimation>();
        anim.Target = obj.AddComponent<Image>();
        anim.Sprites = new Sprite[4];
        // The four frames share the duration: 2 s gives 0.5 s a frame, and 5 s gives 1.25 s.
        anim.interval = seconds / 4;
        anim.isOnEnable = true;
        anim.AnimationEndFunction = new UnityEvent();
        // Because the object hides itself at the end, the next SetActive(true) enables it again
        // and plays it once more.
        anim.AnimationEndFunction.AddListener(() => obj.SetActive(false));
    }

    static UIManager BuildScreen(PlayerManager pm)
    {
        var ui = Add<UIManager>("UIManager", null);
        var root = ui.gameObject;
        var top = Go("Top", root);
        // stageObj and bossbar must come from this list before the two labels below are added
        // under them. bossbar is used through .gameObject, so it is a component, not a GameObject.
        Kids(ui, top, "playerName", "GoldLabel", "DiaLabel", "RedGemLabel", "stageObj", "goldfx", "goldicon", "bossbar");
        ui.StageLabel = Add<TextMeshProUGUI>("StageLabel", ui.stageObj);
        ui.bossbarlabel = Add<TextMeshProUGUI>("bossbarlabel", ui.bossbar.gameObject);
        ui.goldfx.SetActive(false);
        ui.GameMonitor = Add<Image>("GameMonitor", root);
        ui.typeImg = new Sprite[4];

        var bar = Go("QuickBar", root);
        ui.CoolTimeObj = new GameObject[8];
        ui.CoolTimeImg = new Image[8];
        ui.CoolTimer = new TextMeshProUGUI[8];
        ui.coolflash = new GameObject[8];
        ui.quickbarNum = new TextMeshProUGUI[8];
        ui.quickpotion = new Image[5];
        // All eight slots call pm.UseItem with their own index. Only slots 0 to 4 get a potion
        // icon, so quickpotion has five entries while the other arrays have eight.
        for (int i = 0; i < 8; i++)
        {
            int k = i;
            var slot = Btn("Slot" + i, bar, () => pm.UseItem(k));
            if (i < 5) ui.quickpotion[i] = Add<Image>("icon", slot);
            ui.quickbarNum[i] = Add<TextMeshProUGUI>("num", slot);
            ui.CoolTimeObj[i] = Go("cool", slot, false);
            // The fill image and timer are added under the slot's cool object; flash is a separate
            // object on the slot.
            ui.CoolTimeImg[i] = Add<Image>("fill", ui.CoolTimeObj[i]);
            ui.CoolTimer[i] = Add<TextMeshProUGUI>("timer", ui.CoolTimeObj[i]);
            ui.coolflash[i] = Go("flash", slot, false);
        }
        ui.Buffs = new GameObject[4];
        for (int i = 0; i < 4; i++) ui.Buffs[i] = Go("Buff" + i, bar, false);

        // A click both opens the video popup and hides the gift button. ui.FreeGift is read at
        // click time, after the assignment has finished.
        ui.FreeGift = Btn("FreeGift", root, () => { ui.ShowVideoPop(); ui.FreeGift.SetActive(false); });
        // The box Image loops four frames at 0.15 s, a 0.6 s cycle. FreeGift2 gets no such
        // animation.
        var box = ui.FreeGift.AddComponent<BoxAnimation>();
        box.Target = Add<Image>("box", ui.FreeGift);
        box.Sprites = new Sprite[4];
        box.interval = 0.15f;
        box.isLoop = true;
        box.isOnEnable = true;
        ui.FreeGift2 = Btn("FreeGift2", root, () => { ui.ShowBossVideoPop(); ui.FreeGift2.SetActive(false); });
        // FreeRedgem follows the same open-then-hide pattern, but passes an extra false that the
        // other two gift buttons leave out.
        ui.FreeRedgemObj = Btn("FreeRedgem", root, () => { ui.ShowFreeRedGemPop(); ui.FreeRedgemObj.SetActive(false); }, false);

        ui.ClearPop = Go("ClearPop", root, false);
        PlayOnceThenHide(ui.ClearPop, 2f);
        ui.OverPop = Go("OverPop", root, false);
        PlayOnceThenHide(ui.OverPop, 5f);
        ui.TalkObj = Go("TalkObj", root, false);
        ui.TalkLabel = Txt("TalkLabel", ui.TalkObj);

        ui.purcom = Pop("purcom", root);
        ui.cancelpop = Pop("cancelpop", root);
        ui.errorpop = Pop("errorpop", root);
        ui.PopUpAskDia = Pop("PopUpAskDia", root);
        ui.PopUpAskDiaLabel = Txt("PopUpAskDiaLabel", ui.PopUpAskDia);
        // Ok on the diamond question calls OkDia, and PopUpAskDiaLabel holds the question text.
        Btn("Ok", ui.PopUpAskDia, ui.OkDia);

        ui.NickNameObj = Pop("NickNameObj", root);
        ui.NickNameInput = Add<InputField>("NickNameInput", ui.NickNameObj);
        Btn("Ok", ui.NickNameObj, ui.TryChangeNickName);
        // The nickname error box sits inside the nickname popup, so hiding the popup also hides
        // the error.
        ui.NickNameErrorObj = Go("NickNameErrorObj", ui.NickNameObj, false);
        ui.nickerror = Txt("nickerror", ui.NickNameErrorObj);

        ui.VersionPop = Go("VersionPop", root, false);
        Btn("Update", ui.VersionPop, ui.UpdateToStore);
        ui.QuitObj = Pop("QuitObj", root);
        Btn("Quit", ui.QuitObj, ui.SaveAndQuit);

        ui.VideoPop = Pop("VideoPop", root);
        // The video popup lists one object per gift kind, and three of them get a label. Ok calls
        // AddEquip whichever kind is shown.
        Kids(ui, ui.VideoPop, "ShowGiftType", "GiftObj_Eq", "GiftObj_Gold", "GiftObj_RedGem", "GiftObj_Dia");
        ui.GiftLabel_Gold = Txt("GiftLabel_Gold", ui.GiftObj_Gold);
        ui.GiftLabel_RedGem = Txt("GiftLabel_RedGem", ui.GiftObj_RedGem);
        ui.GiftLabel_Dia = Txt("GiftLabel_Dia", ui.GiftObj_Dia);
        Btn("Ok", ui.VideoPop, ui.AddEquip);

        ui.GetItemPop = Go("GetItemPop", root, false);
        Kids(ui, ui.GetItemPop, "GetItemName", "GetItemRank", "GetItemValue", "GetItemImg", "GetItemRankImg", "ShowStatType", "GetItemParticle");
        // The Close button becomes the DelayActive's target, with a time of 0.5 s.
        var later = ui.GetItemPop.AddComponent<DelayActive>();
        later.target = Btn("Close", ui.GetItemPop, () => ui.GetItemPop.SetActive(false));
        later.time = 0.5f;

        ui.FreeRedGem_pop = Pop("FreeRedGem_pop", root);
        ui.FreeRedGemLabel = Txt("FreeRedGemLabel", ui.FreeRedGem_pop);
        Btn("Ok", ui.FreeRedGem_pop, ui.AddFreeRedGem);

        ui.gotPop = Pop("gotPop", root);
        // gotPop has one object and one label for each of gold, red gem and diamond.
        Kids(ui, ui.gotPop, "gotGold", "gotRed", "gotDia");
        ui.gotGoldLabel = Txt("gotGoldLabel", ui.gotGold);
        ui.gotRedLabel = Txt("gotRedLabel", ui.gotRed);
        ui.gotDiaLabel = Txt("gotDiaLabel", ui.gotDia);

        ui.loadhomeObj = Go("loadhomeObj", root, false);
        Btn("Ok", ui.loadhomeObj, ui.loadHome);
        ui.loadhomeObj_cheat = Go("loadhomeObj_cheat", root, false);
        // The cheat home prompt calls the same loadHome as the normal one.
        Btn("Ok", ui.loadhomeObj_cheat, ui.loadHome);
        return ui;
    }

    /// <summary>
    /// The tab bar (Tap_Select0) over its panels, in the order the tutorial's steps open them
    /// (tutodesc1, 3, 4, 5: tabs 0, 1, 2, 5): 0 equipment, 1 alchemy (craft and sell), 2
    /// laboratory, 3 summons, 4 costumes, 5 artifacts (basic and advanced), 6 store.
    /// </summary>
    static void BuildTabs(UIManager ui)
    {
        var tabs = Add<Tap_Select0>("Tabs", null);
        // Array order is the tab index: SelectTap(k) and tap_light[k] refer to panels[k].
        // Inserting a panel shifts every later index and the tutorial's tab numbers with it.
        var panels = new[] { Equipment(ui), Alchemy(), Laboratory(), Summons(), Costume(), Artifacts(), Store(ui) };
        var bar = Go("Bar", tabs.gameObject);
        tabs.tap = panels;
        tabs.tap_light = new GameObject[panels.Length];
        for (int i = 0; i < panels.Length; i++)
        {
            int k = i;
            // Inactive as saved: the bar's Awake turns each on so that each panel wakes once.
            panels[i].transform.SetParent(tabs.transform, false);
            panels[i].SetActive(false);
            // Each tab button is named after its panel, so Alchemy and Artifacts take the names
            // their TwoTabs selectors were given.
            tabs.tap_light[i] = Go("light", Btn(panels[i].name, bar, () => tabs.SelectTap(k), true, true));
        }
    }

    /// <summary>Two sub-panels under a Tap_Select with their two tab buttons.</summary>
    static GameObject TwoTabs(string name, GameObject first, GameObject second)
    {
        var sel = Add<Tap_Select>(name, null);
        // Both sub-panels are built as roots and moved under the selector here, keeping their
        // local transforms.
        first.transform.SetParent(sel.transform, false);
        second.transform.SetParent(sel.transform, false);
        sel.tap1 = first;
        sel.tap2 = second;
        // SelectTap(0) picks first and SelectTap(1) picks second. Each button's light is stored in
        // tap_light1 or tap_light2.
        sel.tap_light1 = Go("light", Btn(first.name + "Tab", sel.gameObject, () => sel.SelectTap(0), true, true));
        sel.tap_light2 = Go("light", Btn(second.name + "Tab", sel.gameObject, () => sel.SelectTap(1), true, true));
        return sel.gameObject;
    }

    static GameObject Equipment(UIManager ui)
    {
        var te = Add<Tap_Equipment>("Equipment", null);
        var p = te.gameObject;
        // Each upgrade button gets a press method and a release method, such as PressAtk and
        // UpAtk. Each one then gets its own lock.
        te.lock1 = Lock("lock1", Hold("UpAtk", p, te.PressAtk, te.UpAtk));
        te.lock2 = Lock("lock2", Hold("UpHp", p, te.PressHp, te.UpHp));
        te.Redlock1 = Lock("Redlock1", Hold("RedUpAtk", p, te.RedPressAtk, te.RedUpAtk));
        te.Redlock2 = Lock("Redlock2", Hold("RedUpHp", p, te.RedPressHp, te.RedUpHp));
        te.Stat_values = new TextMeshProUGUI[7];
        te.stat_icons = new Sprite[4];
        te.taps = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            int k = i;
            // taps holds the light object of each type button, not the button itself; k is the
            // ItemType index from 0 to 3.
            te.taps[i] = Go("light", Btn(((ItemType)i).ToString(), p, () => te.SetTapType(k)));
        }
        var worn = Go("Equipped", p);
        te.CurrentEq = new SelectEquip[4];
        for (int i = 0; i < 4; i++)
        {
            // Four worn-item cells named after ItemType values 0 to 3. Each is a Button opening
            // its own popup.
            te.CurrentEq[i] = Add<SelectEquip>(((ItemType)i).ToString(), worn);
            te.CurrentEq[i].gameObject.AddComponent<Button>().onClick.AddListener(te.CurrentEq[i].OpenPop);
        }
        // One bag cell per item the bag can hold (PlayerManager.EquipLimit).
        var bag = Go("Bag", p);
        te.EqCells = Many<SelectEquip>("Cell", 50, bag);
        te.EqCellObjs = Objs(te.EqCells);
        foreach (var c in te.EqCells) c.gameObject.AddComponent<Button>().onClick.AddListener(c.OpenPop);

        te.eqPop = Pop("eqPop", p);
        // The item popup's parts are named here, and the Equip, Enchant and Disassemble buttons
        // each carry their own lock.
        Kids(te, te.eqPop, "eqPop_staticon", "eqPop_rank", "eqPop_name", "eqPop_value", "eqPop_ehchant", "eqPop_icon", "eqPop_back");
        te.eqLock = Lock("eqLock", Btn("Equip", te.eqPop, te.EquipCurrentItem));
        te.enchantLock = Lock("enchantLock", Btn("Enchant", te.eqPop, te.OpenEnPop));
        te.disasLock = Lock("disasLock", Btn("Disassemble", te.eqPop, te.OpenDisPop));

        te.EnchantPop = Pop("EnchantPop", p);
        // The enchant popup's parts; Try calls TryEnchant.
        Kids(te, te.EnchantPop, "EnPop_Rank", "EnPop_Name", "EnPop_Per", "EnPop_Val", "EnPop_enVal1", "EnPop_enVal2",
            "EnPop_back1", "EnPop_back2", "EnPop_icon1", "EnPop_icon2", "EnPop_stat", "EnPop_Cost", "EnPop_Max", "EnPop_Success", "EnPop_Fail");
        Btn("Try", te.EnchantPop, te.TryEnchant);

        te.disPop = Pop("disPop", p);
        te.disassembleLabel = Txt("disassembleLabel", te.disPop);
        Btn("Ok", te.disPop, te.Disassemble);
        return p;
    }

    static GameObject Alchemy()
    {
        var al = Add<Tap_Alchemist>("Craft", null);
        al.craftLevels = new TextMeshProUGUI[8];
        al.selected = new GameObject[8];
        al.isEnoughAlert = new GameObject[8];
        al.selpotions = new Image[5];
        al.ScrollImg = new Sprite[3];
        // Eight craftable items, each passing its index to SelectCraft. Only the first five get a
        // potion icon, matching the five quickpotion slots and the five laboratory Potions cells.
        for (int i = 0; i < 8; i++)
        {
            int k = i;
            var item = Btn("Item" + i, al.gameObject, () => al.SelectCraft(k));
            al.craftLevels[i] = Add<TextMeshProUGUI>("level", item);
            al.selected[i] = Go("selected", item);
            al.isEnoughAlert[i] = Go("alert", item);
            if (i < 5) al.selpotions[i] = Add<Image>("icon", item);
        }
        // The lock of a type above the stage reached covers both craft buttons.
        var make = Go("Make", al.gameObject);
        // CraftBtn is a hold button with Press and Up, while CraftAll is a plain click.
        Hold("CraftBtn", make, al.Press, al.Up);
        Btn("CraftAll", make, al.CraftAll);
        al.Lock = Lock("Lock", make);
        al.lockLabel = Txt("lockLabel", al.Lock);

        var sell = Add<Tap_Sell>("Sell", null);
        sell.selected = new GameObject[8];
        sell.quickbarNum = new TextMeshProUGUI[8];
        sell.selpotions = new Image[5];
        // Sell repeats the eight-item layout, but shows counts instead of levels.
        for (int i = 0; i < 8; i++)
        {
            int k = i;
            var item = Btn("Item" + i, sell.gameObject, () => sell.SelectCraft(k));
            sell.quickbarNum[i] = Add<TextMeshProUGUI>("num", item);
            sell.selected[i] = Go("selected", item);
            if (i < 5) sell.selpotions[i] = Add<Image>("icon", item);
        }
        // Add and Sub are hold buttons with press and release methods, like CraftBtn.
        Hold("Add", sell.gameObject, sell.PressAdd, sell.UpAdd);
        Hold("Sub", sell.gameObject, sell.PressSub, sell.UpSub);
        sell.Lock_obj = Lock("Lock_obj", Btn("SellBtn", sell.gameObject, sell.Sell));
        // Craft becomes the first sub-tab and Sell the second.
        return TwoTabs("Alchemy", al.gameObject, sell.gameObject);
    }

    static GameObject Laboratory()
    {
        var lab = Add<Tap_Laboratory>("Laboratory", null);
        var p = lab.gameObject;
        Btn("UpgradeMain", p, lab.UpgradeMain);
        string[] names = { "Research", "Potions", "Scrolls" };
        lab.taps = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            int k = i;
            Btn(names[i] + "Tab", p, () => lab.SelectTap(k), true, true);
            lab.taps[i] = Go(names[i], p);
        }
        lab.cells_other = new Cell_Lab[6];
        // Six research cells, each upgrading by its own index.
        for (int i = 0; i < 6; i++)
        {
            int k = i;
            lab.cells_other[i] = Add<Cell_Lab>("Cell" + i, lab.taps[0]);
            Btn("Up", lab.cells_other[i].gameObject, () => lab.Upgrade_Research(k));
            lab.cells_other[i].MaxLock = Lock("MaxLock", lab.cells_other[i].gameObject);
        }
        lab.cells_alche = new Cell_Lab[8];
        lab.locks = new GameObject[8];
        for (int i = 0; i < 8; i++)
        {
            int k = i;
            // Cells 0 to 4 go to Potions and cells 5 to 7 to Scrolls, but Upgrade_Craft gets the
            // full index. For example, Cell6 on Scrolls calls Upgrade_Craft(6), matching the craft
            // item order.
            lab.cells_alche[i] = Add<Cell_Lab>("Cell" + i, lab.taps[i < 5 ? 1 : 2]);
            Btn("Up", lab.cells_alche[i].gameObject, () => lab.Upgrade_Craft(k));
            lab.cells_alche[i].MaxLock = Lock("MaxLock", lab.cells_alche[i].gameObject);
            lab.locks[i] = Lock("lock", lab.cells_alche[i].gameObject);
        }
        return p;
    }

    static GameObject Artifacts()
    {
        var art = Add<Tap_Artifacts>("Basic", null);
        art.cells = new Cell_Arti[11];
        art.icons = new Sprite[11];
        // Eleven basic artifacts, each with an icon slot. Each MaxLock is made with false, unlike
        // the cell locks in the other tabs.
        for (int i = 0; i < 11; i++)
        {
            int k = i;
            art.cells[i] = Add<Cell_Arti>("Cell" + i, art.gameObject);
            Btn("Up", art.cells[i].gameObject, () => art.Upgrade(k));
            art.cells[i].MaxLock = Lock("MaxLock", art.cells[i].gameObject, false);
        }
        // The Discover button carries the lock stored as maxlockTotal.
        art.maxlockTotal = Lock("maxlockTotal", Btn("Discover", art.gameObject, art.DiscoverArti));
        art.resultPop = Pop("resultPop", art.gameObject);
        Kids(art, art.resultPop, "result_title", "result_desc", "result_icon");

        var adv = Add<Tap_AdvancedArti>("Advanced", null);
        adv.cells = new Cell_Arti[9];
        adv.icons = new Sprite[9];
        // Nine advanced artifacts with the same cell layout as the basic ones.
        for (int i = 0; i < 9; i++)
        {
            int k = i;
            adv.cells[i] = Add<Cell_Arti>("Cell" + i, adv.gameObject);
            Btn("Up", adv.cells[i].gameObject, () => adv.Upgrade(k));
            adv.cells[i].MaxLock = Lock("MaxLock", adv.cells[i].gameObject, false);
        }
        return TwoTabs("Artifacts", art.gameObject, adv.gameObject);
    }

    static GameObject Summons()
    {
        var sum = Add<Tab_Summons>("Summons", null);
        sum.cells = new Cell_Summons[4];
        sum.locks = new GameObject[4];
        sum.maxlock = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            int k = i;
            sum.cells[i] = Add<Cell_Summons>("Cell" + i, sum.gameObject);
            // An unowned summon's lock greys its cell under the button that buys it; the max lock covers the button.
            sum.locks[i] = Lock("lock", sum.cells[i].gameObject);
            Btn("Up", sum.cells[i].gameObject, () => sum.UpgradeSummon(k));
            sum.maxlock[i] = Lock("maxlock", sum.cells[i].gameObject);
        }
        return sum.gameObject;
    }

    static GameObject Costume()
    {
        var tc = Add<Tap_costume>("Costume", null);
        var p = tc.gameObject;
        string[] names = { "Hair", "Face", "Body", "Mount" };
        // The counts per tab equal PlayerManager's costume array sizes: 38, 10, 23 and 18.
        int[] counts = { 38, 10, 23, 18 };
        tc.tap = new GameObject[4];
        tc.tap_light = new GameObject[4];
        // Only the body sprites are sized here, at the same 23 as PlayerManager.Cos_Body.
        tc.Cos_Body = new Sprite[23];
        for (int t = 0; t < 4; t++)
        {
            int k = t;
            tc.tap_light[t] = Go("light", Btn(names[t] + "Tab", p, () => tc.SelectTap(k), true, true));
            tc.tap[t] = Go(names[t], p);
            for (int i = 0; i < counts[t]; i++)
            {
                // Tab 3 builds mount cells and skips the costume cell code below.
                if (t == 3) { tc.mount.Add(MountCell(tc.tap[t], i)); continue; }
                // Tabs 0, 1 and 2 add each cell to hair, face or body, in the same order as i.
                var cell = Add<Cell_Costume>("Cell" + i, tc.tap[t]);
                cell.gameObject.AddComponent<Button>().onClick.AddListener(cell.Show);
                cell.BuyObj = Btn("Buy", cell.gameObject, cell.Buy);
                cell.EquipObj = Btn("Equip", cell.gameObject, cell.Equip);
                (t == 0 ? tc.hair : t == 1 ? tc.face : tc.body).Add(cell);
            }
        }
        return p;
    }

    static Cell_Mount MountCell(GameObject parent, int i)
    {
        var cell = Add<Cell_Mount>("Cell" + i, parent);
        cell.BuyObj = Btn("Buy", cell.gameObject, cell.Buy);
        cell.EquipObj = Btn("Mount", cell.gameObject, cell.Mount);
        // EquippedObj is the UnMount button, and LockObj holds a desc text.
        cell.EquippedObj = Btn("UnMount", cell.gameObject, cell.UnMount);
        cell.LockObj = Lock("LockObj", cell.gameObject);
        Txt("desc", cell.LockObj);
        return cell;
    }

    static GameObject Store(UIManager ui)
    {
        var st = Add<tap_store>("Store", null);
        var p = st.gameObject;
        // Three gold purchases call ui.BuyGold with 0, 1 and 2, and each label is stored on ui.
        ui.DiaToGoldLabel0 = Add<TextMeshProUGUI>("label", Btn("Gold0", p, () => ui.BuyGold(0)));
        ui.DiaToGoldLabel1 = Add<TextMeshProUGUI>("label", Btn("Gold1", p, () => ui.BuyGold(1)));
        ui.DiaToGoldLabel2 = Add<TextMeshProUGUI>("label", Btn("Gold2", p, () => ui.BuyGold(2)));
        Btn("Bottle", p, ui.BuyBottle);
        var box = Go("EquipBox", p);
        var ads = Go("EquipAds", p);
        // One button per ItemType in each group. Box buttons call GetEquip(k) and ad buttons call
        // GetEquipAds(k).
        for (int i = 0; i < 4; i++)
        {
            int k = i;
            Btn(((ItemType)i).ToString(), box, () => ui.GetEquip(k));
            Btn(((ItemType)i).ToString(), ads, () => ui.GetEquipAds(k));
        }
        st.eqlockobj = Lock("eqlockobj", box);
        st.eqlockobj2 = Lock("eqlockobj2", ads);
        // The ads group has two locks, and the reset label is added under timeLock.
        st.timeLock = Lock("timeLock", ads);
        st.nextresetLabel = Add<TextMeshProUGUI>("nextresetLabel", st.timeLock);
        // waitobj is added to the store panel itself rather than to one group.
        st.waitobj = Lock("waitobj", p);
        return p;
    }
}

/*
 * Builds the menu bar and the seven popups it opens, and wires every button straight to the popup
 * scripts' methods through lambdas. BuildMenuPopups calls one builder per popup and binds each
 * result to a menu button whose only action is to activate it. Every builder calls Close on its
 * own popup. Builders that index tabs, rows or cells copy the loop counter into a local before the
 * lambda. A C# for-loop shares one variable, so without the copy every handler would see the final
 * count. Quests writes the notice fields into ui, and BuildMenuPopups fills QuestNoti and
 * mailnoti.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public static partial class Scenes
{
    /// <summary>
    /// The menu (UIManager/Menu) and the popups it opens, each a root object inactive until its
    /// button turns it on: Popup_Quest, Pop_daily, Popup_Return, Popup_rank, Popup_equipbook,
    /// pop_mailbox, pop_option.
    /// </summary>
    static void BuildMenuPopups(UIManager ui)
    {
        var menu = Go("Menu", ui.gameObject);
        // Open returns the menu button's object, which the QuestNoti and mailnoti lines use as
        // their parent. Each lambda captures its own popup, so each button turns on only the popup
        // it was made for.
        GameObject Open(GameObject popup, string button) => Btn(button, menu, () => popup.SetActive(true));

        ui.QuestNoti = Go("QuestNoti", Open(Quests(ui), "Quest"));
        Open(Daily(), "Daily");
        Open(Return(), "Return");
        Open(Rank(), "Rank");
        Open(Book(), "Book");
        ui.mailnoti = Go("mailnoti", Open(Mailbox(), "Mail"));
        Open(Option(ui), "Option");
    }

    static GameObject Quests(UIManager ui)
    {
        var q = Add<Popup_Quest>("Popup_Quest", null, false);
        Close(q.gameObject);
        string[] names = { "Main", "Repeat", "Daily" };
        q.tap = new GameObject[3];
        q.tap_light = new GameObject[3];
        var notis = new GameObject[3];
        // Tab index t is 0 Main, 1 Repeat and 2 Daily. tap[t] is the panel, tap_light[t] is the
        // light on that tab's button, and the same index goes to SelectTap.
        for (int t = 0; t < 3; t++)
        {
            // Without this copy, every tab button would call SelectTap(3), the value the shared
            // loop variable holds after the loop.
            int k = t;
            var button = Btn(names[t] + "Tab", q.gameObject, () => q.SelectTap(k), true, true);
            q.tap_light[t] = Go("light", button);
            notis[t] = Go("noti", button);
            q.tap[t] = Go(names[t], q.gameObject);
        }
        ui.QuestNoti1 = notis[0];
        ui.QuestNoti2 = notis[1];
        ui.QuestNoti3 = notis[2];
        q.tap_cell = new Cell_Quest[12];
        q.complete = new GameObject[6];
        // Cells 0 to 5 go under Main and claim by their own index. Cells 6 to 11 go under Repeat
        // and claim with k - 6, so Quest8 calls GetRewardRepeat(2). Only the Main cells get a
        // complete object, which is why complete has six slots.
        for (int i = 0; i < 12; i++)
        {
            int k = i;
            q.tap_cell[i] = Add<Cell_Quest>("Quest" + i, q.tap[i < 6 ? 0 : 1]);
            if (i < 6)
            {
                Btn("Claim", q.tap_cell[i].gameObject, () => q.GetReward(k));
                q.complete[i] = Go("complete", q.tap_cell[i].gameObject);
            }
            else Btn("Claim", q.tap_cell[i].gameObject, () => q.GetRewardRepeat(k - 6));
            q.tap_cell[i].Lock = Lock("Lock", q.tap_cell[i].gameObject);
        }
        q.tap_cell_daily = new Cell_Quest[5];
        q.complete_daily = new GameObject[5];
        // The Daily panel has its own five cells. They are named Quest0 to Quest4 like the first
        // Main cells, but sit under tap[2], with claim, complete and lock at matching indices.
        for (int i = 0; i < 5; i++)
        {
            int k = i;
            q.tap_cell_daily[i] = Add<Cell_Quest>("Quest" + i, q.tap[2]);
            Btn("Claim", q.tap_cell_daily[i].gameObject, () => q.GetRewardDaily(k));
            q.complete_daily[i] = Go("complete", q.tap_cell_daily[i].gameObject);
            q.tap_cell_daily[i].Lock = Lock("Lock", q.tap_cell_daily[i].gameObject);
        }
        q.nextresetLabel = Add<TextMeshProUGUI>("nextresetLabel", q.tap[2]);
        return q.gameObject;
    }

    static GameObject Daily()
    {
        var d = Add<Pop_daily>("Pop_daily", null, false);
        Close(d.gameObject);
        // Twenty day cells. Going by the field names, the three colors below are for days done,
        // the current day and days yet to come.
        d.cells = Many<cell_daily>("Day", 20, d.gameObject);
        d.ColorDone = Color.gray;
        d.ColorNow = Color.yellow;
        d.ColorYet = Color.white;
        d.getobj = Btn("Get", d.gameObject, d.GetReward);
        // nexttime is added under nextobj, so deactivating nextobj also hides the label.
        d.nextobj = Go("nextobj", d.gameObject);
        d.nexttime = Add<TextMeshProUGUI>("nexttime", d.nextobj);
        return d.gameObject;
    }

    static GameObject Return()
    {
        var r = Add<Popup_Return>("Popup_Return", null, false);
        Btn("Return", r.gameObject, r.GetReward);
        Btn("ReturnDouble", r.gameObject, r.GetRewardDouble);
        // The locks cover both claim buttons; the close button is drawn over them.
        r.Lock = Lock("Lock", r.gameObject);
        r.lock2 = Lock("lock2", r.gameObject);
        Close(r.gameObject);
        return r.gameObject;
    }

    /// <summary>A leaderboard list: n rows whose button shows that player's details.</summary>
    static cell_rank[] Rows(Popup_rank pr, GameObject parent, int n, bool friends)
    {
        // Each row is itself a Button wired to its own ShowInfo, so the row shown is fixed when
        // the listener is added. Only the friends list gets a Delete button on each row.
        var cells = Many<cell_rank>("Row", n, parent);
        foreach (var c in cells)
        {
            c.gameObject.AddComponent<Button>().onClick.AddListener(c.ShowInfo);
            if (friends) Btn("Delete", c.gameObject, c.DeleteFriend);
        }
        return cells;
    }

    static GameObject Rank()
    {
        var pr = Add<Popup_rank>("Popup_rank", null, false);
        var p = pr.gameObject;
        Close(p);
        // Rows for the 100 top entries the boards ask for, and the 20 friends.
        pr.rankcells1 = Rows(pr, Go("Top", p), 100, false);
        pr.rankcells2 = Rows(pr, Go("Cumulative", p), 100, false);
        pr.rankcells3 = Rows(pr, Go("Friends", p), 20, true);
        // The cellobjs arrays are built from the matching row arrays, so they share indices with
        // rankcells1 to 3.
        pr.cellobjs1 = Objs(pr.rankcells1);
        pr.cellobjs2 = Objs(pr.rankcells2);
        pr.cellobjs3 = Objs(pr.rankcells3);
        // The player's own entry on each board is a separate cell outside the lists, and both such
        // cells call ShowMe rather than a row's ShowInfo.
        pr.myrankcells1 = Add<cell_rank>("MyTop", p);
        pr.myrankcells2 = Add<cell_rank>("MyCumulative", p);
        pr.mycellobjs1 = pr.myrankcells1.gameObject;
        pr.mycellobjs2 = pr.myrankcells2.gameObject;
        pr.mycellobjs1.AddComponent<Button>().onClick.AddListener(pr.ShowMe);
        pr.mycellobjs2.AddComponent<Button>().onClick.AddListener(pr.ShowMe);
        pr.AddBtn = Btn("AddBtn", p, pr.AddFriendPop);
        pr.addpop = Pop("addpop", p);
        pr.NickNameInput = Add<InputField>("NickNameInput", pr.addpop);
        pr.F_errorMsg = Txt("F_errorMsg", pr.addpop);
        Btn("Ok", pr.addpop, pr.AddFriend);

        pr.userInfo = Pop("userInfo", p);
        Kids(pr, pr.userInfo, "userName", "atklv", "hplv", "AlchemyLv", "ReturnLv", "currentplayer_rank_max", "currentplayer_rank_cum",
            "currentplayer_stage_max", "currentplayer_stage_cum", "HairShow", "FaceShow", "BodyShow", "Leg1Show", "Leg2Show", "Eq_Weapon", "Eq_Shield", "mountobj");
        // MountImg is parented to mountobj, which the Kids call above names, so that call has to
        // come first.
        pr.MountImg = Add<Image>("MountImg", pr.mountobj);
        pr.Eq_icon = new Image[4];
        pr.Eq_back = new Image[4];
        pr.Eq_Echant = new TextMeshProUGUI[4];
        pr.pets = new GameObject[4];
        pr.PetLv = new TextMeshProUGUI[4];
        // The four equipment slots and four pet slots share index i. Each slot's back Image sits
        // on the slot object itself, with icon and enchant as children.
        for (int i = 0; i < 4; i++)
        {
            var eq = Go("Eq" + i, pr.userInfo);
            pr.Eq_back[i] = eq.AddComponent<Image>();
            pr.Eq_icon[i] = Add<Image>("icon", eq);
            pr.Eq_Echant[i] = Add<TextMeshProUGUI>("enchant", eq);
            pr.pets[i] = Go("Pet" + i, pr.userInfo);
            pr.PetLv[i] = Add<TextMeshProUGUI>("lv", pr.pets[i]);
        }
        return p;
    }

    static GameObject Book()
    {
        var b = Add<Popup_equipbook>("Popup_equipbook", null, false);
        Close(b.gameObject);
        b.lights = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            int k = i;
            // Tab buttons are named from ItemType values 0 to 3, and each light is stored at the
            // index that ShowList(k) receives.
            b.lights[i] = Go("light", Btn(((ItemType)i).ToString(), b.gameObject, () => b.ShowList(k), true, true));
        }
        // One cell per item number of the longest item list (24 per class).
        var grid = Go("Grid", b.gameObject);
        foreach (var c in Many<EqBookCell>("Cell", 24, grid))
        {
            // Each of the 24 cells is a Button opening its own OpenPop. Each cell also carries a
            // lockobj.
            c.gameObject.AddComponent<Button>().onClick.AddListener(c.OpenPop);
            c.lockobj = Lock("lockobj", c.gameObject);
            b.cells.Add(c.gameObject);
        }
        b.infoPop = Pop("infoPop", b.gameObject);
        Kids(b, b.infoPop, "GetItemName", "GetItemRank", "GetItemValue", "GetItemImg", "GetItemType", "GetItemParticle");
        return b.gameObject;
    }

    static GameObject Mailbox()
    {
        var m = Add<pop_mailbox>("pop_mailbox", null, false);
        Close(m.gameObject);
        m.cellgift = Many<cell_gift>("Gift", 5, m.gameObject);
        m.cellgiftobj = Objs(m.cellgift);
        // Five gift cells per page. Each cell's Open button calls that cell's UnLock.
        foreach (var c in m.cellgift) Btn("Open", c.gameObject, c.UnLock);
        // Each page button carries its own lock, kept as lockBefore and lockNext.
        m.lockBefore = Lock("lock", Btn("Before", m.gameObject, m.BeforePage));
        m.lockNext = Lock("lock", Btn("Next", m.gameObject, m.NextPage));
        return m.gameObject;
    }

    static GameObject Option(UIManager ui)
    {
        var o = Add<pop_option>("pop_option", null, false);
        var p = o.gameObject;
        Close(p);
        // Music, Fx and LowBat share one shape: a button calling the popup's method, with on and
        // off objects stored for it.
        var music = Btn("Music", p, o.Music);
        o.music_on = Go("on", music);
        o.music_off = Go("off", music);
        var fx = Btn("Fx", p, o.Fx);
        o.fx_on = Go("on", fx);
        o.fx_off = Go("off", fx);
        var bat = Btn("LowBat", p, o.LowBat);
        o.lowbat_on = Go("on", bat);
        o.lowbat_off = Go("off", bat);
        Btn("Review", p, o.Review);
        Btn("Facebook", p, o.Facebook);
        o.CafeObj = Btn("Cafe", p, o.Cafe);
        Btn("Contact", p, o.Contact);
        o.FBisConnect = Btn("Link", p, o.AddLink);
        o.FBisConnected = Go("Linked", p);
        // NickNameObj belongs to the screen, not to this popup, and it is read only when the
        // button is clicked.
        Btn("NickName", p, () => ui.NickNameObj.SetActive(true));
        Btn("SaveQuit", p, ui.SaveAndQuit);
        return p;
    }
}

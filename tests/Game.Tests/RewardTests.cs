/*
 * Exercises the Main scene's reward features. Each test starts through Boot.InMain, sets player
 * fields on Boot.My or server state on PlayFabServer, opens a popup with Open or a store button,
 * claims, and then checks labels, local fields and the server's DI currency read through Dia.
 * SetDia writes only the server balance, so the game's own Diamond changes only after an inventory
 * reload. Several theories block single API names through PlayFabServer.Unreachable to check that
 * loading overlays close and earlier data stays. NextRoll fixes Unity's random state so a chosen
 * roll range decides the ad gift.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Quests, daily reward, mailbox, ranking, store, ad gifts, free red gems, nickname change, return.</summary>
public class RewardTests
{
    /// <summary>Taps a menu button of the main screen; returns the popup it opened.</summary>
    static T Open<T>(string button) where T : Component
    {
        // The button is looked up by name under the UIManager's Menu child, so the name must match
        // the hierarchy.
        Boot.Find<UIManager>().transform.Find("Menu/" + button).GetComponent<Button>().onClick.Invoke();
        // One frame lets the popup become active before Boot.Find looks for it.
        Engine.Step();
        return Boot.Find<T>();
    }

    /// <summary>
    /// Dia reads the server balance, not the game's local Diamond, which is compared separately
    /// where both matter.
    /// </summary>
    static int Dia => PlayFabServer.Player().VirtualCurrency["DI"];

    /// <summary>Diamonds on the server, read by the game's next inventory load.</summary>
    static void SetDia(int n) => PlayFabServer.Player().VirtualCurrency["DI"] = n;

    [Fact]
    public void QuestsMainRepeatableAndDailyPayDiamondsAndLightBadges()
    {
        Boot.InMain();
        var ui = Boot.Find<UIManager>();
        var my = Boot.My;
        // MaxStage 10 meets the first main-quest goal, shown below as 10/10.
        my.MaxStage = 10;
        my.Quest_Hunt = 450;
        my.quest_data_daily[(int)quest_type.Video] = 5;
        Engine.Step();
        // All four quest badges must be lit from the three counters set above before any popup
        // opens.
        Assert.True(ui.QuestNoti.activeSelf && ui.QuestNoti1.activeSelf && ui.QuestNoti2.activeSelf && ui.QuestNoti3.activeSelf);

        var q = Open<Popup_Quest>("Quest");
        Assert.Equal("10/10", q.tap_cell[0].End.text);
        Assert.False(q.tap_cell[0].Lock.activeSelf);
        var claim = q.tap_cell[0].transform.Find("Claim").GetComponent<Button>();
        // Tapping claim twice pays once, leaving 50 diamonds and one recorded claim, so a repeated
        // tap must not pay twice.
        claim.onClick.Invoke();
        claim.onClick.Invoke();
        Engine.Step();
        Assert.Equal(50, Dia);
        Assert.Equal("50", ui.gotDiaLabel.text);
        Assert.Equal(1, (int)my.QuestProgress[0]);
        // After one claim the goal rises from 10 to 20 and the cell locks again.
        Assert.Equal("10/20", q.tap_cell[0].End.text);
        Assert.True(q.tap_cell[0].Lock.activeSelf);

        // Repeatable: each claim takes the goal (200 hunts) and keeps the surplus.
        q.SelectTap(1);
        // With 450 hunts and a goal of 200, the first claim leaves 250, the second leaves 50, and
        // the third pays nothing, so the balance goes from 50 to 60 at 5 per claim.
        for (int i = 0; i < 3; i++)
        {
            // The argument is written as 10 - 6, the row index 4 in the repeatable tab, while the
            // cell checked below is tap_cell[10].
            q.GetRewardRepeat(10 - 6);
            Engine.Step();
        }
        Assert.Equal(60, Dia);
        Assert.Equal(50, (int)my.Quest_Hunt);
        Assert.Equal(2, (int)my.QuestProgress[10]);
        Assert.Equal("50/200", q.tap_cell[10].End.text);

        q.SelectTap(2);
        Assert.Equal("5/5", q.tap_cell_daily[4].End.text);
        // The daily claim is also tapped twice and pays once, raising the balance from 60 to 70.
        q.GetRewardDaily(4);
        q.GetRewardDaily(4);
        Engine.Step();
        Assert.Equal(70, Dia);
        Assert.True(q.complete_daily[4].activeSelf);
        // A further frame lets the badges refresh after the last claim.
        Engine.Step();
        Assert.False(ui.QuestNoti.activeSelf || ui.QuestNoti1.activeSelf || ui.QuestNoti2.activeSelf || ui.QuestNoti3.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// Goals rise with the claims made (claims capped: 1 at 4, 3 at 22, not 0); one short of the
    /// goal is no claim.
    /// </summary>
    [Theory]
    [InlineData(0, 9, 100, "50", 9)]
    [InlineData(1, 9, 25, "50", 4)]
    [InlineData(3, 30, 230, "50", 22)]
    public void QuestGoalsRewardsAndCaps(int type, int progress, int goal, string reward, int kept)
    {
        Boot.InMain();
        var my = Boot.My;
        // Each type gets its own counter, and any type other than 0 and 1 counts artifact level 0.
        Action<int> count = type switch
        {
            0 => v => my.MaxStage = v,
            1 => v => my.MainResearchLv = v,
            _ => v => my.ArtifactsLevel[0] = v,
        };
        // The stored claim count may exceed a cap, and opening the popup clamps it: type 1 goes
        // from 9 to 4 and type 3 from 30 to 22, while type 0 keeps 9.
        my.QuestProgress[type] = progress;
        // The counter sits one below the goal, so the claim below must be refused.
        count(goal - 1);
        var q = Open<Popup_Quest>("Quest");
        q.SelectTap(0);
        Assert.Equal(kept, (int)my.QuestProgress[type]);
        // The expected goals fit (claims + 1) × 10 for type 0: 0 claims give 10 and 9 give 100.
        Assert.Equal((goal - 1) + "/" + goal, q.tap_cell[type].End.text);
        Assert.Equal(reward, q.tap_cell[type].RewardDesc.text);
        Assert.True(q.tap_cell[type].Lock.activeSelf);
        // The complete mark shows only for a capped type, that is, when the clamp lowered the
        // count.
        Assert.Equal(type > 0 && kept < progress, q.complete[type].activeSelf);

        q.GetReward(type);
        Engine.Step();
        // A refused claim pays no diamonds and leaves the claim count unchanged.
        Assert.Equal(0, Dia);
        Assert.Equal(kept, (int)my.QuestProgress[type]);
    }

    [Fact]
    public void DailyRewardPaysWithVipBonusOncePerDay()
    {
        var pm = Boot.InMain();
        var my = Boot.My;
        // VIP level 3 shows a 30% bonus, and Day 4 means four days are done, so cell 4, labelled
        // DAY 5, is the next one.
        my.VIPLv = 3;
        my.Day = 4;
        var d = Open<Pop_daily>("Daily");
        Assert.Equal("VIP Lv.3 (BONUS 30%)", d.viplabel.text);
        Assert.Equal("DAY 5", d.cells[4].day.text);
        // 390 is 300 with the 30% bonus, and the cycle test's rows fit the same rule with a base
        // of 1,000.
        Assert.Equal("390", d.cells[4].Reward.text);
        Assert.Equal(Color.yellow, d.cells[4].dayBack.color);
        Assert.True(d.cells[3].Done.activeSelf);
        Assert.False(d.cells[4].Done.activeSelf);
        Assert.True(d.getobj.activeSelf);

        d.getobj.GetComponent<Button>().onClick.Invoke();
        Engine.Step();
        Assert.Equal(390, Dia);
        Assert.Equal("390", Boot.Find<UIManager>().gotDiaLabel.text);
        // lastDay is set to today, which is what makes the second GetReward below pay nothing.
        Assert.Equal(pm.today, my.lastDay);
        Assert.Equal(5, (int)my.Day);
        Assert.True(d.cells[4].Done.activeSelf);
        // A short run lets the popup swap the claim button for the next-day mark.
        Engine.Run(0.05f);
        Assert.False(d.getobj.activeSelf);
        Assert.True(d.nextobj.activeSelf);
        d.GetReward();
        Engine.Step();
        Assert.Equal(390, Dia);
        Assert.Equal(5, (int)my.Day);
        // The raised Day is saved into statsjson on the server, not only kept locally.
        Assert.Contains("\"Day\":5", PlayFabServer.Player().Data["statsjson"].Value);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>The 20th cell ends the cycle: a VIP level, capped at 20, then the whole row shows done.</summary>
    [Theory]
    [InlineData(3, 19, "VIP Lv.3 (BONUS 30%)", "1300", 1300, 4)]
    [InlineData(20, 39, "VIP Lv.20 MAX (BONUS 200%)", "3000", 3000, 20)]
    public void DailyRewardCycleRaisesVipUpToCap(int vip, int day, string label, string cell19, int paid, int vipAfter)
    {
        Boot.InMain();
        Boot.My.VIPLv = vip;
        // Day keeps counting across cycles: Day 39 lands on cell 19 just as Day 19 does, the last
        // of 20 cells.
        Boot.My.Day = day;
        var d = Open<Pop_daily>("Daily");
        Assert.Equal(label, d.viplabel.text);
        // 1,000 × 1.3 = 1,300 and 1,000 × 3.0 = 3,000 show the base reward of cell 19 and the two
        // VIP bonuses.
        Assert.Equal(cell19, d.cells[19].Reward.text);
        Assert.Equal(Color.yellow, d.cells[19].dayBack.color);
        Assert.Equal(Color.gray, d.cells[18].dayBack.color);
        d.GetReward();
        Engine.Step();
        Assert.Equal(paid, Dia);
        // The 20th claim raises VIP from 3 to 4, while level 20 stays at 20 because of the cap.
        Assert.Equal(vipAfter, (int)Boot.My.VIPLv);
        // After the cycle's last claim every cell shows done, cell 19 stays highlighted and cell 0
        // stays gray.
        Assert.All(d.cells, c => Assert.True(c.Done.activeSelf));
        Assert.Equal(Color.yellow, d.cells[19].dayBack.color);
        Assert.Equal(Color.gray, d.cells[0].dayBack.color);
    }

    [Fact]
    public void MailboxListsGiftsByPagesAndOpensOne()
    {
        Boot.InMain();
        var ui = Boot.Find<UIManager>();
        // Seven gifts in total at five per page give two pages, the second holding the 500-diamond
        // gift in its second slot.
        for (int i = 0; i < 6; i++) PlayFabServer.GrantItem("Gift_DI100");
        string last = PlayFabServer.GrantItem("Gift_DI500");
        var m = Open<pop_mailbox>("Mail");
        Assert.True(Boot.Until(() => !m.loading.activeSelf, 0.1f));
        Assert.True(ui.mailnoti.activeSelf);
        Assert.Equal("1", m.current.text);
        Assert.Equal("100 Diamonds", m.cellgift[0].title.text);
        Assert.Equal("100", m.cellgift[0].value.text);
        // The next-page button is the parent of the lockNext overlay, so it is reached through
        // that.
        m.lockNext.transform.parent.GetComponent<Button>().onClick.Invoke();
        Assert.Equal("2", m.current.text);
        Assert.Equal(new[] { true, true, false, false, false }, m.cellgiftobj.Select(c => c.activeSelf));
        Assert.Equal("500 Diamonds", m.cellgift[1].title.text);
        Assert.Equal(last, m.cellgift[1].ID);

        m.cellgift[1].transform.Find("Open").GetComponent<Button>().onClick.Invoke();
        // Opening is asynchronous, so the test waits until the game's gift list has dropped from
        // seven to six.
        Assert.True(Boot.Until(() => ui.gifts.Count == 6, 0.1f));
        Assert.Equal(500, Dia);
        // After the open, the game's Diamond matches the server balance.
        Assert.Equal((int)Boot.GM.Diamond, Dia);
        Assert.True(ui.gotDia.activeSelf);
        Assert.Equal("500", ui.gotDiaLabel.text);
        // The opened gift's item instance is gone from the server inventory, so it cannot be
        // opened again.
        Assert.DoesNotContain(PlayFabServer.Player().Inventory, i => i.ItemInstanceId == last);
        Assert.Equal(6, ui.gifts.Count);
        Assert.Equal("2", m.current.text);
        // The page stays at 2, now with one gift left on it.
        Assert.Equal(new[] { true, false, false, false, false }, m.cellgiftobj.Select(c => c.activeSelf));
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>A reload that fails at any of its three calls closes the overlay and lists the gifts the game had.</summary>
    [Theory]
    [InlineData("ExecuteCloudScript")]
    [InlineData("GetCatalogItems")]
    [InlineData("GetUserInventory")]
    public void MailboxOffTheNetworkKeepsItsGiftsAndClosesOverlay(string api)
    {
        Boot.InMain();
        PlayFabServer.GrantItem("Gift_DI100");
        // The reload runs before any call is blocked, so the game already holds one gift when the
        // mailbox opens.
        Boot.Find<UIManager>().InventoryReload();
        Engine.Run(0.1f);
        // Each case blocks one of the mailbox reload's three calls.
        PlayFabServer.Unreachable.Add(api);
        var m = Open<pop_mailbox>("Mail");
        Engine.Run(0.1f);
        Assert.False(Boot.Loading);
        Assert.False(m.loading.activeSelf);
        Assert.Equal("100 Diamonds", m.cellgift[0].title.text);
        // The failed reload leaves the previous single gift in place instead of clearing the list.
        Assert.Single(Boot.Find<UIManager>().gifts);
    }

    /// <summary>Five gifts a page: an empty mailbox and a full first page are one page, both arrows locked.</summary>
    [Theory]
    [InlineData(0)]
    [InlineData(5)]
    public void MailboxPagingArithmetic(int gifts)
    {
        Boot.InMain();
        for (int i = 0; i < gifts; i++) PlayFabServer.GrantItem("Gift_DI1000");
        var m = Open<pop_mailbox>("Mail");
        Assert.True(Boot.Until(() => !m.loading.activeSelf, 0.1f));
        // With 0 and with exactly 5 gifts there is one page, so 5 does not spill onto a second
        // page.
        Assert.Equal(gifts, m.cellgiftobj.Count(c => c.activeSelf));
        // NextPage stays on page 1, and both arrows stay locked.
        m.NextPage();
        Assert.Equal("1", m.current.text);
        Assert.True(m.lockNext.activeSelf && m.lockBefore.activeSelf);
        // The mail badge shows only when there is at least one gift.
        Assert.Equal(gifts > 0, Boot.Find<UIManager>().mailnoti.activeSelf);
    }

    [Fact]
    public void RankingShowsBoardsOwnRankDetailsAndFriends()
    {
        var pm = Boot.InMain();
        // Two other players are created, with max stages 40 and 20 and cumulative stages 10 and
        // 90.
        PlayFabServer.CreatePlayer("Ann", new Dictionary<string, int> { { "Max Stage", 40 }, { "Cumulative Stage", 10 } });
        PlayFabServer.CreatePlayer("Ben", new Dictionary<string, int> { { "Max Stage", 20 }, { "Cumulative Stage", 90 } });
        // The player posts max 30 and cumulative 50, which ranks it second on both boards: 40, 30,
        // 20 and 90, 50, 10.
        Boot.GM.UpdateStatistic(new List<PlayFab.ClientModels.StatisticUpdate>
        {
            new PlayFab.ClientModels.StatisticUpdate { StatisticName = "Max Stage", Value = 30 },
            new PlayFab.ClientModels.StatisticUpdate { StatisticName = "Cumulative Stage", Value = 50 },
        });
        // This level appears as Lv.7 in the player's detail view below.
        Boot.My.Red_AtkLv = 7;
        var r = Open<Popup_rank>("Rank");
        Assert.False(r.loading.activeSelf);
        Assert.Equal(new[] { "Ann", "Tester", "Ben" }, r.rankcells1.Take(3).Select(c => c.Name.text));
        Assert.Equal(3, r.cellobjs1.Count(c => c.activeSelf));
        // The player's own row is the one colored yellow.
        Assert.Equal(Color.yellow, r.rankcells1[1].Name.color);
        Assert.Equal(new[] { "Ben", "Tester", "Ann" }, r.rankcells2.Take(3).Select(c => c.Name.text));
        Assert.Equal("90", r.rankcells2[0].Value.text);
        Assert.Equal("2", r.myrankcells1.Rank.text);
        Assert.Equal("30", r.myrankcells1.Value.text);
        Assert.Equal("2", r.myrankcells2.Rank.text);

        r.mycellobjs1.GetComponent<Button>().onClick.Invoke();
        Assert.True(Boot.Until(() => r.userInfo.activeSelf, 0.1f));
        Assert.Equal("Tester", r.userName.text);
        Assert.Equal("Lv.7", r.atklv.text);
        Assert.Equal("+0", r.Eq_Echant[0].text);
        // Tapping the cumulative leader loads that player's details: rank 1 on cumulative, rank 3
        // on max, max stage 20.
        r.rankcells2[0].GetComponent<Button>().onClick.Invoke();
        Engine.Run(0.1f);
        Assert.Equal("Ben", r.userName.text);
        Assert.Equal("1", r.currentplayer_rank_cum.text);
        Assert.Equal("3", r.currentplayer_rank_max.text);
        Assert.Equal("20", r.currentplayer_stage_max.text);

        r.AddFriendPop();
        r.NickNameInput.text = "Nobody";
        // An unknown name keeps the add popup open with an error, while an existing name closes it
        // and adds the friend.
        r.AddFriend();
        Engine.Step();
        Assert.True(r.addpop.activeSelf);
        Assert.NotEqual("", r.F_errorMsg.text);
        r.NickNameInput.text = "Ann";
        r.AddFriend();
        Engine.Run(0.1f);
        Assert.False(r.addpop.activeSelf);
        // The friend list shows the friend above the player, who is always listed.
        Assert.Equal(new[] { "Ann", "Tester" }, r.rankcells3.Where(c => c.gameObject.activeSelf).Select(c => c.Name.text));
        Assert.True(r.AddBtn.activeSelf);
        // Delete removes the friend from the list and from the server's friend list, leaving only
        // the player's own row.
        r.rankcells3[0].transform.Find("Delete").GetComponent<Button>().onClick.Invoke();
        Engine.Run(0.1f);
        Assert.Equal(new[] { "Tester" }, r.rankcells3.Where(c => c.gameObject.activeSelf).Select(c => c.Name.text));
        Assert.Empty(PlayFabServer.Player().Friends);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RankingOffTheNetworkHidesItsLoadingMarks()
    {
        Boot.InMain();
        // Both leaderboard calls are blocked, so both loading marks must still hide.
        PlayFabServer.Unreachable.Add("GetLeaderboard");
        PlayFabServer.Unreachable.Add("GetFriendLeaderboard");
        var r = Open<Popup_rank>("Rank");
        Engine.Run(0.1f);
        Assert.False(r.loading.activeSelf);
        Assert.False(r.fri_loading.activeSelf);
    }

    /// <summary>
    /// Store buttons are found by path under the Tap_Select0 object's Store child.
    /// </summary>
    static Button StoreButton(string path) => Boot.Find<Tap_Select0>().transform.Find("Store/" + path).GetComponent<Button>();

    [Fact]
    public void StoreSellsGoldBottlesAndEquipmentForDiamondsAndEquipmentForAnAd()
    {
        var pm = Boot.InMain();
        var ui = Boot.Find<UIManager>();
        var my = Boot.My;
        // Tab 6 opens the store, and a short run lets it build its labels.
        Boot.Find<Tap_Select0>().SelectTap(6);
        Engine.Run(0.05f);
        var store = Boot.Find<tap_store>();
        // The gold label shows 2000 as 2A in this notation, just as the return test shows 9800 as
        // 9.8A.
        Assert.Equal("2A", ui.DiaToGoldLabel0.text);
        // 100 for gold, 50 for the bottle and 500 for the ring total 650, so the balance reaches
        // exactly 0 after the third purchase.
        SetDia(100 + 50 + 500);

        StoreButton("Gold0").onClick.Invoke();
        Assert.True(Boot.Until(() => ui.PopUpAskDia.activeSelf, 0.1f));
        Assert.Equal("100", ui.PopUpAskDiaLabel.text);
        // OkDia confirms the diamond prompt, which is what carries out each purchase.
        Boot.OkDia();
        Assert.False(ui.PopUpAskDia.activeSelf);
        Assert.Equal(2000L, (long)my.Gold);
        Assert.Equal("2A", ui.gotGoldLabel.text);

        StoreButton("Bottle").onClick.Invoke();
        Boot.OkDia();
        // The bottle purchase sets material 0 to 100.
        Assert.Equal(100, (int)Boot.GM.MaterialImgs[0].Value);
        Assert.True(ui.purcom.activeSelf);

        // The item count is taken before buying, so each equipment purchase can be checked as +1.
        int items = Boot.GM.ItemQuantity();
        StoreButton("EquipBox/Ring").onClick.Invoke();
        Boot.OkDia();
        Assert.Equal(0, Dia);
        Assert.Equal(items + 1, Boot.GM.ItemQuantity());
        Assert.True(ui.GetItemPop.activeSelf);
        Assert.EndsWith(" Ring", ui.GetItemName.text);
        Assert.Equal(1, (int)my.Quest_GetEquip);

        // The ad's equipment: no diamonds, then 10 minutes of lock on the server's clock.
        ui.GetItemPop.SetActive(false);
        Assert.False(store.timeLock.activeSelf);
        StoreButton("EquipAds/Shield").onClick.Invoke();
        // The wait is longer here because the ad and the grant must finish before the item popup
        // opens.
        Assert.True(Boot.Until(() => ui.GetItemPop.activeSelf, 0.5f));
        Assert.Equal(items + 2, Boot.GM.ItemQuantity());
        // Two shields means the starting one plus the one granted by the ad.
        Assert.Equal(2, PlayFabServer.Player().Inventory.Count(i => i.ItemClass == "Shield"));
        // Watching the ad counts toward the daily video quest.
        Assert.Equal(1, (int)my.quest_data_daily[(int)quest_type.Video]);
        Engine.Run(0.05f);
        Assert.True(store.timeLock.activeSelf);
        // The lock counts down from 10 minutes, so just after the ad it reads 09:5x.
        Assert.StartsWith("09:5", store.nextresetLabel.text);
        // Moving the server clock 10 minutes ahead and calling CheckDay makes the game read the
        // new time, which lifts the lock.
        PlayFabServer.ShiftTime(TimeSpan.FromMinutes(10));
        pm.CheckDay();
        Engine.Run(0.05f);
        Assert.False(store.timeLock.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>The ad's equipment off the network, at the server's time, the granting script or the inventory after it: the overlay closes.</summary>
    [Theory]
    [InlineData("GetTime")]
    [InlineData("ExecuteCloudScript")]
    [InlineData("GetUserInventory")]
    public void AdEquipmentOffTheNetworkClosesOverlay(string api)
    {
        Boot.InMain();
        Boot.Find<Tap_Select0>().SelectTap(6);
        Engine.Run(0.05f);
        // Each case blocks one call of the ad-equipment chain: the time check, the grant script or
        // the inventory read.
        PlayFabServer.Unreachable.Add(api);
        StoreButton("EquipAds/Shield").onClick.Invoke();
        Engine.Run(0.1f);
        Assert.False(Boot.Loading);
        Assert.False(Boot.Find<UIManager>().GetItemPop.activeSelf);
    }

    /// <summary>Random.value draws the next roll; the seed that gives a roll in [lo, hi) is found and set.</summary>
    static void NextRoll(float lo, float hi)
    {
        // Seeds are tried from 0 upward until the first value falls in [lo, hi), and the loop has
        // no other exit.
        for (int s = 0; ; s++)
        {
            UnityEngine.Random.InitState(s);
            float v = UnityEngine.Random.value;
            // Reinitialising with the same seed rewinds the sequence, so the game's next
            // Random.value is the value that passed.
            UnityEngine.Random.InitState(s);
            if (v >= lo && v < hi) return;
        }
    }

    /// <summary>
    /// The free gift buttons: a roll against gold, red gem and diamond shares (normal 50/40/8, boss
    /// 0/60/38, equipment above; with a full bag 90/10/0 and 0/50/50), then the ad, then the reward.
    /// </summary>
    [Theory]
    [InlineData(false, false, 0.2f, 0.5f, "Gold")]
    [InlineData(false, false, 0.6f, 0.9f, "RedGem")]
    [InlineData(false, false, 0.92f, 0.98f, "Dia")]
    [InlineData(false, false, 0.99f, 1f, "Eq")]
    [InlineData(false, true, 0.6f, 0.9f, "Gold")]
    [InlineData(false, true, 0.92f, 1f, "RedGem")]
    [InlineData(true, false, 0f, 0.6f, "RedGem")]
    [InlineData(true, false, 0.61f, 0.97f, "Dia")]
    [InlineData(true, false, 0.99f, 1f, "Eq")]
    [InlineData(true, true, 0.51f, 1f, "Dia")]
    public void AdGiftRewardFollowsRollThresholds(bool boss, bool fullBag, float lo, float hi, string gift)
    {
        Boot.InMain();
        var ui = Boot.Find<UIManager>();
        var my = Boot.My;
        // Stage 100 sets the size of the gold, red gem and diamond rewards checked below.
        my.StageNum = 100;
        if (fullBag)
        {
            // The bag is filled to 50 items, the count the full-bag cases treat as full.
            for (int i = Boot.GM.ItemQuantity(); i < 50; i++) PlayFabServer.GrantItem("Weapon0");
            ui.InventoryReload();
            Assert.True(Boot.Until(() => Boot.GM.ItemQuantity() == 50, 0.1f));
        }
        var button = boss ? ui.FreeGift2 : ui.FreeGift;
        // The ad-box flag and the button must both be set; the click clears both.
        if (boss) my.AdsBoxBoss = true; else my.AdsBox = true;
        button.SetActive(true);
        // In the normal case a roll of 0.95 is above 0.5 + 0.4 = 0.9 and below 0.98, so it gives
        // diamonds.
        NextRoll(lo, hi);
        button.GetComponent<Button>().onClick.Invoke();
        Assert.False(button.activeSelf);
        Assert.False(boss ? my.AdsBoxBoss : my.AdsBox);
        Assert.True(ui.VideoPop.activeSelf);
        // Exactly one gift object may show, and it must be the expected one.
        var shown = new[] { "Eq", "Gold", "RedGem", "Dia" }.Where(n => ui.VideoPop.transform.Find("GiftObj_" + n).gameObject.activeSelf);
        Assert.Equal(new[] { gift }, shown);
        string label = gift == "Eq" ? null : ui.VideoPop.transform.Find("GiftObj_" + gift + "/GiftLabel_" + gift).GetComponent<Text>().text;
        int items = PlayFabServer.Player().Inventory.Count;

        ui.VideoPop.transform.Find("Ok").GetComponent<Button>().onClick.Invoke();
        Assert.True(Boot.Until(() => ui.gotPop.activeSelf || ui.GetItemPop.activeSelf, 0.5f));
        Assert.False(ui.VideoPop.activeSelf);
        Assert.Equal(1, (int)my.quest_data_daily[(int)quest_type.Video]);
        if (gift == "Gold") Assert.Equal(label, GameManager.ToKMB(my.Gold));
        // At stage 100 the red gem reward is either 500 or 600.
        if (gift == "RedGem") Assert.Contains((long)my.RedGem, new long[] { 500, 600 });
        if (gift == "RedGem") Assert.Equal(label, GameManager.ToKMB(my.RedGem));
        if (gift == "Dia") Assert.InRange(Dia, 2, 19);
        if (gift == "Dia") Assert.Equal(label, ui.gotDiaLabel.text);
        // Only the equipment gift adds a server inventory item; the other gifts leave the count as
        // it was.
        Assert.Equal(gift == "Eq" ? items + 1 : items, PlayFabServer.Player().Inventory.Count);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FreeRedGemsAreRolledOnceAndPaidAsShown()
    {
        Boot.InMain();
        var ui = Boot.Find<UIManager>();
        Boot.My.StageNum = 500;
        // Stage 500 puts the free amount between 270 and 360.
        ui.ShowRedGemBtn();
        ui.FreeRedgemObj.GetComponent<Button>().onClick.Invoke();
        Assert.False(ui.FreeRedgemObj.activeSelf);
        Assert.True(ui.FreeRedGem_pop.activeSelf);
        int shown = int.Parse(ui.FreeRedGemLabel.text);
        Assert.InRange(shown, 270, 360);
        // FreeRedgem stays true while the popup is open and is cleared once the shown amount is
        // paid.
        Assert.True(Boot.My.FreeRedgem);
        ui.FreeRedGem_pop.transform.Find("Ok").GetComponent<Button>().onClick.Invoke();
        Engine.Step();
        Assert.False(ui.FreeRedGem_pop.activeSelf);
        Assert.False(Boot.My.FreeRedgem);
        // The amount paid equals the amount shown, so the roll is made once, when the popup opens.
        Assert.Equal(shown, (long)Boot.My.RedGem);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>500 diamonds for a new name: refused when short or taken, refunded when the name is taken before the rename.</summary>
    [Fact]
    public void NicknameChangeCostsFiveHundredDiamondsAndRefundsWhenTaken()
    {
        Boot.InMain();
        var ui = Boot.Find<UIManager>();
        PlayFabServer.CreatePlayer("Taken");
        SetDia(600);
        // The reload makes the game's Diamond read the 600 set on the server before any rename is
        // tried.
        ui.InventoryReload();
        Assert.True(Boot.Until(() => Boot.GM.Diamond == 600, 0.1f));
        void Try(string name) { ui.NickNameInput.text = name; ui.TryChangeNickName(); Engine.Step(); }

        Try("ab");
        Assert.Equal("The nickname is too short.", ui.nickerror.text);
        Try("Taken");
        Assert.True(ui.NickNameErrorObj.activeSelf);
        Assert.Equal("This nickname is not available.", ui.nickerror.text);
        // A taken name is refused before any diamonds are asked for.
        Assert.False(ui.PopUpAskDia.activeSelf);

        Try("Racer");
        Assert.True(Boot.Until(() => ui.PopUpAskDia.activeSelf, 0.1f));
        Assert.False(ui.NickNameErrorObj.activeSelf);
        Assert.Equal("500", ui.PopUpAskDiaLabel.text);
        // The name is taken after the check but before the confirmation, so the rename fails at
        // confirmation.
        PlayFabServer.CreatePlayer("Racer");
        Boot.OkDia();
        Assert.True(ui.NickNameErrorObj.activeSelf);
        // The failed rename refunds the 500, leaving the balance at 600 and the display name
        // unchanged.
        Assert.Equal(600, Dia);
        Assert.Equal("Tester", PlayFabServer.Player().DisplayName);

        // The nickname panel is reopened because the refused rename left it in a state the next
        // try must start from.
        ui.NickNameObj.SetActive(true);
        Try("Winner");
        Boot.OkDia();
        // 600 - 500 = 100 once the rename succeeds.
        Assert.Equal(100, Dia);
        Assert.Equal("Winner", PlayFabServer.Player().DisplayName);
        Assert.Equal("Winner", ui.playerName.text);
        Assert.False(ui.NickNameObj.activeSelf);

        // With 100 left, the 500 cost cannot be met, so no prompt opens and the name stays.
        Try("Another");
        Assert.False(ui.PopUpAskDia.activeSelf);
        Assert.Equal("Winner", PlayFabServer.Player().DisplayName);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>Back to stage 1 for red gems: 800 at stage 20, 9,800 at 100, locked below 20; the advanced artifact adds its percent; doubled for 300 diamonds.</summary>
    [Theory]
    [InlineData(19, 0, false, "0", 0)]
    [InlineData(100, 0, false, "9.8A", 9800)]
    [InlineData(100, 2, false, "9.8A+980", 10780)]
    [InlineData(20, 2, true, "800+80", 1760)]
    public void ReturnPaysRedGemsByStage(int stage, int artifact, bool doubled, string label, long gems)
    {
        var pm = Boot.InMain();
        var my = Boot.My;
        my.StageNum = stage;
        // Artifact level 2 adds 10%: 9,800 + 980 = 10,780, and at stage 20, 800 + 80 = 880,
        // doubled to 1,760.
        my.Ad_ArtifactsLevel[2] = artifact;
        my.Gold = 5000;
        my.AtkLv = 9;
        SetDia(300);
        var r = Open<Popup_Return>("Return");
        Assert.Equal(label, r.rewardLabel.text);
        Assert.Equal("STAGE " + stage, r.stageLabel.text);
        // Below stage 20 the return is locked, and the popup stays open with nothing paid.
        Assert.Equal(stage < 20, r.Lock.activeSelf);
        Assert.False(r.lock2.activeSelf);

        r.transform.Find(doubled ? "ReturnDouble" : "Return").GetComponent<Button>().onClick.Invoke();
        // The doubled return waits for the 300-diamond confirmation, while the plain one only
        // needs a short run.
        if (doubled) Boot.OkDia(); else Engine.Run(0.05f);
        Assert.Equal(gems, (long)my.RedGem);
        Assert.Equal(stage < 20, r.gameObject.activeSelf);
        // Doubling spends all 300 diamonds, and the plain return leaves them untouched.
        Assert.Equal(doubled ? 0 : 300, Dia);
        if (stage < 20) return;
        // A return resets stage to 1, gold and attack level to 0, counts one return and one daily
        // return quest, and refills HP.
        Assert.Equal(1L, (long)my.StageNum);
        Assert.Equal(0L, (long)my.Gold);
        Assert.Equal(0, (int)my.AtkLv);
        Assert.Equal(1, (int)my.player_return);
        Assert.Equal(1, (int)my.quest_data_daily[(int)quest_type.Return]);
        Assert.Equal(pm.MaxHP(), pm.CurrentHP);
        // The reset stage is saved to stagejson on the server.
        Assert.Contains("\"StageNum\":1", PlayFabServer.Player().Data["stagejson"].Value);
        Assert.Empty(Engine.Exceptions);
    }
}

/*
 * Drives the diamond-priced collection tabs of Main through their public methods, each test
 * starting a fresh guest with Boot.InMain. Diamonds are set straight on the PlayFabServer player's
 * "DI" balance. A purchase opens UIManager's confirmation popup, and Confirm checks the shown
 * price and that a chosen counter rises by exactly one only after OK. Tests then read labels, the
 * live Data object and the JSON saved on the server ("buffjson", "cosjson") to see the change both
 * shown and persisted. Most end by asserting that the engine logged no exceptions.
 */
using System;
using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

/// <summary>Artifacts, advanced artifacts, summons, costumes and mounts, all bought with diamonds.</summary>
public class CollectionTests
{
    /// <summary>Opens a tab of the tab bar (3 summons, 4 costumes, 5 artifacts) and its sub-tab (1 advanced).</summary>
    static T Open<T>(int tab, int sub = 0) where T : UnityEngine.Object
    {
        // The sub-tab bar is looked up after the top tab is chosen and may be absent, so Unity's
        // implicit bool guards it; the Step gives the opened panel a frame before Find picks its
        // component.
        Boot.Find<Tap_Select0>().SelectTap(tab);
        var sel = Boot.Find<Tap_Select>();
        if (sel) sel.SelectTap(sub);
        Engine.Step();
        return Boot.Find<T>();
    }

    static int Diamonds
    {
        // Reads and writes the server-side balance, not the client's; GameManager.Diamond only
        // follows through the game's own calls, which the artifact test checks after a charge.
        get { return PlayFabServer.Player().VirtualCurrency["DI"]; }
        set { PlayFabServer.Player().VirtualCurrency["DI"] = value; }
    }

    /// <summary>The confirmation popup shows the price; nothing changes until OK, which charges it.</summary>
    static void Confirm(string price, Func<int> level)
    {
        var ui = Boot.Find<UIManager>();
        // The popup must appear within 0.1 s of the buy or upgrade call.
        Assert.True(Boot.Until(() => ui.PopUpAskDia.activeSelf, 0.1f));
        Assert.Equal(price, ui.PopUpAskDiaLabel.text);
        // Sampled before OK so that the +1 proves the change happens on OK, not when the popup
        // opens; the counter may be a sum of levels, one slot's level or a count of owned items.
        int before = level();
        Boot.OkDia();
        Assert.False(ui.PopUpAskDia.activeSelf);
        Assert.Equal(before + 1, level());
    }

    [Fact]
    public void DiscoverAndUpgradeArtifactsForDiamonds()
    {
        Boot.InMain();
        var art = Open<Tap_Artifacts>(5);
        var my = Boot.My;
        // Summing every artifact level makes a discovery raise the total by one whichever artifact
        // the seeded draw picks.
        Func<int> total = () => my.ArtifactsLevel.Sum(l => (int)l);
        // 600 pays the 200 discovery and one 300 upgrade, leaving 100, which is too little for the
        // next upgrade, so no popup opens at the end of this block.
        Diamonds = 600;
        art.DiscoverArti();
        Confirm("200", total);
        // After one discovery the drawn artifact is the only one at level 1, so FindIndex locates
        // it.
        int k = Array.FindIndex(my.ArtifactsLevel, l => l == 1);
        Assert.True(art.resultPop.activeSelf);
        Assert.Equal(LocalizeManager.Instance.translate("artititle" + k), art.result_title.text);
        Assert.Equal("Lv.1", art.cells[k].Lv.text);
        Assert.Equal(400, Diamonds);
        Assert.Equal(400, (int)Boot.GM.Diamond);

        art.Upgrade(k);
        Confirm("300", () => my.ArtifactsLevel[k]);
        Assert.Equal(100, Diamonds);
        Assert.Equal("Lv.2", art.cells[k].Lv.text);
        // The saved buffjson must hold the current level array, so the upgrade reached the server
        // and not just the client.
        Assert.Contains("\"ArtifactsLevel\":[" + string.Join(",", my.ArtifactsLevel.Select(l => (int)l)), PlayFabServer.Player().Data["buffjson"].Value);
        art.Upgrade(k);
        Engine.Run(0.05f);
        Assert.False(Boot.Find<UIManager>().PopUpAskDia.activeSelf);

        // At 20 each the draw closes and no upgrade is offered.
        for (int i = 0; i < 11; i++) my.ArtifactsLevel[i] = 20;
        // With all 11 artifacts at 20 (total 220), neither a discovery nor an upgrade opens the
        // popup even with 10000 diamonds, and the total is unchanged.
        Diamonds = 10000;
        art.DiscoverArti();
        art.Upgrade(0);
        Engine.Run(0.05f);
        Assert.True(art.maxlockTotal.activeSelf);
        Assert.False(Boot.Find<UIManager>().PopUpAskDia.activeSelf);
        Assert.Equal(220, total());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AdvancedArtifactUpgradeForDiamonds()
    {
        Boot.InMain();
        var adv = Open<Tap_AdvancedArti>(5, 1);
        var my = Boot.My;
        Diamonds = 600;
        // Slot 4 at level 0 is priced 500 and adds 20%; after one level the description gains the
        // green +20% and the next price reads 750.
        Assert.Equal("500", adv.cells[4].LvUpPrice.text);
        Assert.Equal("+20%", adv.cells[4].LvUpDesc.text);
        adv.Upgrade(4);
        Confirm("500", () => my.Ad_ArtifactsLevel[4]);
        Assert.Equal(100, Diamonds);
        Assert.Equal("Lv.1", adv.cells[4].Lv.text);
        Assert.EndsWith("<color=#00FF41FF> +20%</color>", adv.cells[4].Desc.text);
        Assert.Equal("750", adv.cells[4].LvUpPrice.text);

        // Slot 8 at level 50 gets no confirmation popup even with 100000 diamonds.
        my.Ad_ArtifactsLevel[8] = 50;
        Diamonds = 100000;
        adv.Upgrade(8);
        Assert.False(Boot.Find<UIManager>().PopUpAskDia.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SummonBoughtThenUpgraded()
    {
        Boot.InMain();
        var sum = Open<Tab_Summons>(3);
        var my = Boot.My;
        Diamonds = 150;
        // Summon 0 starts locked and priced as a BUY for 100; buying is the step from level 0 to 1
        // through the same Confirm.
        Assert.True(sum.locks[0].activeSelf);
        Assert.Equal("BUY", sum.cells[0].LvUpDesc.text);
        Assert.Equal("100", sum.cells[0].LvUpPrice.text);
        sum.UpgradeSummon(0);
        Confirm("100", () => my.SummonsLv[0]);
        Assert.Equal(50, Diamonds);
        Assert.False(sum.locks[0].activeSelf);
        Assert.Equal("Lv.1", sum.cells[0].Lv.text);
        Assert.Equal("+10%", sum.cells[0].LvUpDesc.text);
        // The level-2 price of 70 is above the 50 left, so the second UpgradeSummon opens no
        // popup.
        Assert.Equal("70", sum.cells[0].LvUpPrice.text);
        // SummonsLv is saved as four entries, one per summon type.
        Assert.Contains("\"SummonsLv\":[1,0,0,0]", PlayFabServer.Player().Data["buffjson"].Value);
        sum.UpgradeSummon(0);
        Engine.Run(0.05f);
        Assert.False(Boot.Find<UIManager>().PopUpAskDia.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>A summon upgrade charged at the comments' worked example, and nothing past the cap.</summary>
    [Fact]
    public void DiamondPricesFollowTheWorkedExamples()
    {
        Boot.InMain();
        var my = Boot.My;
        var sum = Open<Tab_Summons>(3);
        // Each tuple is a summon type, the level set before the call, and the expected charge;
        // type 3 at 19 costs 1720, and type 2 at 20 costs nothing, so OK is not pressed and the
        // balance must stay at 5000.
        var summons = new (int type, int level, int price)[] { (3, 19, 1720), (2, 20, 0) };
        foreach (var (type, level, price) in summons)
        {
            my.SummonsLv[type] = level;
            Diamonds = 5000;
            sum.UpgradeSummon(type);
            if (price > 0) Boot.OkDia();
            Assert.Equal(5000 - price, Diamonds);
        }
    }

    [Fact]
    public void CostumePreviewBuyAndEquip()
    {
        var pm = Boot.InMain();
        var tc = Open<Tap_costume>(4);
        var my = Boot.My;
        Diamonds = 600;
        // Hair cell 2 is unowned; Show previews its sprite on the tab's preview image without
        // changing the worn hair.
        var cell = tc.hair[2];
        Assert.True(cell.BuyObj.activeSelf);
        cell.Show();
        Assert.True(cell.SelectedObj.activeSelf);
        Assert.Same(pm.Cos_Hair[2], tc.HairShow.sprite);
        Assert.Equal(0, (int)my.Cos_Current_hair);

        // Buying also wears the item: current hair becomes 2 and the player's renderer takes its
        // sprite.
        cell.Buy();
        Confirm("300", () => my.Cos_hair.Count(o => o));
        Assert.Equal(300, Diamonds);
        Assert.Equal(2, (int)my.Cos_Current_hair);
        Assert.Same(pm.Cos_Hair[2], pm.HairRenderer.sprite);
        Assert.True(cell.EquippedObj.activeSelf);
        // Buying hair 1 wears it in turn, so cell 2 falls back to Equip; Equip then switches back
        // and the step lets cosjson be saved with hair 2.
        tc.hair[1].Buy();
        Boot.OkDia();
        Assert.Equal(1, (int)my.Cos_Current_hair);
        Assert.True(cell.EquipObj.activeSelf);
        cell.Equip();
        Engine.Step();
        Assert.Equal(2, (int)my.Cos_Current_hair);
        Assert.True(cell.EquippedObj.activeSelf);
        Assert.True(tc.hair[1].EquipObj.activeSelf);
        Assert.Contains("\"Cos_Current_hair\":2", PlayFabServer.Player().Data["cosjson"].Value);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void MountBuyUnmountAndMount()
    {
        var pm = Boot.InMain();
        var tc = Open<Tap_costume>(4);
        var my = Boot.My;
        // Sub-tab 3 of the costume panel holds the mounts.
        tc.SelectTap(3);
        Diamonds = 500;
        var cell = tc.mount[1];
        Assert.True(cell.BuyObj.activeSelf);
        // Mount 1 takes all 500 diamonds; buying it also rides it, showing the mount renderer with
        // its Image1 sprite.
        cell.Buy();
        Confirm("500", () => my.Cos_Mount.Count(o => o));
        Assert.Equal(0, Diamonds);
        Assert.True(my.isMount);
        Assert.Equal(1, (int)my.Cos_Current_Mount);
        Assert.True(pm.MountRenderer.gameObject.activeSelf);
        Assert.Same(pm.Mounts[1].Image1, pm.MountRenderer.sprite);
        Assert.True(cell.EquippedObj.activeSelf);

        // UnMount and Mount only toggle riding: the mount stays owned, its cell switching between
        // Equip and Equipped, and isMount ends saved as true.
        cell.UnMount();
        Assert.False(my.isMount);
        Assert.False(pm.MountRenderer.gameObject.activeSelf);
        Assert.True(cell.EquipObj.activeSelf);
        cell.Mount();
        Assert.True(my.isMount);
        Assert.True(cell.EquippedObj.activeSelf);
        Assert.Contains("\"isMount\":true", PlayFabServer.Player().Data["cosjson"].Value);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// The worn costume reads Equipped even unowned, an owned one Equip, others Buy; a mount above
    /// the best stage reads Lock even when owned, the ridden one Equipped, others owned Equip.
    /// </summary>
    [Fact]
    public void CostumeAndMountStatesFollowOwnershipAndStage()
    {
        Boot.InMain();
        var tc = Open<Tap_costume>(4);
        var my = Boot.My;
        my.Cos_hair[5] = true;
        my.Cos_Mount[3] = my.Cos_Mount[1] = true;
        my.MaxStage = 9;
        // Single throws unless exactly one state object is active; the helpers return its
        // GameObject name, which differs from the field (EquipObj is named "Mount", EquippedObj
        // "UnMount"), hence the expected strings.
        string Hair(int i) => new[] { tc.hair[i].BuyObj, tc.hair[i].EquipObj, tc.hair[i].EquippedObj }.Single(o => o.activeSelf).name;
        string Mount(int i) => new[] { tc.mount[i].BuyObj, tc.mount[i].EquipObj, tc.mount[i].EquippedObj, tc.mount[i].LockObj }.Single(o => o.activeSelf).name;
        // SelectTap rebuilds the cells, so data changed directly only shows after it.
        tc.SelectTap(0);
        Assert.Equal(new[] { "EquippedObj", "Buy", "Equip" }, new[] { Hair(0), Hair(4), Hair(5) });
        tc.SelectTap(3);
        // With MaxStage 9, owned mount 3 shows the lock with its required "STAGE 10"; at MaxStage
        // 10 and ridden it reads UnMount, and no longer ridden it reads Mount.
        Assert.Equal(new[] { "LockObj", "Mount", "Buy" }, new[] { Mount(3), Mount(1), Mount(4) });
        Assert.Equal("STAGE 10", tc.mount[3].LockObj.transform.Find("desc").GetComponent<UnityEngine.UI.Text>().text);
        my.MaxStage = 10;
        my.isMount = true;
        my.Cos_Current_Mount = 3;
        tc.SelectTap(3);
        Assert.Equal(new[] { "UnMount", "Mount", "Buy" }, new[] { Mount(3), Mount(1), Mount(4) });
        my.isMount = false;
        tc.SelectTap(3);
        Assert.Equal("Mount", Mount(3));
    }
}

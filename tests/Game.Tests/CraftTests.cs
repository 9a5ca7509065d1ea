/*
 * Exercises the alchemy, sell and laboratory tabs of Main, each test starting a fresh guest.
 * Materials are written straight into GameManager.MaterialImgs slots and read back with Stock,
 * while crafted counts, quest counters and red gems are read from the player's Data. Taps and
 * holds on the craft button go through EventSystem.Press and Release, with Engine.Run supplying
 * the held time. Red gems pay for the laboratory and are earned by selling.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>Crafting potions and scrolls, selling them, the laboratory.</summary>
public class CraftTests
{
    /// <summary>Opens a tab of the tab bar (1 alchemy, 2 laboratory) and, for alchemy, its sub-tab (1 sell).</summary>
    static T Open<T>(int tab, int sub = 0) where T : Object
    {
        Boot.Find<Tap_Select0>().SelectTap(tab);
        // Only a positive sub-tab touches the second tab bar, so the alchemy panel is opened on
        // its default sub-tab unless sell (1) is asked for.
        if (sub > 0) Boot.Find<Tap_Select>().SelectTap(sub);
        Engine.Step();
        return Boot.Find<T>();
    }

    /// <summary>Stock of the three heal potion materials (slots 0, 2, 3; one, two and two a potion).</summary>
    static void HealMaterials(int bottles, int herbs, int slimes)
    {
        var m = Boot.GM.MaterialImgs;
        // With one bottle, two herbs and two slimes a potion, (8, 16, 16) makes exactly 8 potions
        // and empties all three slots together.
        m[0].Value = bottles;
        m[2].Value = herbs;
        m[3].Value = slimes;
    }

    /// <summary>
    /// Returns the stock of the given slots in the order given, as ints.
    /// </summary>
    static int[] Stock(params int[] slots) => System.Array.ConvertAll(slots, i => (int)Boot.GM.MaterialImgs[i].Value);

    [Fact]
    public void CraftOnceHoldToCraftAndCraftAll()
    {
        Boot.InMain();
        var al = Open<Tap_Alchemist>(1);
        var ui = Boot.Find<UIManager>();
        var my = Boot.My;
        HealMaterials(8, 16, 16);
        al.SelectCraft((int)CraftType.Heal);
        Assert.True(al.selected[0].activeSelf);
        // The label reads stock over amount needed per potion for the first material.
        Assert.Equal("8/1", al.MaterialNum1.text);
        Assert.True(al.isEnoughAlert[0].activeSelf);

        // A tap is a press and a release: one craft.
        var craft = al.transform.Find("Make/CraftBtn").gameObject;
        EventSystem.Press(craft);
        EventSystem.Release();
        // One craft counts in the potion total, in the craft quest counter and in the quickbar
        // label, and takes 1, 2 and 2 materials.
        Assert.Equal(1, (int)my.CraftItemNum[0]);
        Assert.Equal(new[] { 7, 14, 14 }, Stock(0, 2, 3));
        Assert.Equal(1, (int)my.Quest_CraftNum);
        Assert.Equal("1", ui.quickbarNum[0].text);
        Assert.Equal("7/1", al.MaterialNum1.text);

        // Held: one at once, then one every 0.1 s after 0.5 s, until the materials run out.
        EventSystem.Press(craft);
        // At 0.3 s only the immediate craft has happened (total 2); by 1.5 s the repeats have used
        // the remaining 6 potions' worth, stopping at 8 with every slot empty.
        Engine.Run(0.3f);
        Assert.Equal(2, (int)my.CraftItemNum[0]);
        Engine.Run(1.2f);
        Assert.Equal(8, (int)my.CraftItemNum[0]);
        Assert.Equal(new[] { 0, 0, 0 }, Stock(0, 2, 3));
        Assert.True(al.nomat.activeSelf);
        // Restocking while the button is still held crafts nothing more during that press.
        HealMaterials(3, 6, 7);
        Engine.Run(0.3f);
        EventSystem.Release();
        Assert.Equal(8, (int)my.CraftItemNum[0]);

        // CraftAll makes as many as the scarcest material allows: 3 bottles, 6/2 herbs and 7/2
        // slimes give 3, leaving one slime and a total of 11.
        al.CraftAll();
        Assert.Equal(11, (int)my.CraftItemNum[0]);
        Assert.Equal(new[] { 0, 0, 1 }, Stock(0, 2, 3));
        Assert.Equal(11, (int)my.Quest_CraftNum);
        Assert.Equal("11", ui.quickbarNum[0].text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CraftIsRefusedWithoutEveryMaterialAndSpendsNothing()
    {
        Boot.InMain();
        var al = Open<Tap_Alchemist>(1);
        // One slime is short of the two needed, so the tap, CraftAll and a hold past 0.5 s must
        // all spend nothing.
        HealMaterials(5, 5, 1);
        al.SelectCraft((int)CraftType.Heal);
        Assert.True(al.nomat.activeSelf);
        Assert.False(al.isEnoughAlert[0].activeSelf);
        al.CraftItem();
        al.CraftAll();
        EventSystem.Press(al.transform.Find("Make/CraftBtn").gameObject);
        Engine.Run(0.7f);
        EventSystem.Release();
        Assert.Equal(new[] { 5, 5, 1 }, Stock(0, 2, 3));
        Assert.Equal(0, (int)Boot.My.CraftItemNum[0]);
        Assert.Equal(0, (int)Boot.My.Quest_CraftNum);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SellPotionsForRedGems()
    {
        Boot.InMain();
        var sell = Open<Tap_Sell>(1, 1);
        var my = Boot.My;
        my.CraftItemNum[4] = 4;
        sell.SelectCraft(4);
        Assert.True(sell.selected[4].activeSelf);
        Assert.Equal("4", sell.quickbarNum[4].text);
        // The lock covers the sell button while the chosen amount is 0.
        Assert.True(sell.Lock_obj.activeSelf);
        for (int i = 0; i < 4; i++) sell.AddNum();
        Assert.Equal("4", sell.currentItemNumLabel.text);
        // Four potions of slot 4 pay 60, 15 each; after selling, the stock and amount return to 0
        // and the lock shows again.
        Assert.Equal("60", sell.SellReward.text);
        Assert.False(sell.Lock_obj.activeSelf);
        long gems = my.RedGem;
        sell.Sell();
        Assert.Equal(gems + 60, (long)my.RedGem);
        Assert.Equal(0, (int)my.CraftItemNum[4]);
        Assert.Equal("0", sell.currentItemNumLabel.text);
        Assert.Equal("0", Boot.Find<UIManager>().quickbarNum[4].text);
        Assert.True(sell.Lock_obj.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>The amount wraps past the stock and below zero, is clamped when the stock drops, and the sell-price artifact adds its percent.</summary>
    [Fact]
    public void SellAmountWrapsClampsAndCountsTheArtifactBonus()
    {
        var pm = Boot.InMain();
        var sell = Open<Tap_Sell>(1, 1);
        var my = Boot.My;
        my.CraftItemNum[3] = 2;
        sell.SelectCraft(3);
        // With a stock of 2, AddNum goes 1, 2, then wraps to 0, and SubNum from 0 wraps back to 2,
        // paying 16 at 8 each.
        for (int i = 0; i < 3; i++) sell.AddNum();
        Assert.Equal("0", sell.currentItemNumLabel.text);
        sell.SubNum();
        Assert.Equal("2", sell.currentItemNumLabel.text);
        Assert.Equal("16", sell.SellReward.text);
        // After the stock drops to 1, AddMaterial refreshes the panel and the amount is clamped to
        // 1, paying 8.
        my.CraftItemNum[3] = 1;
        pm.AddMaterial(0);
        Assert.Equal("1", sell.currentItemNumLabel.text);
        Assert.Equal("8", sell.SellReward.text);

        // Four slot-4 potions pay 60 plainly; with advanced artifact 7 at level 5 the payout is
        // 75, i.e. 25% more.
        my.Ad_ArtifactsLevel[7] = 5;
        my.CraftItemNum[4] = 4;
        sell.SelectCraft(4);
        sell.SubNum();
        Assert.Equal("75", sell.SellReward.text);
        long gems = my.RedGem;
        sell.Sell();
        Assert.Equal(gems + 75, (long)my.RedGem);
    }

    [Fact]
    public void LaboratoryMainResearchAndCraftLevels()
    {
        Boot.InMain();
        var lab = Open<Tap_Laboratory>(2);
        var my = Boot.My;
        my.RedGem = 10000;
        // Two main levels cost 2000 together, and the next is priced "4A"; as the later payments
        // show, A reads as thousands (4A is 4000).
        lab.UpgradeMain();
        lab.UpgradeMain();
        Assert.Equal(2, (int)my.MainResearchLv);
        Assert.Equal(8000L, (long)my.RedGem);
        Assert.Equal("Lv.2", lab.Total_Lab_Lv.text);
        Assert.Equal("4A", lab.Total_Lab_Lvup_Price.text);
        // A frame passes before the saved buffjson is read.
        Engine.Step();
        Assert.Contains("\"MainResearchLv\":2", PlayFab.PlayFabServer.Player().Data["buffjson"].Value);

        // Main level 2 allows research up to level 10: levels 1..10 cost 4140 together.
        for (int i = 0; i < 11; i++) lab.Upgrade_Research(0);
        // The eleventh call is refused at the cap of 10, so exactly 4140 is spent; level 10 shows
        // +50% and the max lock.
        Assert.Equal(10, (int)my.ResearchLevel[0]);
        Assert.Equal(8000L - 4140, (long)my.RedGem);
        Assert.Equal("Lv.10", lab.cells_other[0].Lv.text);
        Assert.Equal("<color=#00FF41FF>+50%</color>", lab.cells_other[0].Desc.text);
        Assert.True(lab.cells_other[0].MaxLock.activeSelf);

        lab.SelectTap(1);
        Assert.True(lab.taps[1].activeSelf);
        // Sub-tabs 1 and 2 list craft levels; raising Atk and Ice from 0 to 1 costs 120 together.
        lab.Upgrade_Craft((int)CraftType.Atk);
        Assert.Equal(1, (int)my.CraftLevel[1]);
        Assert.Equal("Lv.1", lab.cells_alche[1].Lv.text);
        lab.SelectTap(2);
        lab.Upgrade_Craft((int)CraftType.Ice);
        Assert.Equal(1, (int)my.CraftLevel[7]);
        Assert.Equal("Lv.1", lab.cells_alche[7].Lv.text);
        Assert.Equal(8000L - 4140 - 120, (long)my.RedGem);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>Sub-levels are capped at five per main level (none at main level 0), the main level at 20; prices as in the comments' examples.</summary>
    [Fact]
    public void LaboratoryCapsAndPricesFollowTheMainLevel()
    {
        Boot.InMain();
        var lab = Open<Tap_Laboratory>(2);
        var my = Boot.My;
        my.RedGem = 100000;
        // At main level 0 neither research nor craft levels can rise at all.
        lab.Upgrade_Research(0);
        lab.Upgrade_Craft(0);
        Assert.Equal(0, (int)my.ResearchLevel[0] + my.CraftLevel[0]);
        Assert.True(lab.cells_other[0].MaxLock.activeSelf);

        // Main level 4 caps sub-levels at 20, so from 19 one upgrade costs 1920 ("1.92A") and the
        // second is refused.
        my.MainResearchLv = 4;
        my.CraftLevel[1] = 19;
        lab.SelectTap(1);
        Assert.False(lab.cells_alche[1].MaxLock.activeSelf);
        Assert.Equal("1.92A", lab.cells_alche[1].LvUpPrice.text);
        lab.Upgrade_Craft(1);
        lab.Upgrade_Craft(1);
        Assert.Equal(20, (int)my.CraftLevel[1]);
        Assert.Equal(100000L - 1920, (long)my.RedGem);
        Assert.True(lab.cells_alche[1].MaxLock.activeSelf);

        my.MainResearchLv = 7;
        lab.SelectTap(0);
        // Main level 7 to 8 costs 19000; at 20 MainMax shows and UpgradeMain spends nothing.
        Assert.Equal("19A", lab.Total_Lab_Lvup_Price.text);
        lab.UpgradeMain();
        Assert.Equal(100000L - 1920 - 19000, (long)my.RedGem);
        my.MainResearchLv = 20;
        lab.SelectTap(0);
        Assert.True(lab.MainMax.activeSelf);
        lab.UpgradeMain();
        Assert.Equal(20, (int)my.MainResearchLv);
        Assert.Equal(100000L - 1920 - 19000, (long)my.RedGem);
    }
}

/*
 * Drives the equipment panel and the equipment book of Main on a fresh guest per test. Items are
 * granted on PlayFabServer and then pulled into GameManager's inventory, after which the bag is
 * rebuilt for one item type. The tests check the item popup's labels, equipping, enchant outcomes
 * under the Random seeded by Boot, and disassembly. Disassembly is also run with chosen server
 * calls made unreachable through PlayFabServer.Unreachable, checking what is paid and kept after
 * each failure.
 */
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The bag, the item popup, equip, enchant, disassemble, the equipment book.</summary>
public class EquipmentTests
{
    /// <summary>An item granted on the server, then the game's inventory reloaded as the mailbox does.</summary>
    static string Grant(string itemId)
    {
        // GrantItem returns the new instance id; the wait lasts until the reloaded client
        // inventory lists that id, at most 0.1 s.
        string id = PlayFabServer.GrantItem(itemId);
        Boot.Find<UIManager>().InventoryReload();
        Assert.True(Boot.Until(() => Boot.GM.Inventory.Inventory.Exists(i => i.ItemInstanceId == id), 0.1f));
        return id;
    }

    /// <summary>Shows one type in the bag and lets its rebuild finish.</summary>
    static void ShowBag(Tap_Equipment te, ItemType type)
    {
        // The bag's rebuild needs two frames before its cells can be read.
        te.SetTapType((int)type);
        Engine.Step();
        Engine.Step();
    }

    [Fact]
    public void BagByTypeItemPopupAndEquip()
    {
        Boot.InMain();
        var te = Boot.Find<Tap_Equipment>();
        string old = Boot.My.Eq_Weapon;
        string id = Grant("Weapon6");
        ShowBag(te, ItemType.Weapon);
        Assert.Equal(2, te.EqCellObjs.Count(o => o.activeSelf));
        // The new item is listed ahead of the starting weapon.
        Assert.Equal(new[] { id, old }, te.EqCells.Take(2).Select(c => c.Eq_ID));
        Assert.Equal("5/50", te.itemQuantity.text);

        te.EqCells[0].OpenPop();
        Assert.True(te.eqPop.activeSelf);
        Assert.Equal("Knight's Blade", te.eqPop_name.text);
        Assert.Equal("Magic", te.eqPop_rank.text);
        Assert.Equal("70%", te.eqPop_value.text);
        Assert.False(te.eqLock.activeSelf);
        // Equipping sets both the worn instance id and the weapon index (6), closes the popup, and
        // the stat label shows the x170% multiplier.
        te.EquipCurrentItem();
        Assert.Equal(id, Boot.My.Eq_Weapon);
        Assert.Equal(6, Boot.My.currentEquipment.Weapon);
        Assert.False(te.eqPop.activeSelf);
        Assert.Equal(id, te.CurrentEq[0].Eq_ID);
        Assert.Equal("10<color=#00FF41FF>x170%</color>", te.Stat_values[0].text);
        // The cells' worn markers only update after two more frames.
        Engine.Step();
        Engine.Step();
        Assert.True(te.EqCells[0].isEq.activeSelf);
        Assert.False(te.EqCells[1].isEq.activeSelf);
        // The worn item can be neither equipped again nor disassembled.
        te.EqCells[0].OpenPop();
        Assert.True(te.eqLock.activeSelf);
        Assert.True(te.disasLock.activeSelf);

        // Changing type closes the open popup, moves the tab highlight, and lists only the
        // starting shield.
        ShowBag(te, ItemType.Shield);
        Assert.False(te.eqPop.activeSelf);
        Assert.True(te.taps[1].activeSelf);
        Assert.False(te.taps[0].activeSelf);
        Assert.Equal(1, te.EqCellObjs.Count(o => o.activeSelf));
        Assert.Equal(Boot.My.Eq_Shield, te.EqCells[0].Eq_ID);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EnchantSuccessRaisesLevelAndLabelsFailureKeepsGemsSpent()
    {
        var pm = Boot.InMain();
        var te = Boot.Find<Tap_Equipment>();
        string id = Boot.My.Eq_Weapon;
        te.CurrentEq[0].OpenPop();
        te.OpenEnPop();
        Assert.True(te.EnchantPop.activeSelf);
        // The first enchant of the starting weapon costs 100, so 99 gems are refused with no
        // charge and no result panel.
        Boot.My.RedGem = 99;
        te.TryEnchant();
        Engine.Step();
        Assert.Equal(99L, (long)Boot.My.RedGem);
        Assert.False(te.EnPop_Success.activeSelf || te.EnPop_Fail.activeSelf);

        Boot.My.RedGem = 100000;
        bool won = false, lost = false;
        // Up to 40 tries until both a success and a failure are seen; Boot's seed makes the
        // sequence repeat.
        for (int i = 0; i < 40 && !(won && lost); i++)
        {
            int en = Boot.GM.invenItem(id).EnchantValue;
            long gems = Boot.My.RedGem;
            int quest = Boot.My.quest_data_daily[2];
            te.OpenEnPop();
            te.TryEnchant();
            Engine.Step();
            // Each try costs 100 times the next level, success or not; exactly one result panel
            // shows; the daily quest slot 2 counts successes only.
            Assert.Equal(gems - 100 * (en + 1), (long)Boot.My.RedGem);
            Assert.NotEqual(te.EnPop_Success.activeSelf, te.EnPop_Fail.activeSelf);
            int now = te.EnPop_Success.activeSelf ? en + 1 : en;
            won |= now > en;
            lost |= now == en;
            Assert.Equal(now, Boot.GM.invenItem(id).EnchantValue);
            Assert.Equal(quest + now - en, (int)Boot.My.quest_data_daily[2]);
            Assert.Equal("+" + now, te.eqPop_ehchant.text);
            Assert.Equal("+" + now, te.CurrentEq[0].Eq_Echant.text);
            // The stat multiplier is 110% plus one point per enchant level.
            Assert.Equal("10<color=#00FF41FF>x" + (110 + now) + "%</color>", te.Stat_values[0].text);
        }
        Assert.True(won && lost);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>Chance 90% less 5% a rank and 3.5% a level (at least 5%); cost 100 x (rank+1) x (level+1); +20 is the cap.</summary>
    [Theory]
    [InlineData("Weapon20", 19, "5%", "12A", false)]
    [InlineData("Ring22", 20, "5%", "12.6A", true)]
    public void EnchantChanceAndCostByRankAndLevel(string itemId, int level, string chance, string cost, bool max)
    {
        Boot.InMain();
        var te = Boot.Find<Tap_Equipment>();
        string id = Grant(itemId);
        // AddEnchant is called once per level to give the item its starting enchant level.
        for (int i = 0; i < level; i++) Boot.GM.AddEnchant(id);
        ShowBag(te, Boot.GM.invenItem(id).Type);
        te.EqCells.First(c => c.Eq_ID == id).OpenPop();
        Assert.Equal(max, te.enchantLock.activeSelf);
        te.OpenEnPop();
        Assert.Equal(chance, te.EnPop_Per.text);
        // 12A is 12000 = 100 × 6 × 20, i.e. rank 5 at level 19; 12.6A is 100 × 6 × 21 at level 20,
        // where the enchant lock and max panel show.
        Assert.Equal(cost, te.EnPop_Cost.text);
        Assert.Equal(max, te.EnPop_Max.activeSelf);
        Assert.Equal("+" + level, te.EnPop_enVal1.text);
    }

    [Fact]
    public void DisassembleRemovesItemOnServerAndPaysRedGems()
    {
        Boot.InMain();
        var te = Boot.Find<Tap_Equipment>();
        string id = Grant("Shield6");
        Boot.GM.AddEnchant(id);
        ShowBag(te, ItemType.Shield);
        te.EqCells.First(c => c.Eq_ID == id).OpenPop();
        Assert.False(te.disasLock.activeSelf);
        te.OpenDisPop();
        Assert.True(te.disPop.activeSelf);
        // Shield6 at +1 disassembles for 200 red gems.
        Assert.Equal("200", te.disassembleLabel.text);
        long gems = Boot.My.RedGem;
        te.Disassemble();
        Engine.Run(0.1f);
        var server = PlayFabServer.Player();
        // The item leaves the server inventory, its enchant record leaves both Equip_Enchant and
        // the saved equipjson, and after two frames the bag holds only the starting shield.
        Assert.DoesNotContain(server.Inventory, i => i.ItemInstanceId == id);
        Assert.Equal(gems + 200, (long)Boot.My.RedGem);
        Assert.DoesNotContain(Boot.My.Equip_Enchant, e => e.ID == id);
        Assert.DoesNotContain(id, server.Data["equipjson"].Value);
        Assert.False(te.eqPop.activeSelf);
        Assert.False(te.disPop.activeSelf);
        Engine.Step();
        Engine.Step();
        Assert.Equal(1, te.EqCellObjs.Count(o => o.activeSelf));
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>Off the network the overlay closes; once the server has consumed the item, its gems are paid and saved even if the refresh fails.</summary>
    [Fact]
    public void DisassembleOffTheNetworkClosesOverlayAndPaysOnceConsumed()
    {
        Boot.InMain();
        var te = Boot.Find<Tap_Equipment>();
        string id = Grant("Shield6");
        ShowBag(te, ItemType.Shield);
        te.EqCells.First(c => c.Eq_ID == id).OpenPop();
        te.OpenDisPop();
        long gems = Boot.My.RedGem;
        var server = PlayFabServer.Player();
        // Each call is blocked alone, then cleared: when either fails, the overlay closes, the
        // item stays on the server and no gems are paid.
        foreach (string api in new[] { "GetUserData", "ConsumeItem" })
        {
            PlayFabServer.Unreachable.Add(api);
            te.Disassemble();
            Engine.Run(0.1f);
            Assert.False(Boot.Loading);
            Assert.Contains(server.Inventory, i => i.ItemInstanceId == id);
            Assert.Equal(gems, (long)Boot.My.RedGem);
            PlayFabServer.Unreachable.Clear();
        }

        // Only the inventory refresh fails here, after the consume succeeded, so the 200 gems must
        // still be paid and saved in statsjson.
        PlayFabServer.Unreachable.Add("GetUserInventory");
        te.Disassemble();
        Engine.Run(0.1f);
        Assert.False(Boot.Loading);
        Assert.DoesNotContain(server.Inventory, i => i.ItemInstanceId == id);
        Assert.Equal(gems + 200, (long)Boot.My.RedGem);
        Assert.Equal(gems + 200, JsonUtility.FromJson<StatsData>(server.Data["statsjson"].Value).RedGem);
        Assert.False(te.disPop.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EquipmentBookShowsOwnedItemsAndLocksTheRest()
    {
        Boot.InMain();
        var ui = Boot.Find<UIManager>();
        PlayFabServer.Player().VirtualCurrency["DI"] = 500;
        // A random shield is bought for diamonds; Single returns its index n.
        ui.GetEquip((int)ItemType.Shield);
        Boot.OkDia();
        int n = Assert.Single(Boot.My.myEquip_shield);

        ui.transform.Find("Menu/Book").GetComponent<Button>().onClick.Invoke();
        var book = Boot.Find<Popup_equipbook>();
        // The total counts only the one shield bought.
        Assert.Equal("1/96", book.totalnum.text);
        book.ShowList((int)ItemType.Shield);
        Assert.True(book.lights[1].activeSelf);
        var cells = book.cells.Select(c => c.GetComponent<EqBookCell>()).ToList();
        Assert.All(cells, c => Assert.True(c.gameObject.activeSelf));
        // Cells list the 24 shields in reverse, so cell i shows shield 23 − i and only cell 23 − n
        // is unlocked.
        for (int i = 0; i < 24; i++) Assert.Equal(23 - i != n, cells[i].lockobj.activeSelf);
        cells[23 - n].OpenPop();
        Assert.True(book.infoPop.activeSelf);
        Assert.Equal(LocalizeManager.Instance.translate("shield" + n), book.GetItemName.text);
        // The info popup shows the shield's name, rank n / 4, and value (n + 1) × 100 in ToKMB
        // form.
        Assert.Equal(((ItemRank)(n / 4)).ToString(), book.GetItemRank.text);
        Assert.Equal(GameManager.ToKMB((n + 1) * 100), book.GetItemValue.text);

        // Switching type closes the info popup, and every weapon cell is locked.
        book.ShowList((int)ItemType.Weapon);
        Assert.False(book.infoPop.activeSelf);
        Assert.All(cells, c => Assert.True(c.lockobj.activeSelf));
        Assert.Empty(Engine.Exceptions);
    }
}

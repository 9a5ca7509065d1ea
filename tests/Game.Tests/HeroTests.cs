/*
 * Tests that boot a new guest into Main, then use the quick bar, the gold and red gem upgrade
 * buttons and the equipment tab, checking the player's data and the UI labels after engine frames
 * run. Each test starts from Boot.InMain, which gives a fresh engine and server, and ends by
 * asserting that the engine recorded no exceptions.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>The quick bar, gold and red gem upgrades, and the hero's totals.</summary>
public class HeroTests
{
    [Fact]
    public void QuickBarPotionBuffsAndCoolsDown()
    {
        var pm = Boot.InMain();
        var ui = Boot.Find<UIManager>();
        var te = Boot.Find<Tap_Equipment>();
        var my = Boot.My;
        // Shorter cooldown and buff than the scene's 60 s and 30 s, to keep the test fast.
        pm.CoolTimeBase = 3f;
        pm.BuffTimeBase = 2f;
        // No monster stands yet: a scroll is kept.
        my.CraftItemNum[5] = 1;
        // Slot 5 is tapped through its onClick directly; with no monster, the count stays at 1.
        ui.transform.Find("QuickBar/Slot5").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.Equal(1, (int)my.CraftItemNum[5]);
        my.CraftItemNum[1] = 2;
        var slot = ui.transform.Find("QuickBar/Slot1").GetComponent<UnityEngine.UI.Button>();
        slot.onClick.Invoke();
        Engine.Step();
        // Using one potion leaves 1 of 2. It also starts the 2 s attack buff and the 3 s cooldown,
        // whose timer shows CoolTimeBase as "3".
        Assert.Equal(1, (int)my.CraftItemNum[1]);
        Assert.Equal("1", ui.quickbarNum[1].text);
        Assert.True(pm.AtkUp);
        Assert.True(ui.Buffs[0].activeSelf);
        Assert.True(ui.CoolTimeObj[1].activeSelf);
        Assert.Equal("3", ui.CoolTimer[1].text);
        Assert.EndsWith("<color=#FFB300>+20</color>", te.Stat_values[0].text);
        Assert.Equal(1, (int)my.quest_data_daily[1]);
        // A tap during the cooldown uses nothing, so the count stays 1.
        slot.onClick.Invoke();
        Assert.Equal(1, (int)my.CraftItemNum[1]);

        // At 2.1 s the 2 s buff has ended and the attack label is back to its base, but the 3 s
        // cooldown still runs.
        Engine.Run(2.1f);
        Assert.False(pm.AtkUp);
        Assert.False(ui.Buffs[0].activeSelf);
        Assert.Equal("10<color=#00FF41FF>x110%</color>", te.Stat_values[0].text);
        Assert.True(ui.CoolTimeObj[1].activeSelf);
        // One more second brings the total to 3.1 s, past the cooldown, so the slot flashes as
        // ready and the last potion can be used.
        Engine.Run(1f);
        Assert.False(ui.CoolTimeObj[1].activeSelf);
        Assert.True(ui.coolflash[1].activeSelf);
        slot.onClick.Invoke();
        Assert.Equal(0, (int)my.CraftItemNum[1]);
        Assert.True(pm.AtkUp);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GoldUpgradesRaiseLevelsAndHoldStopsWhenGoldRunsOut()
    {
        var pm = Boot.InMain();
        var te = Boot.Find<Tap_Equipment>();
        // Each first level costs 20: one attack and one HP upgrade spend all 40 gold.
        Boot.My.Gold = 20 + 20;
        Engine.Step();
        // A tap is a press and a release: one upgrade.
        EventSystem.Press(te.transform.Find("UpAtk").gameObject);
        EventSystem.Release();
        long hp = pm.CurrentHP;
        te.UpgradeHp();
        Assert.Equal(1, (int)Boot.My.AtkLv);
        Assert.Equal(1, (int)Boot.My.HpLv);
        // The HP upgrade adds its 25 to the current HP as well, the step from 125 to 150 shown in
        // the description.
        Assert.Equal(hp + 25, pm.CurrentHP);
        Assert.Equal(0L, (long)Boot.My.Gold);
        Assert.Equal("Lv.1", te.Label_AtkLv.text);
        Assert.Equal("15 > 20", te.Label_AtkDesc.text);
        Assert.Equal("125 > 150", te.Label_HpDesc.text);
        Assert.Equal("30", te.Label_AtkCost.text);
        Engine.Step();
        // With 0 gold and a next cost of 30, the lock shows after a frame.
        Assert.True(te.lock1.activeSelf);

        // Levels 1..3 cost 30, 40, 50; level 4 costs 61, more than is left. No fight, so no coins come in.
        pm.isStopGame = true;
        Engine.Run(2f);
        Boot.My.Gold = 30 + 40 + 50 + 60;
        Engine.Step();
        // Null means no object over the button took the touch, so the hold reaches UpAtk itself.
        Assert.Null(EventSystem.Press(te.transform.Find("UpAtk").gameObject));
        Engine.Run(1.5f);
        Assert.Equal(4, (int)Boot.My.AtkLv);
        // 180 gold pays 30, 40 and 50, reaching level 4 with 60 left; 61 is more than that.
        Assert.Equal(60L, (long)Boot.My.Gold);
        // Gold is raised while the finger is still down: the level staying at 4 shows the hold has
        // stopped and does not start again.
        Boot.My.Gold = 1000;
        Engine.Run(0.5f);
        EventSystem.Release();
        Assert.Equal(4, (int)Boot.My.AtkLv);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RedGemUpgradesRaiseLevelsAndHoldStopsWhenGemsRunOut()
    {
        var pm = Boot.InMain();
        var te = Boot.Find<Tap_Equipment>();
        Boot.My.RedGem = 10;
        te.RedUpgradeAtk();
        Assert.Equal(1, (int)Boot.My.Red_AtkLv);
        Assert.Equal("20 > 40", te.RedLabel_AtkDesc.text);
        // The attack label goes from 10 to 30 once red level 1 adds its 20, as the "20 > 40"
        // description shows.
        Assert.Equal("30<color=#00FF41FF>x110%</color>", te.Stat_values[0].text);

        // HP levels cost 10, 15, 20; the fourth (25) is more than is left.
        Boot.My.RedGem = 10 + 15 + 20 + 5;
        Engine.Step();
        EventSystem.Press(te.transform.Find("RedUpHp").gameObject);
        // 50 gems pay 10, 15 and 20, leaving 5, which is under the fourth cost of 25, so the hold
        // ends at level 3 and the lock shows.
        Engine.Run(1.5f);
        EventSystem.Release();
        Assert.Equal(3, (int)Boot.My.Red_HpLv);
        Assert.Equal(5L, (long)Boot.My.RedGem);
        Assert.Equal("Lv.3", te.RedLabel_HpLv.text);
        Assert.Equal("25", te.RedLabel_HpCost.text);
        Assert.True(te.Redlock2.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>The rules behind the equipment tab's stat labels: the gear, its enchant, research by level, flat defence, owned costumes and mounts for HP, the ridden mount for speed.</summary>
    [Fact]
    public void TotalsMoveWithEquipmentResearchAndCostumes()
    {
        var pm = Boot.InMain();
        var my = Boot.My;
        var te = Boot.Find<Tap_Equipment>();
        var tabs = Boot.Find<Tap_Select0>();
        // Starting gear: Weapon0 10%, Shield0 100, Amulet0 0.5%, Ring0 2%.
        var steps = new (Action change, int label, string expected)[]
        {
            (() => { }, 0, "10<color=#00FF41FF>x110%</color>"),
            (() => Boot.GM.AddEnchant(my.Eq_Weapon), 0, "10<color=#00FF41FF>x111%</color>"),
            (() => { my.ResearchLevel[0] = 2; }, 1, "100<color=#00FF41FF>x110%</color>"),
            (() => { my.Cos_hair[3] = true; my.Cos_Mount[0] = true; }, 1, "100<color=#00FF41FF>x130%</color>"),
            (() => { my.ResearchLevel[5] = 1; }, 2, "110<color=#00FF41FF>x100%</color>"),
            (() => { my.isMount = true; my.Cos_Current_Mount = 4; }, 5, "125%"),
        };
        // The changes add up and are never undone, so each expected label includes every earlier
        // step.
        foreach (var (change, label, expected) in steps)
        {
            change();
            // Each label is read as a player would see it: switch to tab 1, back to tab 0, then
            // run a frame.
            tabs.SelectTap(1);
            tabs.SelectTap(0);
            Engine.Step();
            Assert.Equal(expected, te.Stat_values[label].text);
        }
        // The max HP is checked with all six changes still in place.
        Assert.Equal(130L, pm.MaxHP());
        Assert.Empty(Engine.Exceptions);
    }
}

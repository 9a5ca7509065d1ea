using System;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The stage battle, the boss and the new stage, death and rebirth, the free gift and red gem buttons, the offline reward, the day change.</summary>
public class BattleTests
{
    /// <summary>
    /// Counts the pooled objects whose own active flag is set, i.e. the ones in play.
    /// </summary>
    static int Active(EZObjectPools.EZObjectPool pool) => pool.ObjectList.Count(g => g.activeSelf);

    /// <summary>
    /// The damage numbers now showing: the label of the Hud on each active pooled object, so a test
    /// can check a hit's text and colour.
    /// </summary>
    static System.Collections.Generic.IEnumerable<TMPro.TextMeshPro> Huds(PlayerManager pm) =>
        pm.HudPool.ObjectList.Where(g => g.activeSelf).Select(g => g.GetComponent<Hud>().label);

    [Fact]
    public void MonstersFallForCoinsMaterialsAndDamageNumbers()
    {
        var pm = Boot.InMain();
        var ui = Boot.Find<UIManager>();
        var coins = Boot.Find<GetCoin>().pool;
        var my = Boot.My;
        // Set to 1 so the first kill drops the material counted below.
        pm.MaterialChance = 1f;
        Assert.Equal("1-0", ui.StageLabel.text);

        // Stage 1: a monster of 25 HP, the hero strikes 11 a second, the monster 1 (100 less the shield's 100, at least 1).
        Assert.True(Boot.Until(() => pm.MonsterRenderer.gameObject.activeSelf, 1.1f));
        Assert.Equal(25L, pm.MonHP);
        // One step after the monster appears it has taken one strike: 25 − 11 = 14 HP.
        Engine.Step();
        Assert.Equal(14L, pm.MonHP);
        Assert.Contains(Huds(pm), h => h.text == "11" && h.color.Equals(Color.white));
        // The hero starts at 100 HP here, so the monster's strike of 1 leaves 99.
        Assert.True(Boot.Until(() => pm.CurrentHP == 99, 1f));
        Assert.Contains(Huds(pm), h => h.text == "1" && h.color.Equals(Color.red));
        // Quest_Hunt reaching 1 marks the kill: three coins and one material are out, but gold is
        // credited only when the coins arrive, so it is still 0.
        Assert.True(Boot.Until(() => my.Quest_Hunt == 1, 2f));
        Assert.Equal(3, Active(coins));
        Assert.Equal(1, Active(pm.MaterialPool));
        Assert.Equal(0L, (long)my.Gold);

        // The coins fly to the gold icon and credit one monster's gold (20) after 0.6 s; the pickup adds its material.
        Engine.Run(0.7f);
        Assert.Equal(20L, (long)my.Gold);
        Assert.Equal("20", ui.GoldLabel.text);
        // The kill also advanced the sub-stage from 0 to 1.
        Assert.Equal("1-1", ui.StageLabel.text);
        Assert.True(Boot.Until(() => Active(coins) == 0, 0.2f));
        Assert.True(Boot.Until(() => Boot.GM.MaterialImgs.Sum(m => (int)m.Value) == 1, 2f));
        // Slot 0 stays at 0, so the one material counted above went into another slot.
        Assert.Equal(0, (int)Boot.GM.MaterialImgs[0].Value);
        Assert.True(Boot.Until(() => Active(pm.MaterialPool) == 0, 0.5f));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CoinRewardStillPaysWhenEveryPooledCoinIsFlying()
    {
        var pm = Boot.InMain();
        var coin = Boot.Find<GetCoin>();
        pm.isStopGame = true;
        long gold = Boot.My.Gold;
        // Asks for one coin more than the pool holds, carrying 100 gold in all; with isStopGame
        // set, this reward is the only change to gold the assert expects.
        coin.GenCoin(Vector3.zero, coin.pool.PoolSize + 1, 100);
        Engine.Run(0.7f);
        Assert.Equal(gold + 100, (long)Boot.My.Gold);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>The boss of stage 4 falls: the clear popup, the records on the server, stage 5 after the 3 s moment, and its red gem button.</summary>
    [Fact]
    public void BossClearsStageToNextStageWithStatisticsAndRedGemButton()
    {
        var pm = Boot.InMain();
        var ui = Boot.Find<UIManager>();
        var my = Boot.My;
        // Starting at 4-9 with attack level 100, the next kill brings sub-stage 10, the boss.
        my.StageNum = 4;
        my.SubStageNum = 9;
        my.AtkLv = 100;
        pm.GiftChance = 0f;
        Assert.True(Boot.Until(() => my.SubStageNum == 10, 2f));
        Engine.Run(0.05f);
        Assert.Equal("4-BOSS", ui.StageLabel.text);
        Assert.Equal(Color.red, ui.StageLabel.color);
        Assert.True(ui.bossbar.gameObject.activeSelf);
        Assert.Equal("STAGE 4", ui.bossbarlabel.text);
        Assert.True(Boot.Until(() => pm.MonsterRenderer.gameObject.activeSelf, 1.1f));
        Assert.Equal(750L, pm.MonMaxHP);
        long gold = my.Gold;

        // isWait turns on when the boss falls, and stays on through the clear popup until the next
        // stage starts.
        Assert.True(Boot.Until(() => pm.isWait, 1.2f));
        Assert.True(ui.ClearPop.activeSelf);
        Assert.False(ui.stageObj.activeSelf);
        Assert.False(ui.bossbar.gameObject.activeSelf);
        // One more step lets the statistics reach the server: Max Stage becomes 5 after clearing
        // stage 4.
        Engine.Step();
        var stats = PlayFabServer.Player().Statistics;
        Assert.Equal(5, stats["Max Stage"]);
        Assert.Equal(1, stats["Cumulative Stage"]);
        Engine.Run(1f);
        // The clear pays 5 × 50 = 250 gold within the first second, while StageNum is still 4 and
        // the red gem button still hidden.
        Assert.Equal(gold + 5 * 50, (long)my.Gold);
        Assert.Equal(4L, (long)my.StageNum);
        Assert.False(ui.FreeRedgemObj.activeSelf);

        // After 1 + 2.1 s the 3 s moment is over: stage 5 starts at sub-stage 0 and the red gem
        // button and flag are on.
        Engine.Run(2.1f);
        Assert.False(pm.isWait);
        Assert.False(ui.ClearPop.activeSelf);
        Assert.Equal(5L, (long)my.StageNum);
        Assert.Equal(0L, (long)my.SubStageNum);
        Assert.Equal(5, (int)my.MaxStage);
        Assert.True(ui.stageObj.activeSelf);
        Assert.Equal("5-0", ui.StageLabel.text);
        Assert.Equal(Color.white, ui.StageLabel.color);
        Assert.True(ui.FreeRedgemObj.activeSelf);
        Assert.True(my.FreeRedgem);
        // The stage record saved on the server already holds the new stage.
        Assert.Contains("\"StageNum\":5", PlayFabServer.Player().Data["stagejson"].Value);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HeroDiesAndIsRebornAtFirstMonsterOfStage()
    {
        var pm = Boot.InMain();
        var ui = Boot.Find<UIManager>();
        var my = Boot.My;
        // At stage 30 with starting stats the hero dies within 3 s.
        my.StageNum = 30;
        my.SubStageNum = 4;
        Assert.True(Boot.Until(() => pm.isDead, 3f));
        Assert.Equal(0L, pm.CurrentHP);
        Assert.Equal(1, (int)my.player_dead);
        Assert.True(ui.OverPop.activeSelf);
        Assert.False(ui.stageObj.activeSelf);
        // While the hero is dead the monster takes no damage: its HP is the same a second later.
        long hp = pm.MonHP;
        Engine.Run(1f);
        Assert.Equal(hp, pm.MonHP);

        // Rebirth puts the hero back at sub-stage 0 of the same stage with HP refilled to MaxHP().
        Assert.True(Boot.Until(() => !pm.isDead, 4.1f));
        Assert.Equal(0L, (long)my.SubStageNum);
        Assert.Equal(30L, (long)my.StageNum);
        Assert.Equal(pm.MaxHP(), pm.CurrentHP);
        Assert.False(ui.OverPop.activeSelf);
        // The stage label shows the rebirth only after a further short run.
        Engine.Run(0.05f);
        Assert.Equal("30-0", ui.StageLabel.text);
        Assert.True(ui.stageObj.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>A kill may light the free gift button; on the boss it may be the boss gift. The flags bring the buttons back on the next visit.</summary>
    [Fact]
    public void KillShowsFreeGiftButtonsThatComeBackNextVisit()
    {
        var pm = Boot.InMain();
        var ui = Boot.Find<UIManager>();
        var my = Boot.My;
        // GiftChance 1 makes the first kill light FreeGift and set my.AdsBox; the boss gift stays
        // off.
        pm.GiftChance = 1f;
        my.AtkLv = 100;
        Assert.False(ui.FreeGift.activeSelf);
        Assert.True(Boot.Until(() => my.Quest_Hunt == 1, 2f));
        Assert.True(ui.FreeGift.activeSelf);
        Assert.True(my.AdsBox);
        Assert.False(ui.FreeGift2.activeSelf);

        my.SubStageNum = 10;
        // Each pass puts the hero back on the boss (sub-stage 10), waits for the clear pause to
        // start and end, and repeats until AdsBoxBoss is set, at most 20 times, since the boss
        // gift is left to chance.
        for (int i = 0; i < 20 && !my.AdsBoxBoss; i++)
        {
            Assert.True(Boot.Until(() => pm.isWait, 2f));
            Assert.True(Boot.Until(() => !pm.isWait, 3.1f));
            my.SubStageNum = 10;
        }
        Assert.True(ui.FreeGift2.activeSelf);

        // Saved and reloaded, Main builds a new UIManager, which must show both buttons again from
        // the AdsBox and AdsBoxBoss flags.
        Boot.GM.Save();
        SceneManager.LoadScene("Main");
        Engine.Step();
        ui = Boot.Find<UIManager>();
        Assert.True(ui.FreeGift.activeSelf);
        Assert.True(ui.FreeGift2.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>Back after time away: one monster's gold per 3 minutes, at most 100 times.</summary>
    [Theory]
    [InlineData(31, 10 * 20)]
    [InlineData(60 * 24 * 3, 100 * 20)]
    public void OfflineRewardPaysGoldForTimeAway(int minutes, long gold)
    {
        Boot.InMain();
        Assert.Equal(0L, (long)Boot.My.Gold);
        // LastConnect is moved back on the server, then Main reloads so the return is seen: 31 min
        // gives 31 / 3 = 10 whole periods × 20 gold = 200; three days give 4320 / 3 = 1440
        // periods, capped at 100, so 2000.
        PlayFabServer.Player().Data["LastConnect"] = new UserDataRecord { Value = PlayFabServer.Now.AddMinutes(-minutes).ToString() };
        SceneManager.LoadScene("Main");
        Engine.Run(0.1f);
        Assert.Equal(gold, (long)Boot.My.Gold);
        // LastConnect is rewritten to the server's present time, within a minute of it.
        Assert.True((PlayFabServer.Now - DateTime.Parse(PlayFabServer.Player().Data["LastConnect"].Value)).TotalMinutes < 1);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>The server's day turns while playing: daily quests start over, the daily reward may be claimed again.</summary>
    [Fact]
    public void DayChangeResetsDailyQuestsAndDailyReward()
    {
        var pm = Boot.InMain();
        var my = Boot.My;
        var now = PlayFabServer.Now;
        // The server clock goes to 2 s before the next midnight; CheckDay and a step make that day
        // pm.today.
        PlayFabServer.SetTime(now.Date.AddDays(1).AddSeconds(-2));
        pm.CheckDay();
        Engine.Step();
        var day = pm.today;
        // Daily progress is faked and lastDay set to today, so the reward counts as claimed: the
        // popup hides its get button and counts down from under 10 s.
        my.quest_data_daily[1] = 30;
        my.quest_data_daily[4] = 5;
        my.QuestProgressDaily[4] = 1;
        my.lastDay = day;
        var daily = Boot.Find<UIManager>().transform.Find("Menu/Daily");
        // Opens the daily popup through its menu button, as a tap would, then finds the popup by
        // type.
        daily.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        var pop = UnityEngine.Object.FindObjectOfType<Pop_daily>();
        Engine.Run(0.1f);
        Assert.False(pop.getobj.activeSelf);
        Assert.StartsWith("NEXT\n00:00:0", pop.nexttime.text);

        // 2.5 s later midnight has passed: today moves one day on, QuestDay follows it, every
        // daily counter is back to 0 and the reward can be taken again.
        Engine.Run(2.5f);
        Assert.Equal(day.AddDays(1), pm.today);
        Assert.Equal(pm.today, my.QuestDay);
        Assert.All(my.quest_data_daily, v => Assert.Equal(0, (int)v));
        Assert.All(my.QuestProgressDaily, v => Assert.Equal(0, (int)v));
        Assert.True(pop.getobj.activeSelf);
        Assert.False(pop.nextobj.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }
}

using System.Globalization;
using System.Linq;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SessionTests
{
    [Fact]
    public void CheatDetectedReloadsSaveRecordsCheatAndSendsToTitle()
    {
        Boot.InMain();
        var gm = Boot.GM;
        Boot.My.Gold = 500;
        gm.MaterialImgs[3].Value = 4;
        gm.Save();
        Engine.Step();
        Boot.My.Gold = 999999;
        gm.MaterialImgs[3].Value = 99;

        // A memory editor finds the gold's plain decoy and changes it; the game reads gold and the detector fires.
        object gold = Boot.My.Gold;
        gold.GetType().GetField("fakeValue", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(gold, 99999999L);
        Boot.My.Gold = (ObscuredLong)gold;
        var account = PlayFabServer.Player();
        var ui = Boot.Find<UIManager>();
        Assert.True(Boot.Until(() => ui.loadhomeObj_cheat.activeSelf && account.PublisherData.ContainsKey("cheatdata")));
        Assert.Equal(500L, (long)Boot.My.Gold);
        Assert.Equal(4, (int)gm.MaterialImgs[3].Value);
        Assert.Contains("title.DBFB.Cheater", account.Tags);
        Assert.Contains("\"Type\":\"Memory\"", account.PublisherData["cheatdata"].Value);
        Assert.True(account.PublisherData.ContainsKey("Memory"));
        Assert.Contains(account.Events, e => e.EventName == "Memory_cheating_detected");

        ui.loadHome();
        Engine.Step();
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DuplicateSessionIsStoppedAndSentToTitle()
    {
        var pm = Boot.InMain();
        var ui = Boot.Find<UIManager>();
        long redGem = Boot.My.RedGem;
        // The same account logs in on another device.
        PlayFabServer.Player().Data["LastLogIn"] = new UserDataRecord { Value = "elsewhere" };

        ui.ShowFreeRedGemPop();
        ui.AddFreeRedGem();
        Engine.Step();
        Assert.True(ui.loadhomeObj.activeSelf);
        Assert.True(pm.isStopGame);
        Assert.Equal(redGem, (long)Boot.My.RedGem);

        ui.loadHome();
        Engine.Step();
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
    }

    /// <summary>Each new stage checks the server's version (client 1.0.0); a newer one stops the game with the update popup.</summary>
    [Fact]
    public void NewVersionOnServerWhilePlayingStopsGameWithUpdatePopup()
    {
        var pm = Boot.InMain();
        var ui = Boot.Find<UIManager>();
        foreach (var (server, outdated) in new[] { ("1.0.0", false), ("0.9", false), ("1.0.1", true) })
        {
            PlayFabServer.SetTitleData("Google_version", server);
            pm.isStopGame = false;
            EventManager.TriggerEvent(MyEvent.NewStage);
            Engine.Step();
            Assert.Equal(outdated, ui.VersionPop.activeSelf);
            Assert.Equal(outdated, pm.isStopGame);
        }
        ui.UpdateToStore();
        Assert.StartsWith("https://play.google.com/store/apps/details?id=", Application.LastOpenedURL);
    }

    [Fact]
    public void LoadingOverlayClosesOnLoadingOffOrAfterTenSeconds()
    {
        var auth = Boot.Title();
        var panel = Boot.Find<CustomLoader>().panel;
        Assert.False(panel.activeSelf);
        // Up while the login is on its way, until the server's answers ask for a nickname.
        auth.SelfLogin();
        auth.RuleOk();
        Assert.True(panel.activeSelf);
        Assert.True(Boot.Until(() => auth.NickNameObj.activeSelf, 0.1f));
        Assert.False(panel.activeSelf);
        EventManager.TriggerEvent(MyEvent.LoadingOn);
        Assert.True(panel.activeSelf);
        EventManager.TriggerEvent(MyEvent.LoadingOff);
        Assert.False(panel.activeSelf);

        // The limit counts real time, so a paused game cannot hold it open; a new LoadingOn restarts it.
        Time.timeScale = 0f;
        EventManager.TriggerEvent(MyEvent.LoadingOn);
        Engine.Run(5f);
        EventManager.TriggerEvent(MyEvent.LoadingOn);
        Engine.Run(9.8f);
        Assert.True(panel.activeSelf);
        Engine.Run(0.3f);
        Assert.False(panel.activeSelf);
    }

    /// <summary>Too few diamonds: no question, no charge (the store and collection tests confirm and charge).</summary>
    [Fact]
    public void DiamondPurchaseWithTooFewDiamondsAsksNothing()
    {
        Boot.InMain();
        var ui = Boot.Find<UIManager>();
        var account = PlayFabServer.Player();
        account.VirtualCurrency["DI"] = 50;
        ui.BuyGold(0);
        Engine.Step();
        Assert.False(ui.PopUpAskDia.activeSelf);
        Assert.Equal(50, account.VirtualCurrency["DI"]);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>Off the network the diamond calls close the overlay and change nothing: the balance check, the charge, a grant.</summary>
    [Fact]
    public void DiamondCallsOffTheNetworkCloseOverlayAndChangeNothing()
    {
        var pm = Boot.InMain();
        var ui = Boot.Find<UIManager>();
        var account = PlayFabServer.Player();
        account.VirtualCurrency["DI"] = 100;
        PlayFabServer.Unreachable.Add("GetUserInventory");
        ui.BuyGold(0);
        Engine.Step();
        Assert.False(Boot.Loading);
        Assert.False(ui.PopUpAskDia.activeSelf);

        PlayFabServer.Unreachable.Clear();
        PlayFabServer.Unreachable.Add("SubtractUserVirtualCurrency");
        ui.BuyGold(0);
        Boot.OkDia();
        Assert.False(Boot.Loading);
        Assert.Equal(0L, (long)Boot.My.Gold);
        Assert.Equal(100, account.VirtualCurrency["DI"]);

        // The daily reward's grant: unclaimed, so a later tap can claim it.
        PlayFabServer.Unreachable.Add("AddUserVirtualCurrency");
        ui.transform.Find("Menu/Daily").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Engine.Step();
        Boot.Find<Pop_daily>().getobj.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Engine.Step();
        Assert.False(Boot.Loading);
        Assert.Equal(100, account.VirtualCurrency["DI"]);
        Assert.NotEqual(pm.today, Boot.My.lastDay);
    }

    /// <summary>Arrays of a save from an older build (shorter, or with NaN timers) grow to today's lengths, keeping their values.</summary>
    [Fact]
    public void ArrayCheckingGrowsShortSavedArrays()
    {
        Boot.Title();
        var d = Boot.My;
        d.ResearchLevel = new ObscuredInt[] { 3, 1 };
        d.Cos_hair = new ObscuredBool[] { false, true };
        d.BuffTimer = new float[] { float.NaN, 2f };
        Boot.GM.ArrayChecking();
        Assert.Equal(new[] { 3, 1, 0, 0, 0, 0 }, d.ResearchLevel.Select(x => (int)x));
        Assert.Equal(38, d.Cos_hair.Length);
        Assert.True(d.Cos_hair[1]);
        Assert.Equal(new[] { 0f, 2f, 0f, 0f, 0f, 0f, 0f, 0f }, d.BuffTimer);
    }

    [Theory]
    [InlineData(0L, "0")]
    [InlineData(999L, "999")]
    [InlineData(1234L, "1.23A")]
    [InlineData(12345L, "12.3A")]
    [InlineData(123456L, "123A")]
    [InlineData(1234567L, "1.23B")]
    [InlineData(12345678901L, "12.3C")]
    public void ChangeMoneyShowsThousandsUnits(long gold, string shown)
    {
        var old = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Assert.Equal(shown, GameManager.ChangeMoney(gold));
        }
        finally { CultureInfo.CurrentCulture = old; }
    }
}

/*
 * Drives the Title-scene login flow end to end through Boot, Engine and PlayFabServer. Each test
 * opens Title, takes one login path, then checks the server's player record and which scene the
 * game reaches. Tap and Nick are the shared steps: Tap presses a button, accepts the terms when
 * asked and waits for the nickname or version popup, and Nick submits a name and advances one
 * frame. InMain is the arrival condition polled through Boot.Until. Other tests make single API
 * calls unreachable, switch the thread culture or tag an account, then check that the game
 * recovers or stops at Title.
 */
using System;
using System.Globalization;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using PlayFab;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

public class LoginTests
{
    /// <summary>
    /// Arrival needs both the Main scene and a PlayerManager, so a scene switch that has not yet
    /// produced the manager does not count.
    /// </summary>
    static bool InMain() => SceneManager.GetActiveScene().name == "Main" && Boot.Find<PlayerManager>() != null;

    /// <summary>Taps a login button on Title, accepts the terms where asked; returns once the next step shows.</summary>
    static void Tap(PlayfabAuth auth, UnityAction button)
    {
        button();
        // The terms popup is not shown on every path, so this step is skipped when it is inactive.
        // Both toggles are set before RuleOk so the acceptance is submitted with both boxes on.
        if (auth.rulePop.activeSelf)
        {
            var rule = auth.rulePop.GetComponent<pop_rule>();
            rule.tog1.isOn = rule.tog2.isOn = true;
            auth.RuleOk();
        }
        // Either popup ends the wait: a new account stops at nickname entry and an outdated client
        // at the version popup.
        Boot.Until(() => auth.NickNameObj.activeSelf || auth.VersionPop.activeSelf, 0.1f);
    }

    static void Nick(PlayfabAuth auth, string nick)
    {
        auth.NickNameInput.text = nick;
        auth.CheckNickName();
        // One frame lets the nickname check show its result before the caller asserts.
        Engine.Step();
    }

    [Fact]
    public void GuestLoginOfNewPlayerReachesMainWithFirstItemsEquipped()
    {
        var auth = Boot.Title();
        Assert.True(auth.choosePop.activeSelf);
        Assert.False(auth.lastPop.activeSelf);
        auth.SelfLogin();
        Assert.True(auth.rulePop.activeSelf);
        Boot.Guest(auth, "Alice");
        var server = PlayFabServer.Player();
        Assert.Equal("Alice", server.DisplayName);
        // A new player must hold exactly four items, and the loop ties each one to an equipped
        // slot, so every starting item is equipped.
        Assert.Equal(4, server.Inventory.Count);
        foreach (var item in server.Inventory)
            Assert.Contains(item.ItemInstanceId, new string[] { Boot.My.Eq_Weapon, Boot.My.Eq_Shield, Boot.My.Eq_Amulet, Boot.My.Eq_Ring });
        Assert.Equal(server.PlayFabId, (string)Boot.GM.UserID);
        // equipjson holds JSON that JsonUtility reads back into EquipData, and its weapon must be
        // the one inventory item of class Weapon.
        var saved = JsonUtility.FromJson<EquipData>(server.Data["equipjson"].Value);
        Assert.Equal(server.Inventory.Single(i => i.ItemClass == "Weapon").ItemInstanceId, saved.Eq_Weapon);
        Assert.True(server.Data.ContainsKey("statsjson") && server.Data.ContainsKey("materialjson"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void NicknameIsRefusedWhenTooShortOrTaken()
    {
        var auth = Boot.Title();
        // An account holding this name is created first so that the "taken" branch below has
        // something to collide with.
        PlayFabServer.CreatePlayer("Bobby");
        Tap(auth, auth.SelfLogin);
        Assert.True(auth.NickNameObj.activeSelf);

        // A two-letter name is refused for length while the three-letter name below passes, which
        // puts the minimum at three characters.
        Nick(auth, "Bo");
        Assert.True(auth.NickNameErrorObj.activeSelf);
        Assert.Equal("The nickname is too short.", auth.nickerror.text);
        // After each refusal the display name is still unset, so a failed check writes nothing to
        // the server.
        Assert.Null(PlayFabServer.Player().DisplayName);

        Nick(auth, "Bobby");
        Assert.True(auth.NickNameErrorObj.activeSelf);
        Assert.Equal("This nickname is not available.", auth.nickerror.text);
        Assert.Null(PlayFabServer.Player().DisplayName);

        Nick(auth, "Bob");
        Assert.False(auth.NickNameErrorObj.activeSelf);
        Assert.True(Boot.Until(InMain));
        Assert.Equal("Bob", PlayFabServer.Player().DisplayName);
    }

    /// <summary>
    /// A returning guest: progress saved, more played but not saved, back to Title, the last login
    /// method: every saved part (stage, equipment with enchants, stats with dates, buff arrays,
    /// costumes, materials) comes back from the server through JsonUtility and JsonHelper.
    /// </summary>
    [Fact]
    public void ReturningGuestGetsSavedGameBackThroughLastLoginMethod()
    {
        Boot.InMain();
        var d = Boot.My;
        string id = Boot.GM.UserID;
        string weapon = d.Eq_Weapon;
        // A fixed timestamp lets the AdsTime round trip be compared for exact equality.
        var adsTime = new DateTime(2031, 2, 3, 4, 5, 6);
        d.StageNum = 7;
        d.AdsBox = true;
        // Any earlier enchant entry for this weapon is removed first, so Single after the reload
        // finds exactly one.
        d.Equip_Enchant.RemoveAll(e => e.ID == weapon);
        d.Equip_Enchant.Add(new ID_Enchant(weapon, 3, ItemType.Weapon, 0));
        // SetCurrentEquipment after the enchant change makes currentEquipment carry enchant 3,
        // which the reload must reproduce.
        Boot.GM.SetCurrentEquipment();
        // This gold value is above int range, so the check also covers long values surviving the
        // save.
        d.Gold = 1234567890123;
        d.AtkLv = 12;
        d.AdsTime = adsTime;
        d.quest_data_daily[2] = 4;
        d.BuffTimerDefault[1] = 12.5f;
        d.ResearchLevel[3] = 2;
        d.myEquip_weapon.Add(5);
        d.Cos_hair[5] = true;
        d.Cos_Current_hair = 5;
        d.Cos_Mount[2] = true;
        d.isMount = true;
        Boot.GM.MaterialImgs[4].Value = 9;
        // Save, then one frame, so the saved state reaches the server before the fields below are
        // overwritten with values that must not come back.
        Boot.GM.Save();
        Engine.Step();

        // Played on without saving: this is lost.
        d.StageNum = 9; d.AdsBox = false; d.Equip_Enchant.Clear(); d.currentEquipment = null;
        d.Gold = 5; d.AtkLv = 1; d.AdsTime = default; d.quest_data_daily[2] = 0; d.BuffTimerDefault[1] = 0;
        d.ResearchLevel[3] = 0; d.myEquip_weapon.Clear(); d.Cos_hair[5] = false; d.Cos_Current_hair = 0;
        d.Cos_Mount[2] = false; d.isMount = false; Boot.GM.MaterialImgs[4].Value = 0;

        // Back at Title, lastPop is shown instead of choosePop because a login method is now
        // remembered.
        Boot.Find<UIManager>().loadHome();
        Engine.Step();
        var auth = Boot.Find<PlayfabAuth>();
        Assert.True(auth.lastPop.activeSelf);
        Assert.False(auth.choosePop.activeSelf);
        auth.LastLogInMethod();
        Engine.Run(0.1f);
        // The `auth &&` relies on Unity's destroyed-object check: if the scene change already
        // removed Title, the assertion passes without touching NickNameObj.
        Assert.False(auth && auth.NickNameObj.activeSelf);
        Assert.True(Boot.Until(InMain));

        // Boot.My is read again so the assertions see the data the login loaded.
        d = Boot.My;
        Assert.Equal(id, (string)Boot.GM.UserID);
        Assert.Equal(7L, (long)d.StageNum);
        Assert.True(d.AdsBox);
        Assert.Equal(weapon, (string)d.Eq_Weapon);
        Assert.Equal(3, (int)d.Equip_Enchant.Single(e => e.ID == weapon).Enchant);
        Assert.Equal(3, d.currentEquipment.WeaponEnchant);
        Assert.Equal(1234567890123L, (long)d.Gold);
        Assert.Equal(12, (int)d.AtkLv);
        Assert.Equal(adsTime, d.AdsTime);
        Assert.Equal(4, (int)d.quest_data_daily[2]);
        Assert.Equal(12.5f, d.BuffTimerDefault[1]);
        Assert.Equal(2, (int)d.ResearchLevel[3]);
        Assert.Contains(5, d.myEquip_weapon);
        Assert.True(d.Cos_hair[5]);
        Assert.Equal(5, (int)d.Cos_Current_hair);
        Assert.True(d.Cos_Mount[2]);
        Assert.True(d.isMount);
        Assert.Equal(9, (int)Boot.GM.MaterialImgs[4].Value);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// Google Play, Facebook and Game Center (its button hidden on this Android build): the button
    /// logs in, and on the next visit the last login method takes the same account.
    /// </summary>
    [Theory]
    [InlineData("GPBtn", LoginType.GOOGLEPLAY)]
    [InlineData("FBBtn", LoginType.FACEBOOK)]
    [InlineData("GCBtn", LoginType.GAMECENTER)]
    public void SocialLoginReachesMainAndIsRememberedAsLastMethod(string button, LoginType type)
    {
        var auth = Boot.Title();
        var btn = auth.choosePop.transform.Find(button);
        Assert.Equal(type != LoginType.GAMECENTER, btn.gameObject.activeSelf);
        // onClick is invoked directly, so even the hidden Game Center button performs its login.
        Tap(auth, btn.GetComponent<UnityEngine.UI.Button>().onClick.Invoke);
        // The nickname prompt only appears for a first login, so a name is submitted only when it
        // shows.
        if (auth.NickNameObj.activeSelf) Nick(auth, "Social");
        Assert.True(Boot.Until(InMain));
        var account = PlayFabServer.Player();
        Assert.Equal("Social", account.DisplayName);
        // logintype stores the LoginType value as an int, which is what LastLogInMethod uses on
        // the next visit.
        Assert.Equal((int)type, ObscuredPrefs.GetInt("logintype"));
        Assert.Equal(type == LoginType.FACEBOOK, Boot.GM.FBLinked);
        Assert.Equal("", ObscuredPrefs.GetString("customid"));

        Boot.Find<UIManager>().loadHome();
        Engine.Step();
        auth = Boot.Find<PlayfabAuth>();
        Assert.True(auth.lastPop.activeSelf);
        auth.LastLogInMethod();
        Engine.Step();
        Assert.True(Boot.Until(InMain));
        // Assert.Same requires the same server account object, so the remembered method reuses the
        // account instead of creating one.
        Assert.Same(account, PlayFabServer.Player());
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>A login whose call cannot reach the server closes the overlay, so a second tap gets in.</summary>
    [Theory]
    [InlineData("GuestBtn", "LoginWithCustomID")]
    [InlineData("GuestBtn", "GetTitleData")]
    [InlineData("GuestBtn", "GetAccountInfo")]
    [InlineData("GuestBtn", "GetCatalogItems")]
    [InlineData("FBBtn", "LoginWithFacebook")]
    public void LoginOffTheNetworkClosesOverlayForASecondTap(string button, string api)
    {
        var auth = Boot.Title();
        var btn = auth.choosePop.transform.Find(button).GetComponent<UnityEngine.UI.Button>();
        // Each case blocks one named API call at a different step of the login chain.
        PlayFabServer.Unreachable.Add(api);
        Tap(auth, btn.onClick.Invoke);
        if (auth.NickNameObj.activeSelf) Nick(auth, "Player");
        Engine.Run(0.1f);
        // Boot.Loading false means the overlay was closed, so the button can be tapped again.
        Assert.False(Boot.Loading);
        Assert.False(InMain());
        // Clearing the list restores every call before the same button is tapped a second time.
        PlayFabServer.Unreachable.Clear();
        btn.onClick.Invoke();
        // Whether the second attempt prompts for a name varies by case, so Until's result decides
        // whether Nick runs.
        if (Boot.Until(() => auth.NickNameObj.activeSelf, 0.1f)) Nick(auth, "Player");
        Assert.True(Boot.Until(InMain));
    }

    [Theory]
    [InlineData("de-DE", true)]
    [InlineData("en-US", false)]
    public void GdprNoticeShowsInEuRegionUntilAccepted(string culture, bool eu)
    {
        // The thread culture is saved and restored in finally so the region set here does not
        // carry over into later tests.
        var old = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            var auth = Boot.Title();
            Assert.Equal(eu, auth.ShowGDPR.activeSelf);
            // Outside the EU the test ends once the notice is confirmed hidden.
            if (!eu) return;
            auth.SaveGDPR();
            Assert.False(auth.ShowGDPR.activeSelf);
            // Reloading Title checks that the acceptance persists rather than only hiding the
            // panel.
            SceneManager.LoadScene("Title");
            Engine.Step();
            Assert.False(Boot.Find<PlayfabAuth>().ShowGDPR.activeSelf);
        }
        finally { CultureInfo.CurrentCulture = old; }
    }

    [Fact]
    public void OutdatedClientGetsUpdatePopupThatOpensStore()
    {
        var auth = Boot.Title();
        // The server asks for 1.0.1, one patch above the client's 1.0.0, which must trigger the
        // update popup.
        PlayFabServer.SetTitleData("Google_version", "1.0.1");
        Tap(auth, auth.SelfLogin);
        Assert.True(auth.VersionPop.activeSelf);
        auth.UpdateToStore();
        // Only the Google Play store prefix is fixed; the package id after it is not checked.
        Assert.StartsWith("https://play.google.com/store/apps/details?id=", Application.LastOpenedURL);
        // A second later the game is still at Title with no nickname entry, so the outdated client
        // is not let in.
        Engine.Run(1f);
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Assert.False(auth.NickNameObj.activeSelf);
    }

    /// <summary>Client 1.0.0 against the server's version, compared part by part: an older first part lets it in, whatever follows.</summary>
    [Fact]
    public void LoginComparesVersionsPartByPart()
    {
        var auth = Boot.Title();
        // Server 0.9.9 against client 1.0.0: the first parts 0 and 1 decide, so the following 9s,
        // each above 0, do not bring up the popup.
        PlayFabServer.SetTitleData("Google_version", "0.9.9");
        Tap(auth, auth.SelfLogin);
        Assert.False(auth.VersionPop.activeSelf);
        Assert.True(auth.NickNameObj.activeSelf);
    }

    [Fact]
    public void AccountTaggedAsCheaterIsStoppedAtLogin()
    {
        Boot.InMain();
        // The tag is added on the server after the account exists, so it is only seen on the next
        // login.
        PlayFabServer.AddTag(Boot.GM.UserID, "Cheater");
        Boot.Find<UIManager>().loadHome();
        Engine.Step();
        var auth = Boot.Find<PlayfabAuth>();
        auth.LastLogInMethod();
        Engine.Run(1f);
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        // Only part of the status text is checked, together with its red color, to confirm the
        // stop message is the one shown.
        Assert.Contains("Contact : contact@gamestudio.example", auth.CurrentStatus.text);
        Assert.Equal(Color.red, auth.CurrentStatus.color);
    }
}

/*
 * Drives the game's screens through their own UI: each test starts the game with Boot, finds
 * components with Boot.Find, fires button onClick handlers or simulated presses, then advances
 * time with Engine.Step or Engine.Run before checking which objects are active, their texts, mixer
 * levels and the player's data held by PlayFabServer. The three static helpers open the options
 * popup, press its buttons by child path and read mixer levels. Most tests end by requiring
 * Engine.Exceptions to be empty, so a thrown error fails the test even when every other check
 * passes.
 */
using System;
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Options, save and quit, the tutorial, the status bar and frame counter, screen effects.</summary>
public class ScreenTests
{
    /// <summary>
    /// The popup is looked up only after the Menu/Option click, so the pop_option returned is the
    /// one that click opened.
    /// </summary>
    static pop_option OpenOptions()
    {
        Boot.Find<UIManager>().transform.Find("Menu/Option").GetComponent<Button>().onClick.Invoke();
        return Boot.Find<pop_option>();
    }

    /// <summary>
    /// The button path is relative to the popup, and onClick is invoked directly, so no pointer
    /// events or press animation take part.
    /// </summary>
    static void Tap(pop_option o, string button) => o.transform.Find(button).GetComponent<Button>().onClick.Invoke();

    /// <summary>
    /// Returns the exposed mixer parameter in decibels; the option tests expect -80 for a
    /// switched-off channel and 0 for one switched on.
    /// </summary>
    static float Mixer(string name)
    {
        Boot.GM.Mixer.GetFloat(name, out float v);
        return v;
    }

    [Fact]
    public void OptionsSwitchSoundAndBatteryAndOpenLinksMailAndFacebookLink()
    {
        Boot.InMain();
        var my = Boot.My;
        var o = OpenOptions();
        Assert.Equal("USER ID : " + PlayFabServer.Player().PlayFabId, o.userid.text);
        Assert.Equal("Ver 1.0.0", o.ver.text);
        // Defaults before any tap: music and effects on, low-battery mode off.
        Assert.True(o.music_on.activeSelf && o.fx_on.activeSelf && o.lowbat_off.activeSelf);
        Assert.False(o.CafeObj.activeSelf);

        Tap(o, "Music");
        Assert.False(my.BgmOn);
        Assert.Equal(-80f, Mixer("bgmvol"));
        Assert.True(o.music_off.activeSelf && !o.music_on.activeSelf);
        Tap(o, "Fx");
        Assert.False(my.FxOn);
        Assert.Equal(-80f, Mixer("fxvol"));
        Assert.True(o.fx_off.activeSelf);
        // A second Music tap switches it back, restoring the bgm level to 0 dB.
        Tap(o, "Music");
        Assert.Equal(0f, Mixer("bgmvol"));
        Assert.True(o.music_on.activeSelf);
        Tap(o, "LowBat");
        Assert.True(Boot.GM.LowBattery);
        Assert.True(o.lowbat_on.activeSelf && !o.lowbat_off.activeSelf);

        Tap(o, "Review");
        Assert.Equal(Boot.GM.Reviewurl(), Application.LastOpenedURL);
        Assert.True(my.review);
        Tap(o, "Facebook");
        Assert.StartsWith("https://www.facebook.com/", Application.LastOpenedURL);
        Tap(o, "Contact");
        string mail = Application.LastOpenedURL;
        Assert.StartsWith("mailto:contact@", mail);
        // The mail link is percent-encoded: %20 for spaces, %26 for the ampersand in the subject
        // and %3a for colons.
        Assert.Contains("?subject=D%26A%20Questions&body=Please%20fill%20out%20the%20contents%20here.", mail);
        // The check ignores case because the hex digits of an escape may be written in either
        // case.
        Assert.Contains("PlayerID%20%3a%20" + PlayFabServer.Player().PlayFabId, mail, StringComparison.OrdinalIgnoreCase);
        Assert.Contains("Player%20Name%20%3a%20Tester", mail, StringComparison.OrdinalIgnoreCase);
        // A '+' here would mean spaces were form-encoded, which mail clients would show literally.
        Assert.DoesNotContain("+", mail);

        Assert.True(o.FBisConnect.activeSelf);
        Tap(o, "Link");
        // The link result is checked only after a step, since the Link tap alone does not set
        // FBLinked.
        Engine.Step();
        Assert.True(Boot.GM.FBLinked);
        Assert.NotNull(PlayFabServer.Player().FacebookToken);
        Assert.True(o.FBisConnected.activeSelf && !o.FBisConnect.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SaveAndQuitSavesThenQuitsAndBackKeyAsksFirst()
    {
        Boot.InMain();
        var ui = Boot.Find<UIManager>();
        // Back asks first: a step after Escape shows QuitObj without requesting a quit.
        Engine.KeyUp(KeyCode.Escape);
        Engine.Step();
        Assert.True(ui.QuitObj.activeSelf);
        Assert.False(Engine.QuitRequested);
        // Gold changes after the prompt opens, so finding 4321 in statsjson proves the save
        // happens when Quit is pressed.
        Boot.My.Gold = 4321;
        ui.QuitObj.transform.Find("Quit").GetComponent<Button>().onClick.Invoke();
        Engine.Step();
        Assert.True(Engine.QuitRequested);
        Assert.Contains("4321", PlayFabServer.Player().Data["statsjson"].Value);
    }

    /// <summary>A new player's tutorial: eight steps, each its text and arrow; steps 1, 3, 4, 5 open their tabs; then it closes and stays closed.</summary>
    [Fact]
    public void TutorialWalksStepsWithTheirTabsThenCloses()
    {
        Boot.InMain();
        var t = Boot.Find<TutorialManager>();
        var tabs = Boot.Find<Tap_Select0>();
        Assert.True(t.TutoObj.activeSelf);
        Assert.True(t.Arrows[0].activeSelf);
        Assert.StartsWith("Welcome, alchemist!", t.tutodesc.text);
        // tabOf[step] is the only tab expected open after that step, e.g. step 3 leaves tap[1]
        // open and step 5 leaves tap[5] open; index 0 is never read because the loop starts at 1.
        int[] tabOf = { 0, 0, 0, 1, 2, 5, 5, 5 };
        var next = t.TutoObj.transform.Find("Next").GetComponent<Button>();
        for (int step = 1; step <= 7; step++)
        {
            next.onClick.Invoke();
            Assert.Equal(step, Boot.My.tutorial);
            // Exactly one arrow is lit, the one whose index equals the current step.
            Assert.Equal(new[] { step }, Enumerable.Range(0, 8).Where(i => t.Arrows[i].activeSelf));
            Assert.Equal(LocalizeManager.Instance.translate("tutodesc" + step), t.tutodesc.text);
            Assert.Equal(new[] { tabOf[step] }, Enumerable.Range(0, tabs.tap.Length).Where(i => tabs.tap[i].activeSelf));
        }
        Assert.Equal("That's all! Clear stages and become the greatest alchemist.", t.tutodesc.text);
        next.onClick.Invoke();
        Assert.False(t.TutoObj.activeSelf);
        Assert.DoesNotContain(t.Arrows, a => a.activeSelf);

        // Saving and reloading Main shows the finished tutorial is kept and not shown again.
        Boot.GM.Save();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
        Engine.Step();
        Assert.False(Boot.Find<TutorialManager>().TutoObj.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void StatusBarShowsClockBatteryNetworkAndFrameCounter()
    {
        Boot.InMain();
        var s = Boot.Find<DeviceStatus>();
        SystemInfo.batteryLevel = 0.35f;
        SystemInfo.batteryStatus = BatteryStatus.Charging;
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        // The clock is read before running because a minute may turn over during the run, so
        // either reading is accepted.
        var before = DateTime.Now.ToString("HH:mm");
        Engine.Run(1.05f);
        Assert.Contains(s.clock.text, new[] { before, DateTime.Now.ToString("HH:mm") });
        Assert.Equal(0.35f, s.battery.fillAmount);
        Assert.True(s.charge.activeSelf);
        Assert.True(s.lte.activeSelf && !s.wifi.activeSelf && !s.NoInternet.activeSelf);
        Application.internetReachability = NetworkReachability.NotReachable;
        SystemInfo.batteryStatus = BatteryStatus.Discharging;
        Engine.Run(1f);
        Assert.True(s.NoInternet.activeSelf && !s.lte.activeSelf && !s.wifi.activeSelf);
        Assert.False(s.charge.activeSelf);
        // The frame counter's label is read after the status-bar runs above.
        Assert.Equal("60FPS", Boot.Find<ShowFPS>().label.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ButtonsScaleWhilePressedAndReturnOnRelease()
    {
        Boot.InMain();
        var button = Boot.Find<UIManager>().transform.Find("Menu/Quest").GetComponent<ButtonTransition>();
        // Held for 0.35 s the button grows to 1.2; released, it returns to 1 within 0.25 s and its
        // click opens the quest popup.
        EventSystem.Press(button.gameObject);
        Engine.Run(0.35f);
        Assert.Equal(1.2f, button.transform.localScale.x, 3);
        EventSystem.Release();
        Engine.Run(0.25f);
        Assert.Equal(1f, button.transform.localScale.x, 3);
        Assert.True(Boot.Find<Popup_Quest>() != null);
        EventSystem.Press(button.gameObject);
        Engine.Run(0.35f);
        // Leaving the button while pressed also restores its scale, without a release.
        button.OnPointerExit(new PointerEventData(null));
        Engine.Run(0.25f);
        Assert.Equal(1f, button.transform.localScale.x, 3);

        // Tab buttons use ButtonTransition2, which shrinks to 0.9 while pressed instead of
        // growing.
        var tab = Boot.Find<Tap_Select0>().transform.Find("Bar/Store").GetComponent<ButtonTransition2>();
        EventSystem.Press(tab.gameObject);
        Engine.Run(0.35f);
        Assert.Equal(0.9f, tab.transform.localScale.x, 3);
        EventSystem.Release();
        Engine.Run(0.25f);
        Assert.Equal(1f, tab.transform.localScale.x, 3);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>A shown lock takes the touch from the control under it: the terms Ok, the worn item's disassemble.</summary>
    [Fact]
    public void ShownLockTakesTheTouchFromTheControlUnderIt()
    {
        // Touch returns the object that received the press, so a covering lock object is returned
        // instead of the control under it, and null when nothing covers it.
        static GameObject Touch(GameObject go) { var cover = EventSystem.Press(go); EventSystem.Release(); Engine.Step(); return cover; }
        var auth = Boot.Title();
        Touch(auth.GuestBtn);
        var rule = auth.rulePop.GetComponent<pop_rule>();
        var ok = rule.transform.Find("Ok").gameObject;
        // With only the first toggle on, the lock still covers Ok and the terms stay open.
        Touch(rule.tog1.gameObject);
        Assert.Equal(rule.lockobj, Touch(ok));
        Assert.True(auth.rulePop.activeSelf);
        Touch(rule.tog2.gameObject);
        Assert.Null(Touch(ok));
        Assert.False(auth.rulePop.activeSelf);

        Boot.InMain();
        var te = Boot.Find<Tap_Equipment>();
        // Tapping the first worn slot opens the item popup with its disassemble lock shown.
        Touch(te.CurrentEq[0].gameObject);
        Assert.True(te.disasLock.activeSelf);
        Assert.Equal(te.disasLock, Touch(te.eqPop.transform.Find("Disassemble").gameObject));
        Assert.False(te.disPop.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>The hero's frames loop; the clear popup's box animation plays once and hides it; the item popup's close button waits; the background tiles spread; the hit light fades out.</summary>
    [Fact]
    public void FrameAnimationsDelaysBackgroundAndLightFade()
    {
        var pm = Boot.InMain();
        var ui = Boot.Find<UIManager>();
        var light = pm.transform.Find("Hero/HitLight").GetComponent<Light>();
        // The hit light starts partly faded; Unity's bool conversion then reports it false once it
        // has been destroyed within 0.2 s.
        Assert.InRange(light.intensity, 0.5f, 0.99f);
        Engine.Run(0.2f);
        Assert.False(light);
        var hero = pm.transform.Find("Hero").GetComponent<SpriteAni>();
        var seen = new System.Collections.Generic.HashSet<Sprite>();
        // Thirty steps give the looping animation time to show every frame at least once.
        for (int i = 0; i < 30; i++) { Engine.Step(); seen.Add(hero.Target.sprite); }
        Assert.Equal(hero.Sprites.ToHashSet(), seen);

        var box = ui.ClearPop.GetComponent<BoxAnimation>();
        ui.ClearPop.SetActive(true);
        Assert.Same(box.Sprites[0], box.Target.sprite);
        // At 1.2 s the box shows its third frame and the popup is still up; by 2.1 s in total it
        // has hidden itself.
        Engine.Run(1.2f);
        Assert.Same(box.Sprites[2], box.Target.sprite);
        Assert.True(ui.ClearPop.activeSelf);
        Engine.Run(0.9f);
        Assert.False(ui.ClearPop.activeSelf);

        var close = ui.GetItemPop.transform.Find("Close").gameObject;
        ui.GetItemPop.SetActive(true);
        Assert.False(close.activeSelf);
        Engine.Run(0.55f);
        Assert.True(close.activeSelf);

        var back = Boot.Find<RandomSprites>();
        for (int i = 0; i < back.Sprites.Length; i++)
        {
            // Tile i sits 230/6 units after the previous one, minus a 1.5 to 4.5 offset; for i = 3
            // that is 115, so x must lie in [110.5, 113.5].
            Assert.InRange(back.Sprites[i].transform.localPosition.x, 230f / 6 * i - 4.5f, 230f / 6 * i - 1.5f);
            Assert.Contains(back.Sprites[i].sprite, back.Images);
        }

        Assert.Empty(Engine.Exceptions);
    }
}

using CodeStage.AntiCheat.Detectors;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static readonly string[] MaterialNames = {
        "bottle", "paper",
        "herb", "slime", "fang", "bone", "shell", "ore", "feather", "wing",
        "sand", "clock", "flame", "ember", "venom", "mushroom", "frost", "crystal"
    };

    /// <summary>
    /// Title: the persistent managers (GameManager with AdsManager and the cheating detector,
    /// EventManager, CustomLoader, LocalizeManager, GooglePlayGame) and the login screen (PlayfabAuth
    /// with the terms popup, nickname popup and login buttons; FadeLoad that loads Main).
    /// </summary>
    static void BuildTitle()
    {
        var gm = Add<GameManager>("GameManager", null);
        gm.gameObject.AddComponent<AdsManager>();
        // Anti-Cheat Toolkit's detector, its detection event set in the inspector.
        gm.gameObject.AddComponent<ObscuredCheatingDetector>().detectionEvent.AddListener(() => gm.OnCheaterDetected("Memory"));
        gm.MaterialImgs = new MaterialData[18];
        for (int i = 0; i < 18; i++)
            gm.MaterialImgs[i] = new MaterialData { Name = MaterialNames[i], NeedValue = i < 2 ? 1 : 2 };
        // Item number n of each class: rank n / 4, value as in the server catalog (n + 1) x base.
        int[] valueBase = { 10, 100, 5, 2 };
        var lists = new[] { gm.Weapon, gm.Shield, gm.Amulet, gm.Ring };
        for (int t = 0; t < 4; t++)
            for (int n = 0; n < 24; n++)
                lists[t].Add(new Item { Name = ((ItemType)t).ToString().ToLower() + n, Rank = (ItemRank)(n / 4), Value = (n + 1) * valueBase[t] });
        gm.PotionImgs = new Sprite[50];
        gm.Coins = new AudioClip[4];
        gm.BGMs = new AudioClip[3];
        gm.BGM_Boss = new AudioClip[2];
        gm.Hurt_man = new AudioClip[2];
        gm.Hurt_mon = new AudioClip[2];

        Add<EventManager>("EventManager", null);
        Add<CustomLoader>("CustomLoader", null);
        Add<LocalizeManager>("LocalizeManager", null);
        Add<GooglePlayGame>("GooglePlayGame", null);

        var ui = Go("Login");
        var auth = ui.AddComponent<PlayfabAuth>();
        var fade = Add<FadeLoad>("FadeLoad", null);
        fade.SceneName = "Main";
        auth.LoginSuccess = new UnityEngine.Events.UnityEvent();
        auth.LoginSuccess.AddListener(fade.Load);

        auth.choosePop = Go("choosePop", ui);
        auth.GuestBtn = Btn("GuestBtn", auth.choosePop, auth.SelfLogin);
        auth.GPBtn = Btn("GPBtn", auth.choosePop, auth.GooglePlayLogin);
        auth.GCBtn = Btn("GCBtn", auth.choosePop, auth.GameCenterLogin);
        Btn("FBBtn", auth.choosePop, auth.FacebookLogin);
        // Facebook's init completing is what lets the guest button show.
        auth.InitSuccess = new UnityEngine.Events.UnityEvent();
        auth.InitSuccess.AddListener(() => auth.GuestBtn.SetActive(true));
        auth.lastPop = Go("lastPop", ui);
        Btn("LastLogin", auth.lastPop, auth.LastLogInMethod);
        auth.showChoose = Btn("showChoose", ui, () => auth.choosePop.SetActive(true));
        auth.CurrentStatus = Txt("CurrentStatus", ui);
        auth.versionlabel = Add<TMPro.TextMeshProUGUI>("versionlabel", ui);

        var rule = Add<pop_rule>("rulePop", ui);
        auth.rulePop = rule.gameObject;
        rule.tog1 = Add<Toggle>("tog1", rule.gameObject);
        rule.tog2 = Add<Toggle>("tog2", rule.gameObject);
        Btn("Policy", rule.gameObject, rule.ShowPolicy);
        Btn("Terms", rule.gameObject, rule.ShowTerms);
        rule.lockobj = Lock("lockobj", Btn("Ok", rule.gameObject, auth.RuleOk));

        auth.NickNameObj = Go("NickNameObj", ui);
        auth.NickNameInput = Add<InputField>("NickNameInput", auth.NickNameObj);
        Btn("Ok", auth.NickNameObj, auth.CheckNickName);
        auth.NickNameErrorObj = Go("NickNameErrorObj", auth.NickNameObj, false);
        auth.nickerror = Txt("nickerror", auth.NickNameErrorObj);

        auth.ShowGDPR = Go("ShowGDPR", ui, false);
        Btn("Ok", auth.ShowGDPR, auth.SaveGDPR);
        auth.VersionPop = Go("VersionPop", ui, false);
        Btn("Update", auth.VersionPop, auth.UpdateToStore);

        // The game's two UI fonts, whose atlases test sets to point filtering.
        Add<test>("test", null).fonts = new Font[2];
    }
}

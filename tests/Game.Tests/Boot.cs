using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the player does: a fresh engine and server (the domain reload), the project's
/// scenes, a seeded Random, then Title; and, where a test needs it, a guest logged in up to Main.
/// </summary>
static class Boot
{
    public static PlayfabAuth Title(int seed = 1)
    {
        Engine.Reset();
        Scenes.Register();
        Random.InitState(seed);
        SceneManager.LoadScene("Title");
        Engine.Step();
        return Object.FindObjectOfType<PlayfabAuth>();
    }

    /// <summary>Runs frames until the condition holds, at most the given seconds; says whether it held.</summary>
    public static bool Until(System.Func<bool> done, float seconds = 30f)
    {
        for (int i = 0; i < seconds / Engine.FrameTime && !done(); i++) Engine.Step();
        return done();
    }

    /// <summary>Guest login from Title: terms, first nickname where asked, then Main loaded and its first calls answered.</summary>
    public static void Guest(PlayfabAuth auth, string nick = "Tester")
    {
        auth.SelfLogin();
        if (auth.rulePop.activeSelf)
        {
            var rule = auth.rulePop.GetComponent<pop_rule>();
            rule.tog1.isOn = rule.tog2.isOn = true;
            auth.RuleOk();
        }
        Until(() => !auth || auth.NickNameObj.activeSelf);
        if (auth && auth.NickNameObj.activeSelf)
        {
            auth.NickNameInput.text = nick;
            auth.CheckNickName();
        }
        Assert.True(Until(() => SceneManager.GetActiveScene().name == "Main" && Object.FindObjectOfType<PlayerManager>() != null));
        Engine.Run(0.1f);
    }

    /// <summary>A new guest in Main.</summary>
    public static PlayerManager InMain(int seed = 1)
    {
        Guest(Title(seed));
        return Object.FindObjectOfType<PlayerManager>();
    }

    /// <summary>The loading overlay is up.</summary>
    public static bool Loading => Find<CustomLoader>().panel.activeSelf;

    public static GameManager GM => GameManager.Instance;
    public static Data My => GameManager.Instance.myData;
    public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    /// <summary>
    /// Presses OK on the diamond confirmation popup that UIManager shows once the server has told the
    /// balance, and runs the frames of the charge and of the calls made after it (a save, a rename).
    /// </summary>
    public static void OkDia()
    {
        var ui = Find<UIManager>();
        Assert.True(Until(() => ui.PopUpAskDia.activeSelf, 0.1f));
        ui.OkDia();
        Engine.Run(0.1f);
    }
}

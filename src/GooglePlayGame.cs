/*
 * Keeps one Google Play Games component alive across scenes. The first instance sets up and
 * activates the platform in Awake, then signs the user in and stores the server auth code.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

/// <summary>
/// GPGS(구글플레이 인증) 기능을 관리합니다.
/// 게임 시작시 자동으로 인증합니다.
/// </summary>
public class GooglePlayGame : MonoBehaviour
{
    public static GooglePlayGame Instance = null;

    private static int COUNT = 0;

    private int index;

    public string serverAuthCode;

    private void Awake()
    {
        // COUNT rises on every Awake, so only the first instance (index 0) survives; later copies
        // destroy their own GameObject.
        index = COUNT;

        COUNT++;

        if (index != 0)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);

            Instance = this;

            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                .AddOauthScope("profile")
                .RequestServerAuthCode(false)
                .Build();

            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.Activate();

            if (!Social.localUser.authenticated)
            {
                Social.localUser.Authenticate((bool success) =>
                {
                    if (success)
                    {
                        // Set only after a successful sign-in or when the user was already signed
                        // in; on failure it stays unset.
                        serverAuthCode = PlayGamesPlatform.Instance.GetServerAuthCode();
                        Debug.Log("GPGS Login Success");
                    }
                    else Debug.Log("GPGS Login Fail");
                });
            }
            else serverAuthCode = PlayGamesPlatform.Instance.GetServerAuthCode();
        }
    }
}

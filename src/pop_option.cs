/*
 * Drives the options popup: the sound, effects and low-battery toggles, links out for review,
 * community and contact, and linking the player to a Facebook login through PlayFab. OnEnable
 * shows the user ID and app version and calls InitONOFF. InitONOFF syncs each toggle's on and off
 * objects with the stored flags and also picks the language of the support mail. Each toggle
 * method flips its flag, hands it to GameManager and calls InitONOFF again to redraw. AddLink
 * either links the current Facebook access token directly or logs in first; LinkComplete or
 * LinkError then closes the loading overlay.
 */
using BackEnd;
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Net.Mail;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;
using Facebook.Unity;

public class pop_option : MonoBehaviour
{
    GameManager GM;
    LocalizeManager LM;
    public UIManager UM;
    Data myData;

    public TextMeshProUGUI userid;
    public TextMeshProUGUI ver;

    public GameObject CafeObj;
    public GameObject LangObj;

    public GameObject music_on, music_off;
    public GameObject fx_on, fx_off;
    public GameObject lowbat_on, lowbat_off;

    string mailto = "contact@telmelor.example";
    /// <summary>
    /// Set by InitONOFF according to the language. subject is stored already escaped, while
    /// msgstart is escaped later along with the rest of the mail body.
    /// </summary>
    string subject;
    string msgstart;

    public GameObject FBisConnected, FBisConnect;

    void Awake()
    {
        GM = GameManager.Instance;
        myData = GM.myData;
        LM = LocalizeManager.Instance;
    }
    void OnEnable()
    {
        userid.text = "USER ID : " + GM.UserID;

        // The language panel always starts closed when the popup opens.
        LangObj.SetActive(false);
        //게임 음악 이펙트 초기화
        InitONOFF();

        ver.text = "Ver " + Application.version;

        SetFBConnect();
    }

    void SetFBConnect()
    {
        FBisConnect.SetActive(!GM.FBLinked);
        FBisConnected.SetActive(GM.FBLinked);
    }

    void InitONOFF()
    {
        //게임 음악 이펙트 초기화
        if (myData.BgmOn)
        {
            music_on.SetActive(true);
            music_off.SetActive(false);
        }
        else
        {
            music_on.SetActive(false);
            music_off.SetActive(true);
        }

        if (myData.FxOn)
        {
            fx_on.SetActive(true);
            fx_off.SetActive(false);
        }
        else
        {
            fx_on.SetActive(false);
            fx_off.SetActive(true);
        }

        if (GM.LowBattery)
        {
            lowbat_on.SetActive(true);
            lowbat_off.SetActive(false);
        }
        else
        {
            lowbat_on.SetActive(false);
            lowbat_off.SetActive(true);
        }

        //언어에 따라 NAVER CAFE 보이기
        if (LM.Language == "Korean")
        {
            CafeObj.SetActive(true);
            subject = EscapeURL("던전&알케미스트 문의사항");
            msgstart = "이 곳에 내용을 작성해주세요.\n\n\n\n";
        }
        else
        {
            CafeObj.SetActive(false);
            subject = EscapeURL("D&A Questions");
            msgstart = "Please fill out the contents here.\n\n\n\n";
        }
    }
    public void Music()
    {
        myData.BgmOn = !myData.BgmOn;
        // GameManager is called after the flag flips, and the buttons are then redrawn from the
        // new value.
        GM.SetVol();
        InitONOFF();
    }
    public void Fx()
    {
        myData.FxOn = !myData.FxOn;
        GM.SetVol();
        InitONOFF();
    }
    public void LowBat()
    {
        // The low-battery setting is read and written through GameManager rather than through
        // myData.
        GM.SetLowBattery(!GM.LowBattery);
        InitONOFF();
    }


    public void Review()
    {
        // GM and myData are fetched here if still null, so Review also works when it is called
        // before Awake.
        if(GM == null)
        {
            GM = GameManager.Instance; 
        }
        if (myData == null)
        {
            myData = GM.myData;
        }
        Application.OpenURL(GM.Reviewurl());
        myData.review = true;
    }
    public void Facebook()
    {
        Application.OpenURL("https://www.facebook.com/TelmeLor");
    }
    public void Cafe()
    {
        Application.OpenURL("https://cafe.naver.com/examplecafe");
    }
    public void Contact()
    {
        // The body adds the player ID, display name, device model, OS and app version below the
        // user's text. It is escaped as a whole so that newlines and symbols survive in the mailto
        // link.
        string body = EscapeURL(msgstart +
               "________\n\n" +
               "PlayerID : " + GM.UserID + "\n\n" +
               "Player Name : " + GM.UserDisplayName + "\n\n" +
               "Device Model : " + SystemInfo.deviceModel + "\n\n" +
               "Device OS : " + SystemInfo.operatingSystem + "\n\n" +
               "Application Version : " + Application.version + "\n\n" +
               "________");
        Application.OpenURL("mailto:" + mailto + "?subject=" + subject + "&body=" + body);
    }

    string EscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    //페이스북 링크
    public void AddLink()
    {
        // An account that is already linked returns at once, without showing the loading overlay.
        if (GM.FBLinked)
        {
            return;
        }
        Debug.Log("Linking...");
        EventManager.TriggerEvent(MyEvent.LoadingOn);
        // With an existing Facebook session, the token is linked right away; otherwise a Facebook
        // login runs first and links from its callback. ForceLink set to false leaves a Facebook
        // account that is already linked to another player where it is.
        if (AccessToken.CurrentAccessToken != null)
        {
            PlayFabClientAPI.LinkFacebookAccount(new LinkFacebookAccountRequest
            {
                AccessToken = AccessToken.CurrentAccessToken.TokenString,
                ForceLink = false
            }, LinkComplete, LinkError);
        }
        else {
            FB.LogInWithReadPermissions(callback: OnFacebookLoggedInForLink);
        }
    }

    /// <summary>
    /// Records the link so that later SetFBConnect and AddLink calls see it, then swaps the buttons
    /// and hides the loading overlay.
    /// </summary>
    void LinkComplete(LinkFacebookAccountResult result)
    {
        GM.FBLinked = true;
        SetFBConnect();
        GM.GemSound();
        EventManager.TriggerEvent(MyEvent.LoadingOff);
        Debug.Log("PlayFab 페북 링크 성공. Session ticket: " + result.ToString());
    }
    /// <summary>
    /// Both paths hide the loading overlay; on failure, an error popup is shown as well.
    /// </summary>
    void LinkError(PlayFabError error)
    {
        UM.PopError();
        EventManager.TriggerEvent(MyEvent.LoadingOff);
        Debug.Log("PlayFab Facebook 링크 실패 Auth Failed: " + error.GenerateErrorReport());
    }
    /// <summary>
    /// When the Facebook login reports an error, only the overlay is hidden and the error is
    /// logged; no link is attempted.
    /// </summary>
    void OnFacebookLoggedInForLink(ILoginResult result)
    {
        if (result == null || string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("Facebook Auth Complete!");
            //PlayFab에 페이스북 연결
            PlayFabClientAPI.LinkFacebookAccount(new LinkFacebookAccountRequest
            {
                AccessToken = AccessToken.CurrentAccessToken.TokenString,
                ForceLink = false
            }, LinkComplete, LinkError);
        }
        else
        {
            EventManager.TriggerEvent(MyEvent.LoadingOff);
            Debug.Log("Facebook Auth Failed: " + result.Error + "\n" + result.RawResult);
        }

    }

}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using GooglePlayGames;
using Facebook.Unity;
using UnityEngine.UI;
using PlayFab.ProfilesModels;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

public class PlayfabAuth : MonoBehaviour {
    
    string _message = null;
    public UnityEvent StartFunc;
    public UnityEvent InitSuccess;
    GameManager GM;

    public GameObject GCBtn;
    public GameObject GuestBtn;
    public GameObject GPBtn;
    public TextMeshProUGUI versionlabel;

    public GameObject VersionPop;
    public GameObject ShowGDPR;
    public GameObject choosePop;
    public GameObject lastPop;
    public GameObject showChoose;

    LoginType CurrentLogin;
    public GameObject NickNameObj;
    public GameObject NickNameErrorObj;
    public Text nickerror;
    public InputField NickNameInput;

    string[] EU_CODES = new string[]{"AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT", "LV", "LT", "LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE", "GB"};
    public GameObject rulePop;
    UnityAction oknext;

    public UnityEvent LoginSuccess;
    public Text CurrentStatus;



    private void Awake()
    {
        GM = GameManager.Instance;
        Time.timeScale = 1f;
        StartFunc.Invoke();
        versionlabel.text = "Ver " + Application.version;
        
        GM.StopBGM();
        GCBtn.SetActive(false);
        GuestBtn.SetActive(false);
#if UNITY_IOS
        GPBtn.SetActive(false);
#else
        GPBtn.SetActive(true);
#endif
        NickNameObj.SetActive(false);
        

        if (isEURegion() && !ObscuredPrefs.GetBool("gdpr"))
        {
            ShowGDPR.SetActive(true);
        }
        rulePop.SetActive(false);
        VersionPop.SetActive(false);
    }

    public void UpdateToStore()
    {
        Application.OpenURL(GM.Reviewurl());
    }

    private int[] versionNum(string version)
    {
        string[] parts = version.Split('.');
        int[] verNum = new int[3];

        for (int i = 0; i < parts.Length; i++)
        {
            verNum[i] = Convert.ToInt32(parts[i]);
        }
        return verNum;
    }

    private void HandleAuthenticated(bool success)
    {
        if (success)
        {
            Debug.Log("**** Handle Authenticated Success");
            GooglePlayGame.Instance.serverAuthCode = PlayGamesPlatform.Instance.GetServerAuthCode();
            // 성공
            GooglePlayLogin();
        }
        else
        {
            Debug.Log("**** Handle Authenticated FAILED");
            EventManager.TriggerEvent(MyEvent.LoadingOff);
        }
    }

    void HandleGameCenterAuthenticated(bool success)
    {
        if (success)
        {
            Debug.Log("**** Handle Authenticated Success");
            // 성공
        }
        else
        {
            // 실패
            EventManager.TriggerEvent(MyEvent.LoadingOff);
            SetMessage("Game Center Authenticated FAILED", false);
        }
    }

    public void SaveGDPR()
    {
        ObscuredPrefs.SetBool("gdpr", true);
        ShowGDPR.SetActive(false);
    }

    public bool isEURegion()
    {
        string myRegion = PreciseLocale.GetRegion();
        foreach (string code in EU_CODES)
        {
            if (code.Equals(myRegion))
            {
                return true;
            }
        }
        return false;
    }

    public void Start()
    {
        
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            InitSuccess.Invoke();
        }
        else
        {
            //Handle FB.Init
            FB.Init(() =>
            {
                FB.ActivateApp();
                InitSuccess.Invoke();
            });
        }

        CurrentLogin = (LoginType)ObscuredPrefs.GetInt("logintype", (int)LoginType.NONE);

        if (CurrentLogin == LoginType.NONE)
        {
            choosePop.SetActive(true);
            lastPop.SetActive(false);
            showChoose.SetActive(false);
        }
        else
        {
            choosePop.SetActive(false);
            lastPop.SetActive(true);
            showChoose.SetActive(true);
        }
    }

    public void LastLogInMethod()
    {
        switch (CurrentLogin)
        {
            case LoginType.GAMECENTER:
                GameCenterLogin();
                break;
            case LoginType.FACEBOOK:
                FacebookLogin();
                break;
            case LoginType.GOOGLEPLAY:
#if UNITY_IOS
                GameCenterLogin();
#else
                GooglePlayLogin();
#endif
                break;
            case LoginType.GUEST:
                SelfLogin();
                break;
        }
    }

    public void CheckNickName()
    {
        NickNameErrorObj.SetActive(false);
        if (NickNameInput.text.Length < 3)
        {
            NickNameErrorObj.SetActive(true);
            nickerror.text = LocalizeManager.Instance.translate("tooshort");
            return;
        }
        EventManager.TriggerEvent(MyEvent.LoadingOn);
        
        PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = NickNameInput.text }, result2 => {
            GM.UserDisplayName = result2.DisplayName;
            
            NickNameObj.SetActive(false);
            StartCoroutine(LoginProccess());
            
        }, error => {
            EventManager.TriggerEvent(MyEvent.LoadingOff);
            NickNameErrorObj.SetActive(true);
            nickerror.text = LocalizeManager.Instance.translate("notavailable");
        });
    }

    public void RuleOk()
    {
        ObscuredPrefs.SetBool("agree", true);
        rulePop.SetActive(false);
        if(oknext != null)
        {
            oknext();
        }
    }

    void AfterLogin()
    {
        VersionPop.SetActive(false);
        string keyname = "Google_version";
        int[] clientversion = versionNum(Application.version);
        PlayFabClientAPI.GetTitleData(new GetTitleDataRequest(), titleResult => {
            if (titleResult.Data == null || !titleResult.Data.ContainsKey(keyname))
            {
                Debug.Log("No Version");
            }
            else
            {
                int[] savedversion = versionNum(titleResult.Data[keyname]);
                for (int i = 0; i < savedversion.Length; i++)
                {
                    if (savedversion[i] < clientversion[i])
                    {
                        break;
                    }
                    else if (savedversion[i] > clientversion[i])
                    {
                        VersionPop.SetActive(true);
                        EventManager.TriggerEvent(MyEvent.LoadingOff);
                        return;

                    }
                }
                if (titleResult.Data.ContainsKey("RefundList") && titleResult.Data["RefundList"] != null)
                {
                    GM.RefundIDs = titleResult.Data["RefundList"].Split(',');
                }
                EventManager.TriggerEvent(MyEvent.LoadingOn);
                PlayFabClientAPI.GetAccountInfo(new GetAccountInfoRequest(), result => {
                    string displayName = result.AccountInfo.TitleInfo.DisplayName;
                    
                    if (displayName == string.Empty || displayName == null)
                    {
                        EventManager.TriggerEvent(MyEvent.LoadingOff);
                        NickNameObj.SetActive(true);
                        NickNameErrorObj.SetActive(false);
                    }
                    else
                    {
                        GM.UserDisplayName = displayName;
                        StartCoroutine(LoginProccess());
                    }
                    if(result.AccountInfo.FacebookInfo != null)
                    {
                        GM.FBLinked = true;
                    }
                }, LoginError, null);
            }
        }, error => {

            Debug.Log("Got error getting titleData:");
            Debug.Log(error.GenerateErrorReport());
            EventManager.TriggerEvent(MyEvent.LoadingOff);
        }, null);
        
    }

    IEnumerator LoginProccess()
    {
        string lang =LocalizeManager.Instance.Language;

        string langCode = string.Empty;
        if (lang == "Korean")
        {
            langCode = "ko";
        }
        else if (lang == "Japanese")
        {
            langCode = "ja";
        }
        else if (lang == "Chinese")
        {
            langCode = "zh_Hant";
        }
        else if(lang == "German")
        {
            langCode = "de";
        }
        else
        {
            langCode = "en";
        }
        EventManager.TriggerEvent(MyEvent.LoadingOn);
        bool done = false;
        bool isError = false;
        PlayFabClientAPI.GetPlayerTags(new GetPlayerTagsRequest { PlayFabId = GM.UserID }, result =>
        {
            if (result.Tags.Contains("title.DBFB.Cheater"))
            {
                Debug.Log("치트 유저");
                //Show Cheat User;
                if (lang == "Korean")
                {
                    SetMessage("치트 유저로 감지되었습니다\n 만약 아니라면 이메일로 문의하십시오 \n Contact : contact@gamestudio.example", true);
                }
                else
                {
                    SetMessage("Cheating User \n If you are not Cheating User \n Contact : contact@gamestudio.example", true);
                }
                isError = true;
            }
            else
            {
                done = true;
            }

        }, error =>
        {
            done = true;
        });

        while (!done)
        {
            if (isError)
            {
                EventManager.TriggerEvent(MyEvent.LoadingOff);
                yield break;
            }
            yield return null;
        }

        GetUserDataResult userData = new GetUserDataResult();
        done = false;
        isError = false;
        
        SetMessage("Loading User Data", false);
        PlayFabProfilesAPI.SetProfileLanguage(new SetProfileLanguageRequest { Language = langCode }, null, null);
        PlayFabClientAPI.GetUserData(new GetUserDataRequest(), result =>
        {
            userData = result;
            if (result.Data.ContainsKey("stagejson"))
            {
                stageData stagedata = JsonUtility.FromJson<stageData>(result.Data["stagejson"].Value);
                GM.SetData(stagedata);
            }
            if (result.Data.ContainsKey("cosjson"))
            {
                CosData cosData = JsonUtility.FromJson<CosData>(result.Data["cosjson"].Value);
                GM.SetData(cosData);
            }
            if (result.Data.ContainsKey("statsjson"))
            {
                StatsData statsData = JsonUtility.FromJson<StatsData>(result.Data["statsjson"].Value);
                GM.SetData(statsData);
            }
            if (result.Data.ContainsKey("buffjson"))
            {
                BuffData buffData = JsonUtility.FromJson<BuffData>(result.Data["buffjson"].Value);
                GM.SetData(buffData);
            }
            if (result.Data.ContainsKey("materialjson"))
            {
                MDJson[] mdjson = JsonHelper.FromJson<MDJson>(result.Data["materialjson"].Value);
                GM.SetData(mdjson);
            }

            done = true;
        }, error =>
        {
            isError = true;
            Debug.Log(error.GenerateErrorReport());
        },null);

        while (!done)
        {
            if (isError)
            {
                EventManager.TriggerEvent(MyEvent.LoadingOff);
                yield break;
            }
            yield return null;
        }


        done = false;
        isError = false;

        SetMessage("Loading Catalog Items", false);
        PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest(), result =>
        {
            GM.CurrentCatalog = new List<CatalogItem>(result.Catalog);
            done = true;
            SetMessage("Load Catalog Items Success.", false);
        }, error =>
        {
            Debug.LogError(error.GenerateErrorReport());
            SetMessage("Load Catalog Items Failed.", false);
            isError = true;
        }, null);


        while (!done)
        {
            if (isError)
            {
                EventManager.TriggerEvent(MyEvent.LoadingOff);
                yield break;
            }
            yield return null;
        }

        done = false;
        isError = false;

        PlayFabClientAPI.GetPlayerStatistics(new GetPlayerStatisticsRequest(), result =>
        {
            GM.statisticsResult = result;
            if(result.Statistics.Exists(item => item.StatisticName == "Max Stage"))
            {
                GM.myData.MaxStage = result.Statistics.Find(item => item.StatisticName == "Max Stage").Value;
            }
            
        }, null, null);



        PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), result =>
        {
            if (result.Inventory.Count < 1)
            {
                PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
                {
                    FunctionName = "BasicItem",
                    GeneratePlayStreamEvent = true
                },
                result2 =>
                {
                    SetMessage("Get First Item Success.", false);
                    PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), result3 =>
                    {

                        GM.Inventory = result3;
                        if (result3.VirtualCurrency.ContainsKey("DI"))
                        {
                            GM.Diamond = result3.VirtualCurrency["DI"];
                        }

                        SetMessage("Load First User Inventory Success.", false);

                        //아이템이 없었던 유저의 경우 기본으로 장착
                        Debug.Log("기본아이템 장착");
                        GM.myData.Eq_Weapon = GM.Inventory.Inventory.Find(Item =>
                        Item.ItemClass == "Weapon").ItemInstanceId;
                        GM.myData.Eq_Shield = GM.Inventory.Inventory.Find(Item =>
                        Item.ItemClass == "Shield").ItemInstanceId;
                        GM.myData.Eq_Amulet = GM.Inventory.Inventory.Find(Item =>
                        Item.ItemClass == "Amulet").ItemInstanceId;
                        GM.myData.Eq_Ring = GM.Inventory.Inventory.Find(Item =>
                        Item.ItemClass == "Ring").ItemInstanceId;


                        GM.Save();
                        done = true;

                    }, error3 =>
                    {
                        SetMessage("Get First User Inventory Failed.", false);
                        isError = true;
                    },null);

                }, error2 =>
                {

                    SetMessage("Get First User Inventory Failed.", false);
                    isError = true;

                }, null, null);

            }
            else
            {
                GM.Inventory = result;
                if (result.VirtualCurrency.ContainsKey("DI"))
                {
                    GM.Diamond = result.VirtualCurrency["DI"];
                }

                SetMessage("Load User Inventory Success.", false);
                done = true;
            }

        }, error =>
        {
            SetMessage("Get User Inventory Failed.", false);
            isError = true;
        }, null);


        while (!done)
        {
            if (isError)
            {
                EventManager.TriggerEvent(MyEvent.LoadingOff);
                yield break;
            }
            yield return null;
        }

        if (userData.Data.ContainsKey("equipjson"))
        {
            EquipData savedequip = JsonUtility.FromJson<EquipData>(userData.Data["equipjson"].Value);
            GM.SetData(savedequip);
        }

        SetMessage("Loading...", false);
        LoginSuccess.Invoke();
    }

    public void GooglePlayLogin()
    {
        if (CheckAgree(GooglePlayLogin))
        {
            EventManager.TriggerEvent(MyEvent.LoadingOn);
            if (!Social.localUser.authenticated)
            {
                Social.localUser.Authenticate(HandleAuthenticated);
                return;
            }
            if (GooglePlayGame.Instance.serverAuthCode != string.Empty && GM.UserID != string.Empty && CurrentLogin == LoginType.GOOGLEPLAY)
            {
                SetMessage("Login With Google Play - Success", false);
                AfterLogin();
                return;
            }
            
            EventManager.TriggerEvent(MyEvent.LoadingOn);
            if (GooglePlayGame.Instance.serverAuthCode == string.Empty)
            {
                SetMessage("Google Play Auth Code Error", false);
                EventManager.TriggerEvent(MyEvent.LoadingOff);
                return;
            }
            var request = new LoginWithGoogleAccountRequest
            {
                TitleId = PlayFabSettings.TitleId, //There is a bug in the SDK needs the TitleId
                CreateAccount = true,
                ServerAuthCode = GooglePlayGame.Instance.serverAuthCode
            };
            SetMessage("Logging In With Google Play", false);
            PlayFabClientAPI.LoginWithGoogleAccount(request, LoginCompleteGooglePlay, error => { LoginError(error); });
        }
    }

    void LoginCompleteGooglePlay(LoginResult result)
    {
        updateLoginSession(result);
        CurrentLogin = LoginType.GOOGLEPLAY;
        ObscuredPrefs.SetInt("logintype", (int) CurrentLogin);
        SetMessage("Login With Google Play - Success", false);
        AfterLogin();
    }

    public void GameCenterLogin()
    {
        if (CheckAgree(GameCenterLogin))
        {
            EventManager.TriggerEvent(MyEvent.LoadingOn);
            if (!Social.localUser.authenticated)
            {
                Social.localUser.Authenticate(HandleGameCenterAuthenticated);
                return;
            }
            var request = new LoginWithGameCenterRequest { CreateAccount = true, PlayerId = Social.localUser.id };
            SetMessage("Logging In With Game Center", false);
            PlayFabClientAPI.LoginWithGameCenter(request, LoginCompleteGameCenter, error => {
                LoginError(error);
            });
        }
    }
    public void FacebookLogin()
    {
        if (CheckAgree(FacebookLogin))
        {
            EventManager.TriggerEvent(MyEvent.LoadingOn);
            SetMessage("Logging In With Facebook", false);
            if(AccessToken.CurrentAccessToken!= null)
            {
                var request = new LoginWithFacebookRequest { CreateAccount = true, AccessToken = AccessToken.CurrentAccessToken.TokenString };
                PlayFabClientAPI.LoginWithFacebook(request, LoginCompleteFacebook, OnPlayfabFacebookAuthFailed);
            }
            else
            {
                OnFacebookInitialized();
            }
            
        }
    }

    bool CheckAgree(UnityAction action = null)
    {
        if (ObscuredPrefs.GetBool("agree"))
        {
            return true;
        }
        else
        {
            rulePop.SetActive(true);
            if (action != null)
            {
                oknext = action;
            }
            return false;
        }
    }

    public void SelfLogin()
    {
        if (CheckAgree(SelfLogin))
        {
            EventManager.TriggerEvent(MyEvent.LoadingOn);
            SetMessage("Logging In", false);
            string customid = ObscuredPrefs.GetString("customid", SystemInfo.deviceUniqueIdentifier);
            PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { TitleId = "YOUR_PLAYFAB_TITLE_ID", CustomId = customid, CreateAccount = true }, result =>
            {
                LoginCompleteGuest(result);
                ObscuredPrefs.SetString("customid", customid);
            },
                error =>
                {
                    LoginError(error);
                });
        }
    }

    void LoginError(PlayFabError error)
    {
        if (error.ErrorMessage != "Account banned")
        {
            SetMessage(error.ErrorMessage, false);
        }
        else
        {
            SetMessage(error.ErrorMessage, true);
        }
        EventManager.TriggerEvent(MyEvent.LoadingOff);
    }


    void LoginCompleteGameCenter(LoginResult result)
    {
        updateLoginSession(result);

        CurrentLogin = LoginType.GAMECENTER;
        ObscuredPrefs.SetInt("logintype", (int)CurrentLogin);
        SetMessage("Login With Game Center - Success", false);
        AfterLogin();
    }

    void LoginCompleteFacebook(LoginResult result)
    {
        CurrentLogin = LoginType.FACEBOOK;
        ObscuredPrefs.SetInt("logintype", (int)CurrentLogin);
        updateLoginSession(result);
        
        SetMessage("Login With Facebook - Success", false);
        AfterLogin();

    }

    void LoginCompleteGuest(LoginResult result)
    {
        updateLoginSession(result);

        CurrentLogin = LoginType.GUEST;
        ObscuredPrefs.SetInt("logintype", (int)CurrentLogin);
        SetMessage("Guest Log In Success", false);
        AfterLogin();
    }
    void updateLoginSession(LoginResult r)
    {
        GM.UserID = r.PlayFabId;
        
        string key = "LastLogIn";
        PlayFabClientAPI.GetTime(new GetTimeRequest(), result2 =>
        {
            string timenow = result2.Time + "-" + UnityEngine.Random.Range(0, 100);

            var request = new UpdateUserDataRequest
            {
                Data = new Dictionary<string, string> {
                    { key, timenow }
                }
            };
            PlayFabClientAPI.UpdateUserData(request, result => {
                GameManager.Instance.loginvalue = timenow;
                Debug.Log("Successfully updated Log in data");
            }, error => Debug.Log(error.GenerateErrorReport()));
        }, error => Debug.Log(error.GenerateErrorReport()));
    }

    public void AddLink()
    {
        SetMessage("Linking...", false);
        if (AccessToken.CurrentAccessToken != null)
        {
            PlayFabClientAPI.LinkFacebookAccount(new LinkFacebookAccountRequest
            {
                AccessToken = AccessToken.CurrentAccessToken.TokenString,
                ForceLink = false,
            }, LinkComplete, LinkError);
        }
        else
        {
            FB.LogInWithReadPermissions(null, OnFacebookLoggedInForLink);
        }
    }

    private void OnFacebookLoggedInForLink(ILoginResult result)
    {
        if ((result == null || string.IsNullOrEmpty(result.Error)) && AccessToken.CurrentAccessToken != null)
        {
            SetMessage("Facebook Auth Complete!", false);
            PlayFabClientAPI.LinkFacebookAccount(new LinkFacebookAccountRequest
            {
                AccessToken = AccessToken.CurrentAccessToken.TokenString,
                ForceLink = false,
            }, LinkComplete, LinkError);
        }
        else
        {
            SetMessage("Facebook Auth Failed: " + result.Error + "\n" + result.RawResult, true);
        }
    }
    private void LinkComplete(LinkFacebookAccountResult result)
    {
        SetMessage("PlayFab 페북 링크 성공. Session ticket: " + result.ToString(), false);
    }

    private void LinkError(PlayFabError error)
    {
        SetMessage("PlayFab Facebook 링크 실패 Auth Failed: " + error.GenerateErrorReport(), true);
    }

    #region Facebook
    // Facebook
    // Once Facebook SDK is loaded
    private void OnFacebookInitialized()
    {
        SetMessage("Logging into Facebook...", false);
        FB.LogInWithReadPermissions(null, OnFacebookLoggedIn);
    }
    private void OnFacebookLoggedIn(ILoginResult result)
    {
        if ((result == null || string.IsNullOrEmpty(result.Error)) && AccessToken.CurrentAccessToken != null)
        {
            SetMessage("Facebook Auth Complete!",false) ;
            var request = new LoginWithFacebookRequest { CreateAccount = true, AccessToken = AccessToken.CurrentAccessToken.TokenString };
            PlayFabClientAPI.LoginWithFacebook(request, LoginCompleteFacebook, LoginError);
        }
        else
        {
            EventManager.TriggerEvent(MyEvent.LoadingOff);
            SetMessage("Facebook Auth Failed: " + result.Error + "\n" + result.RawResult, true);
        }
    }

    private void OnPlayfabFacebookAuthFailed(PlayFabError error)
    {
        FB.LogInWithReadPermissions(null, OnFacebookLoggedIn);
        if(error.ErrorMessage != "Account banned")
        {
            SetMessage("PlayFab Facebook Auth Failed: " + error.ErrorMessage, false);
        }
        else
        {
            SetMessage("PlayFab Facebook Auth Failed: " + error.ErrorMessage, true);
        }

    }

    // End Facebook
    #endregion
    public void SetMessage(string message, bool error = false)
    {
        CurrentStatus.text = message;
        
        if (error)
        {
            CurrentStatus.color = Color.red;
        }
        else
        {
            CurrentStatus.color = Color.white;
        }
    }
}

/*
 * Shows the stage leaderboards, a friend list and a read-only view of a listed player's saved
 * build, all fetched through PlayFab. Enabling the popup calls GM.Save and then starts two loads.
 * loadrank requests the Max Stage and Cumulative Stage top 100 plus the player's own row on each
 * board. GetFriendRank requests up to 20 friend entries on Max Stage. Each row stores its list
 * index and a RankType, and ShowInfo uses that pair to pick a PlayFab ID from Leaderboard_Max,
 * Leaderboard_Cum or Leaderboard_Friend. It then loads that player's saved JSON data and chains
 * two rank lookups before showing the userInfo panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

public class Popup_rank : MonoBehaviour {
    GameManager GM;
    PlayerManager PM;
    Data myData;

    /// <summary>
    /// Row objects for the Max, Cumulative and friend lists. Each is indexed in step with
    /// rankcells1, rankcells2 and rankcells3, which must be at least as long.
    /// </summary>
    public GameObject[] cellobjs1;
    public GameObject[] cellobjs2;
    public GameObject[] cellobjs3;

    /// <summary>
    /// Rows for the player's own position, hidden until the matching around-player request
    /// succeeds.
    /// </summary>
    public GameObject mycellobjs1;
    public GameObject mycellobjs2;

    public cell_rank[] rankcells1;
    public cell_rank[] rankcells2;
    public cell_rank[] rankcells3;
    public cell_rank myrankcells1;
    public cell_rank myrankcells2;

    public GameObject loading;
    public GameObject userInfo;
    public GameObject fri_loading;

    public Image HairShow;
    public Image FaceShow;
    public Image BodyShow;
    public Image Leg1Show;
    public Image Leg2Show;

    public Image Eq_Weapon;
    public Image Eq_Shield;

    public Image MountImg;
    public GameObject mountobj;

    public TextMeshProUGUI atklv;
    public TextMeshProUGUI hplv;

    public Image[] Eq_icon;
    public Image[] Eq_back;
    public TextMeshProUGUI[] Eq_Echant;
    public Text userName;

    public GameObject[] pets;
    public TextMeshProUGUI[] PetLv;
    public TextMeshProUGUI AlchemyLv;
    public TextMeshProUGUI ReturnLv;

    public TextMeshProUGUI currentplayer_rank_max;
    public TextMeshProUGUI currentplayer_rank_cum;
    public Text currentplayer_stage_max;
    public Text currentplayer_stage_cum;

    /// <summary>
    /// The My entries come from loadrank for the local player; the Current entries come from
    /// whichever player ShowInfo last opened.
    /// </summary>
    public PlayerLeaderboardEntry MyLeaderboard_Max, MyLeaderboard_Cum;
    public PlayerLeaderboardEntry CurrentLeaderboard_Max, CurrentLeaderboard_Cum;

    public GameObject AddBtn;
    public GameObject addpop;
    public Text F_errorMsg;
    public InputField NickNameInput;

    /// <summary>
    /// Replaced on each successful load. Rows hold indexes into these lists, so ShowInfo reads the
    /// list as it was last loaded.
    /// </summary>
    public List<PlayerLeaderboardEntry> Leaderboard_Max = new List<PlayerLeaderboardEntry>();
    public List<PlayerLeaderboardEntry> Leaderboard_Cum = new List<PlayerLeaderboardEntry>();
    public List<PlayerLeaderboardEntry> Leaderboard_Friend = new List<PlayerLeaderboardEntry>();

    /// <summary>
    /// Holds the running loadrank so that a later load can stop the earlier wait.
    /// </summary>
    Coroutine co;

    /// <summary>
    /// Every row starts hidden and appears only when its request succeeds.
    /// </summary>
    void Awake() {
        GM = GameManager.Instance;
        myData = GM.myData;
        PM = FindObjectOfType<PlayerManager>();
        for (int i = 0; i < cellobjs1.Length; i++) {
            cellobjs1[i].SetActive(false);
        }
        mycellobjs1.SetActive(false);
        for (int i = 0; i < cellobjs2.Length; i++) {
            cellobjs2[i].SetActive(false);
        }
        mycellobjs2.SetActive(false);
        for (int i = 0; i < cellobjs3.Length; i++) {
            cellobjs3[i].SetActive(false);
        }
    }

    private void OnEnable() {
        // Runs before any request is sent, then the add and info popups are closed and both lists
        // are requested.
        GM.Save();
        addpop.SetActive(false);
        userInfo.SetActive(false);
        GetLeaderBoard();
        GetFriendRank();
    }
    public void ShowMe() {
        ShowInfo(RankType.Self, 0);
    }
    /// <summary>
    /// num is the rank field of the tapped row, which is the index into the list for that type.
    /// Self ignores it.
    /// </summary>
    public void ShowInfo(RankType type, int num) {
        EventManager.TriggerEvent(MyEvent.LoadingOn);
        userInfo.SetActive(false);
        string userid = string.Empty;
        switch (type) {
            case RankType.Top:
                userid = Leaderboard_Max[num].PlayFabId;
                userName.text = Leaderboard_Max[num].DisplayName;
                break;
            case RankType.Cum:
                userid = Leaderboard_Cum[num].PlayFabId;
                userName.text = Leaderboard_Cum[num].DisplayName;
                break;
            case RankType.Self:
                userid = GM.UserID;
                userName.text = GM.UserDisplayName;
                break;
            case RankType.Friend:
                userid = Leaderboard_Friend[num].PlayFabId;
                userName.text = Leaderboard_Friend[num].DisplayName;
                break;
        }
        // Reset first, because the mount is shown again only when the loaded cosmetics say so.
        mountobj.SetActive(false);

        // Stays empty when no case matched, and then no request is made.
        if (userid == string.Empty) {
            return;
        }

        // Each block below runs only when its key is present, so a missing key leaves those
        // widgets showing the previously viewed player's values. Values are JSON strings parsed
        // with JsonUtility, and the parsed numbers are used directly as indexes into the GM and PM
        // asset arrays.
        PlayFabClientAPI.GetUserData(new GetUserDataRequest() { PlayFabId = userid }, (result) => {
            if (result.Data.ContainsKey("equipjson")) {
                var loadEquip = JsonUtility.FromJson<EquipData>(result.Data["equipjson"].Value);
                var current = loadEquip.currentEquipment;

                Eq_Weapon.sprite = GM.Weapon[current.Weapon].Image;
                Eq_Shield.sprite = GM.Shield[current.Shield].Image;

                // Slots 0–3 hold weapon, shield, amulet and ring. Each item's Rank enum, cast to
                // int, picks its frame colour from Item_Rank_Color.
                Eq_icon[0].sprite = GM.Weapon[current.Weapon].Image;
                Eq_back[0].color = GM.Item_Rank_Color[(int)GM.Weapon[current.Weapon].Rank];
                Eq_Echant[0].text = "+" + current.WeaponEnchant;
                Eq_icon[1].sprite = GM.Shield[current.Shield].Image;
                Eq_back[1].color = GM.Item_Rank_Color[(int)GM.Shield[current.Shield].Rank];
                Eq_Echant[1].text = "+" + current.ShieldEnchant;
                Eq_icon[2].sprite = GM.Amulet[current.Amulet].Image;
                Eq_back[2].color = GM.Item_Rank_Color[(int)GM.Amulet[current.Amulet].Rank];
                Eq_Echant[2].text = "+" + current.AmuletEnchant;
                Eq_icon[3].sprite = GM.Ring[current.Ring].Image;
                Eq_back[3].color = GM.Item_Rank_Color[(int)GM.Ring[current.Ring].Rank];
                Eq_Echant[3].text = "+" + current.RingEnchant;
            }
            if (result.Data.ContainsKey("cosjson")) {
                var loadCos = JsonUtility.FromJson<CosData>(result.Data["cosjson"].Value);
                HairShow.sprite = PM.Cos_Hair[loadCos.Cos_Current_hair];
                FaceShow.sprite = PM.Cos_Face[loadCos.Cos_Current_face];
                BodyShow.sprite = PM.Cos_Body[loadCos.Cos_Current_body];
                // Both leg images use the body selection as their index into Cos_Leg.
                Leg1Show.sprite = PM.Cos_Leg[loadCos.Cos_Current_body];
                Leg2Show.sprite = PM.Cos_Leg[loadCos.Cos_Current_body];

                if (loadCos.isMount) {
                    mountobj.SetActive(true);
                    MountImg.sprite = PM.Mounts[loadCos.Cos_Current_Mount].Image1;
                }
            }
            if (result.Data.ContainsKey("statsjson")) {
                var loadStats = JsonUtility.FromJson<StatsData>(result.Data["statsjson"].Value);
                atklv.text = "Lv." + loadStats.Red_AtkLv;
                hplv.text = "Lv." + loadStats.Red_HpLv;
            }
            if (result.Data.ContainsKey("buffjson")) {
                var loadBuff = JsonUtility.FromJson<BuffData>(result.Data["buffjson"].Value);
                // SummonsLv is read once per pet slot, so it needs at least pets.Length entries. A
                // level of 0 hides that pet.
                for (int i = 0; i < pets.Length; i++) {
                    pets[i].SetActive(loadBuff.SummonsLv[i] > 0);
                    PetLv[i].text = "Lv." + loadBuff.SummonsLv[i].ToString();
                }
                AlchemyLv.text = "Lv." + loadBuff.MainResearchLv.ToString();
                ReturnLv.text = "x" + loadBuff.player_return.ToString();
            }

            // Starts only after the user data arrives. The Cumulative lookup is nested inside it,
            // so the panel opens only when both rank lookups succeed, and a failure in either one
            // just clears the loading overlay.
            PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest { MaxResultsCount = 1, StatisticName = "Max Stage", PlayFabId = userid }, (result2) => {
                CurrentLeaderboard_Max = result2.Leaderboard[0];
                // Position is zero-based, so position 0 shows as 1. N0 adds group separators, for
                // example 12345 as 12,345 in an English culture.
                currentplayer_rank_max.text = (CurrentLeaderboard_Max.Position + 1).ToString();
                currentplayer_stage_max.text = CurrentLeaderboard_Max.StatValue.ToString("N0");

                PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest { MaxResultsCount = 1, StatisticName = "Cumulative Stage", PlayFabId = userid }, (result3) => {
                    CurrentLeaderboard_Cum = result3.Leaderboard[0];
                    currentplayer_rank_cum.text = (CurrentLeaderboard_Cum.Position + 1).ToString();
                    currentplayer_stage_cum.text = CurrentLeaderboard_Cum.StatValue.ToString("N0");

                    userInfo.SetActive(true);
                    EventManager.TriggerEvent(MyEvent.LoadingOff);
                },
                (error) => {
                    EventManager.TriggerEvent(MyEvent.LoadingOff);
                });
            },
            (error) => {
                EventManager.TriggerEvent(MyEvent.LoadingOff);
            });
        },
        (error) => {
            Debug.Log(error.GenerateErrorReport());
            EventManager.TriggerEvent(MyEvent.LoadingOff);
        });
    }

    private void GetLeaderBoard() {
        // Stopping the old coroutine ends only its wait. Requests it already sent still run their
        // callbacks and fill rows.
        if (co != null) StopCoroutine(co);
        co = StartCoroutine(loadrank());
    }

    /// <summary>
    /// num indexes Leaderboard_Friend as last loaded. On success GetFriendRank reloads the list and
    /// hides the spinner itself.
    /// </summary>
    public void DeleteFriend(int num) {
        fri_loading.SetActive(true);
        PlayFabClientAPI.RemoveFriend(new RemoveFriendRequest { FriendPlayFabId = Leaderboard_Friend[num].PlayFabId }, (result) => {
            GetFriendRank();
        },
        (error) => {
            fri_loading.SetActive(false);
        });
    }
    public void AddFriend() {
        // The friend is looked up by the title display name exactly as typed. On failure the
        // server message is shown and the add popup stays open.
        PlayFabClientAPI.AddFriend(new AddFriendRequest { FriendTitleDisplayName = NickNameInput.text }, (result) => {
            GetFriendRank();
            addpop.SetActive(false);
        },
        (error) => {
            F_errorMsg.text = error.ErrorMessage;
            fri_loading.SetActive(false);
        });
    }
    public void AddFriendPop() {
        F_errorMsg.text = string.Empty;
        NickNameInput.text = string.Empty;
        addpop.SetActive(true);
    }
    private void GetFriendRank() {
        // The add button stays hidden while loading and comes back only when fewer than 20 entries
        // return, so a full page of 20 keeps it hidden.
        AddBtn.SetActive(false);

        fri_loading.SetActive(true);
        PlayFabClientAPI.GetFriendLeaderboard(new GetFriendLeaderboardRequest { MaxResultsCount = 20, StartPosition = 0, StatisticName = "Max Stage" }, (result) => {
            Leaderboard_Friend = new List<PlayerLeaderboardEntry>(result.Leaderboard);
            for (int i = 0; i < cellobjs3.Length; i++) {
                if (i < Leaderboard_Friend.Count) {
                    cellobjs3[i].SetActive(true);
                    rankcells3[i].Rank.text = (Leaderboard_Friend[i].Position + 1).ToString();
                    rankcells3[i].Name.text = Leaderboard_Friend[i].DisplayName;
                    rankcells3[i].Value.text = Leaderboard_Friend[i].StatValue.ToString("N0");
                    // Stores the list index rather than the board position, so ShowInfo(Friend,
                    // rank) reads this same entry.
                    rankcells3[i].rank = i;
                    rankcells3[i].type = RankType.Friend;
                    rankcells3[i].Name.color = Color.white;
                    // The player's own row is found by display name and drawn in yellow; every
                    // other name is reset to white first, because rows are reused between loads.
                    if (Leaderboard_Friend[i].DisplayName == GM.UserDisplayName) {
                        rankcells3[i].Name.color = Color.yellow;
                    }
                } else {
                    cellobjs3[i].SetActive(false);
                }
            }
            if (Leaderboard_Friend.Count < 20) {
                AddBtn.SetActive(true);
            }
            fri_loading.SetActive(false);
        },
        (error) => {
            fri_loading.SetActive(false);
        });
    }
    IEnumerator loadrank() {
        // All four requests start at once. doneCount counts the successes and isError marks any
        // failure.
        int doneCount = 0;
        bool isError = false;

        loading.SetActive(true);

        // Up to 100 entries are requested, but only as many as cellobjs1 holds are shown, and
        // spare row objects are hidden.
        PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest { MaxResultsCount = 100, StartPosition = 0, StatisticName = "Max Stage" }, (result) => {
            Leaderboard_Max = new List<PlayerLeaderboardEntry>(result.Leaderboard);
            for (int i = 0; i < cellobjs1.Length; i++) {
                if (i < Leaderboard_Max.Count) {
                    cellobjs1[i].SetActive(true);
                    rankcells1[i].Rank.text = (Leaderboard_Max[i].Position + 1).ToString();
                    rankcells1[i].Name.text = Leaderboard_Max[i].DisplayName;
                    rankcells1[i].Value.text = Leaderboard_Max[i].StatValue.ToString("N0");
                    rankcells1[i].rank = i;
                    rankcells1[i].type = RankType.Top;
                    rankcells1[i].Name.color = Color.white;
                    if (Leaderboard_Max[i].DisplayName == GM.UserDisplayName) {
                        rankcells1[i].Name.color = Color.yellow;
                    }
                } else {
                    cellobjs1[i].SetActive(false);
                }
            }
            doneCount++;
        },
            (error) => {
                isError = true;
            });

        PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest { MaxResultsCount = 1, StatisticName = "Max Stage" }, (result) => {
            // Needs a non-empty result. An empty list throws, doneCount never reaches 4, and the
            // coroutine waits while the popup stays enabled.
            MyLeaderboard_Max = result.Leaderboard[0];
            myrankcells1.Rank.text = (MyLeaderboard_Max.Position + 1).ToString();
            myrankcells1.Name.text = MyLeaderboard_Max.DisplayName;
            myrankcells1.Value.text = MyLeaderboard_Max.StatValue.ToString("N0");
            myrankcells1.type = RankType.Top;
            mycellobjs1.SetActive(true);
            doneCount++;
        },
            (error) => {
                isError = true;
            });

        // Same layout as the Max Stage list, filling the second set of rows and tagging them Cum
        // for ShowInfo.
        PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest { MaxResultsCount = 100, StartPosition = 0, StatisticName = "Cumulative Stage" }, (result) => {
            Leaderboard_Cum = new List<PlayerLeaderboardEntry>(result.Leaderboard);
            for (int i = 0; i < cellobjs2.Length; i++) {
                if (i < Leaderboard_Cum.Count) {
                    cellobjs2[i].SetActive(true);
                    rankcells2[i].Rank.text = (Leaderboard_Cum[i].Position + 1).ToString();
                    rankcells2[i].Name.text = Leaderboard_Cum[i].DisplayName;
                    rankcells2[i].Value.text = Leaderboard_Cum[i].StatValue.ToString("N0");
                    rankcells2[i].rank = i;
                    rankcells2[i].type = RankType.Cum;
                    rankcells2[i].Name.color = Color.white;
                    if (Leaderboard_Cum[i].DisplayName == GM.UserDisplayName) {
                        rankcells2[i].Name.color = Color.yellow;
                    }
                } else {
                    cellobjs2[i].SetActive(false);
                }
            }
            doneCount++;
        },
            (error) => {
                isError = true;
            });

        // Same single-entry lookup as for Max Stage, feeding the second own-rank row, and it
        // likewise needs a non-empty result before it can count.
        PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest { MaxResultsCount = 1, StatisticName = "Cumulative Stage" }, (result) => {
            MyLeaderboard_Cum = result.Leaderboard[0];
            myrankcells2.Rank.text = (MyLeaderboard_Cum.Position + 1).ToString();
            myrankcells2.Name.text = MyLeaderboard_Cum.DisplayName;
            myrankcells2.Value.text = MyLeaderboard_Cum.StatValue.ToString("N0");
            myrankcells2.type = RankType.Cum;
            mycellobjs2.SetActive(true);
            doneCount++;
        },
            (error) => {
                isError = true;
            });

        // The overlay hides once all four callbacks succeed, or as soon as any of them fails.
        while (doneCount < 4) {
            if (isError) {
                break;
            }
            yield return null;
        }

        // Reached after all four requests succeed or at the first failure. Requests still pending
        // at that point may fill their rows after the overlay is gone.
        loading.SetActive(false);
    }
}

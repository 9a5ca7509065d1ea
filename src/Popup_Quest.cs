/*
 * Shows three quest tabs and pays diamond rewards from them. Tab 0 lists quests 0–5, tab 1 lists
 * repeatable quests 6–11 and tab 2 lists five daily quests. SelectTap records the tab, and
 * ShowDesc rebuilds that tab's cells from UIManager quest figures and the saved counters in Data.
 * Each reward method checks the counter against its goal, raises the saved progress count, reports
 * an analytics event, adds diamonds and fires QuestUpdate, which calls ShowDesc again while the
 * popup is enabled. LateUpdate keeps the repeatable counters and the daily reset countdown current
 * every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

public class Popup_Quest : MonoBehaviour {
    /// <summary>
    /// Indexed by quest number: tab 0 uses cells 0–5 and tab 1 uses cells 6–11, so the array needs
    /// at least 12 entries.
    /// </summary>
    public Cell_Quest[] tap_cell;
    /// <summary>
    /// Completion badges for quests 0–5, indexed like tap_cell.
    /// </summary>
    public GameObject[] complete;
    /// <summary>
    /// SelectTap walks tap by index and uses the same index for tap_light, so tap_light must be at
    /// least as long as tap.
    /// </summary>
    public GameObject[] tap;
    public GameObject[] tap_light;
    /// <summary>
    /// The five daily cells; complete_daily uses the same index.
    /// </summary>
    public Cell_Quest[] tap_cell_daily;
    public GameObject[] complete_daily;

    GameManager GM;
    PlayerManager PM;
    LocalizeManager LM;

    public UIManager UM;

    Data myData;

    /// <summary>
    /// Not reset on disable, so OnEnable reopens the popup on the last selected tab.
    /// </summary>
    int currenttap = 0;

    void Awake() {
        GM = GameManager.Instance;
        myData = GM.myData;
        PM = FindObjectOfType<PlayerManager>();
        LM = LocalizeManager.Instance;
    }

    void OnEnable() {
        // The tab is redrawn before the listeners are added, and both quest updates and the day
        // rollover redraw it later.
        SelectTap(currenttap);
        EventManager.StartListening(MyEvent.QuestUpdate, ShowDesc);
        EventManager.StartListening(MyEvent.DayOver, ShowDesc);
    }
    void OnDisable() {
        // While the popup is disabled ShowDesc is not called; OnEnable redraws on return.
        EventManager.StopListening(MyEvent.QuestUpdate, ShowDesc);
        EventManager.StopListening(MyEvent.DayOver, ShowDesc);
    }

    /// <summary>
    /// Expects 0, 1 or 2. Any other value turns every tab page off, and ShowDesc then changes
    /// nothing because no case matches.
    /// </summary>
    public void SelectTap(int type) {
        currenttap = type;
        for (int i = 0; i < tap.Length; i++) {
            if (i == currenttap) {
                tap[i].SetActive(true);
                tap_light[i].SetActive(true);
            } else {
                tap[i].SetActive(false);
                tap_light[i].SetActive(false);
            }
        }
        ShowDesc();
    }
    private void ShowDesc() {
        switch (currenttap) {
            case 0:
                for (int i = 0; i < 6; i++) {
                    complete[i].SetActive(UM.QuestComplete(i));
                    tap_cell[i].Title.text = MergeText(LM.translate("questtitle" + i), " (", myData.QuestProgress[i].ToString(), ")");
                    tap_cell[i].Start.text = string.Empty;
                    tap_cell[i].End.text = MergeText(UM.quest_data[i].ToString(), "/", UM.QuestGoal(i, 1).ToString());
                    tap_cell[i].RewardDesc.text = UM.QuestReward(i).ToString();

                    // The gauge fills between the two goal levels rather than from zero. With goal
                    // 0 at 100, goal 1 at 200 and 150 done, (150 - 100) / 100 = 0.5. The lock
                    // hides at 1 or more.
                    float progress = ((UM.quest_data[i] * 1f) - UM.QuestGoal(i, 0)) / (UM.QuestGoal(i, 1) - UM.QuestGoal(i, 0));
                    tap_cell[i].Gage.fillAmount = progress;
                    tap_cell[i].Lock.SetActive(progress < 1);
                }
                // This runs after the loop, so badge 0 stays hidden whatever QuestComplete(0)
                // returns.
                complete[0].SetActive(false);
                break;
            case 1:
                for (int i = 6; i < 12; i++) {
                    tap_cell[i].Title.text = MergeText(LM.translate("questtitle" + i), " (", myData.QuestProgress[i].ToString(), ")");
                    tap_cell[i].Start.text = string.Empty;
                    tap_cell[i].End.text = MergeText(UM.quest_data[i].ToString(), "/", UM.QuestGoal(i, 1).ToString());
                    tap_cell[i].RewardDesc.text = UM.QuestReward(i).ToString();

                    // Repeatable quests fill from zero, so 30 of 60 shows 0.5. Values above the
                    // goal leave the lock hidden, because only progress < 1 shows it.
                    float progress = ((UM.quest_data[i] * 1f) / UM.QuestGoal(i, 1));
                    tap_cell[i].Gage.fillAmount = progress;
                    tap_cell[i].Lock.SetActive(progress < 1);
                }
                break;
            case 2:
                for (int i = 0; i < 5; i++) {
                    complete_daily[i].SetActive(UM.QuestCompleteDaily(i));
                    tap_cell_daily[i].Start.text = string.Empty;
                    tap_cell_daily[i].End.text = MergeText((myData.quest_data_daily[i]).ToString(), "/", UM.QuestGoal_daily(i).ToString());
                    // The fixed 10 matches the diamonds that GetRewardDaily pays.
                    tap_cell_daily[i].RewardDesc.text = 10.ToString();

                    float progress = (myData.quest_data_daily[i] * 1f) / UM.QuestGoal_daily(i);
                    tap_cell_daily[i].Gage.fillAmount = progress;
                    tap_cell_daily[i].Lock.SetActive(progress < 1);
                }
                // Daily titles come from fixed keys rather than from the loop index, so this list
                // sets which text each of the five slots shows.
                tap_cell_daily[0].Title.text = MergeText(LM.translate("quest_sand"));
                tap_cell_daily[1].Title.text = MergeText(LM.translate("questtitle11"));
                tap_cell_daily[2].Title.text = MergeText(LM.translate("questtitle6"));
                tap_cell_daily[3].Title.text = MergeText(LM.translate("questtitle7"));
                tap_cell_daily[4].Title.text = MergeText(LM.translate("quest_ads"));
                break;
        }
    }
    public void GetRewardDaily(int type) {
        // Any positive count blocks a second claim, so each daily quest pays at most once while
        // its count stays above zero.
        if (myData.QuestProgressDaily[type] > 0) {
            return;
        }
        // For a positive goal this returns while the counter is below it. With a goal of 10, 9
        // gives less than 1 and returns, and 10 gives 1 and goes on.
        if (myData.quest_data_daily[type] / UM.QuestGoal_daily(type) < 1) {
            return;
        }
        myData.QuestProgressDaily[type]++;
        Dictionary<string, object> parameters = new Dictionary<string, object> { { "Type", "QuestProgress" + type }, { "Result", "daily_quest_done" } };
        GM.SendEvent("quest_done_daily", parameters);
        GM.AddDia(10, () => UM.ShowGotReward(UIManager.GiftType.Dia, 10));
        EventManager.TriggerEvent(MyEvent.QuestUpdate);
    }
    public void GetReward(int type) {
        // Unlike the daily claim there is no claimed flag. Each successful claim raises
        // QuestProgress, and the check compares against goal level 1.
        if (UM.quest_data[type] / UM.QuestGoal(type, 1) < 1) {
            return;
        }
        // The old count is kept for the analytics result, e.g. "2 to 3".
        int before = myData.QuestProgress[type];
        myData.QuestProgress[type]++;
        Dictionary<string, object> parameters = new Dictionary<string, object> { { "Type", "QuestProgress" + type }, { "Result", before + " to " + myData.QuestProgress[type] } };
        GM.SendEvent("quest_done_", parameters);
        // The amount is kept in a local so the diamonds added and the amount shown by the callback
        // match. It is read after QuestProgress has been raised.
        int reward = UM.QuestReward(type);
        GM.AddDia(reward, () => UM.ShowGotReward(UIManager.GiftType.Dia, reward));
        EventManager.TriggerEvent(MyEvent.QuestUpdate);
    }
    public void GetRewardRepeat(int slot) {
        // Slots 0–5 map to quests 6–11, so slot 2 is quest 8.
        int type = slot + 6;
        if (UM.quest_data[type] / UM.QuestGoal(type, 1) < 1) {
            return;
        }
        myData.QuestProgress[type]++;
        Dictionary<string, object> parameters = new Dictionary<string, object> { { "Type", "RepeatableQuest" + type }, { "Result", myData.QuestProgress[type].ToString() } };
        GM.SendEvent("quest_done_", parameters);
        int reward = UM.QuestReward(type);
        GM.AddDia(reward, () => UM.ShowGotReward(UIManager.GiftType.Dia, reward));
        UM.GetResultQuest(type);
        EventManager.TriggerEvent(MyEvent.QuestUpdate);
    }

    string nextResetText = "NEXT RESET ";
    System.TimeSpan remainTime;
    public TextMeshProUGUI nextresetLabel;
    private void LateUpdate() {
        // Only the counter, gauge and lock are redrawn each frame; titles and rewards change only
        // when ShowDesc runs.
        if (currenttap == 1) {
            for (int i = 6; i < 12; i++) {
                tap_cell[i].End.text = MergeText(UM.quest_data[i].ToString(), "/", UM.QuestGoal(i, 1).ToString());

                float progress = ((UM.quest_data[i] * 1f) / UM.QuestGoal(i, 1));
                tap_cell[i].Gage.fillAmount = progress;
                tap_cell[i].Lock.SetActive(progress < 1);
            }
        }
        if(currenttap == 2) {
            // remainNext is read as seconds. Hours is only the hour part of the span, so whole
            // days are dropped: 3725 seconds shows 01:02:05.
            remainTime = System.TimeSpan.FromSeconds(PM.remainNext);
            nextresetLabel.text = nextResetText + string.Format("{0:D2}:{1:D2}:{2:D2}", remainTime.Hours, remainTime.Minutes, remainTime.Seconds);
        }
    }

    /// <summary>
    /// Appends the pieces in order and skips empty ones. A null piece passes the check, but
    /// StringBuilder.Append adds nothing for a null string.
    /// </summary>
    private string MergeText(string t1 = "", string t2 = "", string t3 = "", string t4 = "", string t5 = "", string t6 = "", string t7 = "") {
        var sb = new System.Text.StringBuilder();
        if (t1 != string.Empty) sb.Append(t1);
        if (t2 != string.Empty) sb.Append(t2);
        if (t3 != string.Empty) sb.Append(t3);
        if (t4 != string.Empty) sb.Append(t4);
        if (t5 != string.Empty) sb.Append(t5);
        if (t6 != string.Empty) sb.Append(t6);
        if (t7 != string.Empty) sb.Append(t7);
        return sb.ToString();
    }
}

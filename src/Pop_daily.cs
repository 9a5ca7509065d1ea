/*
 * Shows a 20-day daily diamond reward calendar and pays out the current day's reward once per day.
 * Init redraws every cell from myData.Day, myData.lastDay and PM.today. GetReward grants the
 * diamonds through GameManager; in the completion callback it records the claim, advances Day,
 * saves and calls Init again. FixedUpdate switches between the claim button and a countdown to the
 * next claim, using PM.remainNext.
 */
using System;
using System.Collections.Generic;
using BackEnd;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using PlayFab;
using PlayFab.ClientModels;
using Facebook.Unity;

public class Pop_daily : MonoBehaviour
{
    GameManager GM;
    public PlayerManager PM;
    Data myData;

    public UIManager UM;

    ObscuredInt viplv;
    ObscuredInt day;
    /// <summary>
    /// Position within the current 20-day cycle: Day 0 to 19 maps to cells 0 to 19, and Day 20
    /// wraps back to 0.
    /// </summary>
    ObscuredInt day20;
    public cell_daily[] cells;
    public Color ColorDone;
    public Color ColorNow;
    public Color ColorYet;

    public Text viplabel;
    /// <summary>
    /// Base diamond amounts for the 20 cells, indexed by day20; reward adds the VIP bonus on top of
    /// these.
    /// </summary>
    readonly ObscuredInt[] rewards = { 100,100,100,100,300,
                                    100,100,100,100, 500,
                                    100,100,100,100, 700,
                                    100,100,100,100, 1000};
    public int tests = 0;
    public GameObject loading;

    void Awake()
    {
        GM = GameManager.Instance;
        myData = GM.myData;
        viplv = myData.VIPLv;
    }

    [ContextMenu("테스트")]
    void OnEnable()
    {
        Init();
    }
    void Init()
    {
        loading.SetActive(false);
        viplv = myData.VIPLv;
        day = myData.Day;
        // Day counts the claims made so far. When nothing has been claimed today, day20 is the
        // index of the cell to claim next. When today is already claimed, it is one past the cell
        // just claimed.
        day20 = day % 20;
        // The level is capped at 20 only in this local copy, which is used for the bonus and the
        // label; level 3, for example, reads BONUS 30%.
        if (viplv >= 20)
        {
            viplv = 20;
            viplabel.text = "VIP Lv.20 MAX (BONUS 200%)";
        }
        else {
            viplabel.text = "VIP Lv." + viplv.ToString() + " (BONUS " + (viplv*10).ToString() + "%)"; 
        }

        for (int i = 0; i < cells.Length; i++)
        {
            ////날짜
            cells[i].day.text = "DAY " + (i + 1).ToString();
            //보상수량
            cells[i].Reward.text = reward(i).ToString();

            //배경 bg 설정
            if (myData.lastDay == PM.today)
            {
                if (day20 == 0)
                {
                    //배경 bg 설정
                    cells[i].dayBack.color = ColorDone;
                    cells[i].Done.SetActive(true);
                }
                else if (i < day20)
                {
                    //배경 bg 설정
                    cells[i].dayBack.color = ColorDone;
                    cells[i].Done.SetActive(true);
                }
                else
                {
                    //배경 bg 설정
                    cells[i].dayBack.color = ColorYet;
                    cells[i].Done.SetActive(false);
                }
            }
            else
            {
                if (i < day20)
                {
                    //배경 bg 설정
                    cells[i].dayBack.color = ColorDone;
                    cells[i].Done.SetActive(true);
                }
                else
                {
                    //배경 bg 설정
                    cells[i].dayBack.color = ColorYet;
                    cells[i].Done.SetActive(false);
                }
            }
        }

        //다음으로 해금될 카드에 체크
        if (myData.lastDay == PM.today)
        {
            if (day20 == 0)
            {
                cells[19].dayBack.color = ColorNow;
            }
            else
            {
                cells[day20 - 1].dayBack.color = ColorNow;
            }
        }
        else
        {
            cells[day20].dayBack.color = ColorNow;
        }
    }

    /// <summary>
    /// Adds 10% of the base per VIP level using integer division: cell 4 at level 3 gives 300 +
    /// 900/10 = 390, and level 20 gives three times the base.
    /// </summary>
    int reward(int i)
    {
        return rewards[i] + ((rewards[i] * viplv) / 10);
    }

    /////////////////////////보상받기////////////////////////////
    public void GetReward()
    {
        // Only one claim is allowed per PM.today value; a second call on the same day does
        // nothing.
        if (myData.lastDay != PM.today)
        {
            // The amount is fixed before the call, so a VIP level-up earned by this claim only
            // affects later rewards.
            int amount = reward(day20);
            GM.AddDia(amount, () =>
            {
                // Everything from here runs inside the callback passed to AddDia, so the claim is
                // recorded only when AddDia invokes it.
                myData.lastDay = PM.today;
                UM.ShowGotReward(UIManager.GiftType.Dia, amount);
                // Claiming the 20th cell (index 19) raises the stored VIP level by one, capped at
                // 20.
                if (day20 == 19)
                {
                    myData.VIPLv += 1;
                    if (myData.VIPLv > 20)
                    {
                        myData.VIPLv = 20;
                    }
                }
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "Type", "reward_daily" },
                    { "Result", "day :" + myData.Day}
                };

                // Both analytics calls read Day before the increment below, so they report Day as
                // it was before this claim.
                GM.LogEvent("reward_daily", "Day_" + myData.Day.ToString(), myData.playtime_all);
                GM.SendEvent("reward_daily", parameters);
                // Day must advance before Save and Init so that the stored data and the redrawn
                // calendar both move on to the next cell.
                myData.Day += 1;
                GM.Save();
                Init();
                return;
            });
        }
    }

    TimeSpan remainTime;
    public TextMeshProUGUI nexttime;
    string nextText = "NEXT\n";

    public GameObject getobj, nextobj;
    /// <summary>
    /// Runs every physics step. When today is claimed and time remains, the countdown replaces the
    /// claim button; otherwise the claim button is shown.
    /// </summary>
    private void FixedUpdate()
    {
        if (myData.lastDay == PM.today && PM.remainNext > 0)
        {
            remainTime = TimeSpan.FromSeconds(PM.remainNext);
            // Only the Hours component is used, so durations of a day or more wrap around; 3725
            // seconds, for example, shows 01:02:05.
            nexttime.text = nextText + string.Format("{0:D2}:{1:D2}:{2:D2}", remainTime.Hours, remainTime.Minutes, remainTime.Seconds);
            getobj.SetActive(false);
            nextobj.SetActive(true);
        }
        else {
            getobj.SetActive(true);
            nextobj.SetActive(false);
        }
    }
}

/*
 * Shows the return reward for the current stage and pays it out. Init writes the labels whenever
 * the popup is enabled, a new stage starts or the player is born, and OnDisable removes those
 * listeners. Update keeps a second lock shown while the player is dead, in fever, waiting or the
 * game is stopped. Both payout buttons compute the amount first, then pay it inside the login
 * check callback, send analytics, and close the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class Popup_Return : MonoBehaviour
{
    GameManager GM;
    PlayerManager PM;
    public GameObject Lock;

    public Text rewardLabel;
    public Text stageLabel;

    Data myData;
    public GameObject lock2;

    private void Awake()
    {
        GM = GameManager.Instance;
        myData = GM.myData;
        PM = FindObjectOfType<PlayerManager>();
    }

    private void OnEnable()
    {
        Init();

        EventManager.StartListening(MyEvent.NewStageStart, Init);
        EventManager.StartListening(MyEvent.PlayerBorn, Init);
    }
    private void OnDisable()
    {
        EventManager.StopListening(MyEvent.NewStageStart, Init);
        EventManager.StopListening(MyEvent.PlayerBorn, Init);
    }
    void Init()
    {
        var Stage = myData.StageNum;
        // Return is locked below stage 20, matching Reward, which yields 0 there, and the early
        // exits in both payout methods.
        Lock.SetActive(Stage < 20);

        if (PM.Ad_ArtiStats(2)  > 0)
        {
            // When the artifact stat at index 2 is positive, the base reward and the bonus are
            // shown separately, as in "1.8K+180".
            rewardLabel.text = GameManager.ToKMB(Reward(Stage)) + "+" + GameManager.ToKMB(RewardBonus(Stage));
        }else
        {
            rewardLabel.text = GameManager.ToKMB(Reward(Stage));
        }      

        stageLabel.text = "STAGE " + myData.StageNum;
    }
    private void Update()
    {
         if (PM.isDead || PM.isFever || PM.isWait || PM.isStopGame)
         {
             lock2.SetActive(true);
         }else
         {
             lock2.SetActive(false);
         }
    }
    ObscuredLong Reward(long stage)
    {
        long value = 0;
        if (stage >= 20)
        {
            // Integer casts truncate each term. For stage 30: 1500 + 500*1 - 200 + 1000*0 = 1800;
            // for stage 20: 1000 + 0 - 200 + 0 = 800.
            value = stage * 50 + 500 * (int)((stage * 0.1f) - 2f) - 200 + 1000 * (int)(stage * 0.01f);
            if (value < 300)
            {
                value = 300;
            }
        }

        return value;
    }
    ObscuredLong RewardBonus(long stage)
    {   
        // The stat is treated as a percent of the base reward: a 1800 reward with a stat of 10
        // gives 180.
        return (long)(Reward(stage) * PM.Ad_ArtiStats(2) * 0.01f);
    }
    public void GetReward()
    {
        var Stage = myData.StageNum;
        // Returning before LoadingOn keeps the loading overlay from being shown with nothing to
        // turn it off.
        if (Stage < 20)
        {
            return;
        }
        EventManager.TriggerEvent(MyEvent.LoadingOn);
        ObscuredLong reward = Reward(Stage) + RewardBonus(Stage);

        GM.CheckCurrentLogIn(() => {
            EventManager.TriggerEvent(MyEvent.LoadingOff);
            // The stage is read before PM.Return is called, so the analytics event records the
            // stage the player returned from.
            long lastStage = myData.StageNum;
            PM.Return(reward);
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "Type"  , "NormalReturn" },
                { "Result"  , "STAGE : " + lastStage.ToString() }
            };
            GM.SendEvent("Return", parameters);
            gameObject.SetActive(false);
        });
    }

    public void GetRewardDouble()
    {
        var Stage = myData.StageNum;
        if (Stage < 20)
        {
            return;
        }
        EventManager.TriggerEvent(MyEvent.LoadingOn);
        ObscuredLong reward = Reward(Stage) + RewardBonus(Stage);

        GM.CheckCurrentLogIn(() => {
            EventManager.TriggerEvent(MyEvent.LoadingOff);
            GM.EnoughDiamond(300, () =>
            {
                long lastStage = myData.StageNum;
                // The diamond path pays twice the combined base and bonus reward.
                PM.Return(reward*2);

                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "Type"  , "DiamondReturn" },
                    { "Result"  , "STAGE : " + lastStage.ToString() }
                };
                GM.SendEvent("Return", parameters);
                GM.LogEvent("Diamond_Return",
                     "STAGE_" + lastStage.ToString(), myData.playtime_all);
                gameObject.SetActive(false);
            },true);
        });
    }
}

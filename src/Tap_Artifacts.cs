/*
 * Drives the artifact tab. Init rebuilds each artifact cell's level, title, description and icon
 * from myData.ArtifactsLevel and PlayerManager stats, and runs again whenever MyEvent.ArtiUpdate
 * fires while the tab is enabled. DiscoverArti raises a random artifact that is below level 20,
 * and Upgrade raises a chosen one. Both pass through a login check and then a diamond check, and
 * only inside those callbacks is the level incremented, analytics sent, ArtiUpdate raised and the
 * data saved. MergeText joins the description fragments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using UnityEngine.Events;

/// <summary>
///  아티팩트탭 관련 기능을 수행합니다.
/// </summary>

public class Tap_Artifacts : MonoBehaviour {
    private GameManager GM;
    private PlayerManager PM;
    private LocalizeManager LM;
    /// <summary>
    /// Cells are matched to myData.ArtifactsLevel and icons by index, and Init reads
    /// ArtifactsLevel[i] for each cell, so ArtifactsLevel needs at least cells.Length entries.
    /// </summary>
    public Cell_Arti[] cells;
    public Sprite[] icons;
    Data myData;

    //결과 팝업
    public GameObject resultPop;
    public Text result_title;
    public Text result_desc;
    public Image result_icon;

    /// <summary>
    /// Both Init and DiscoverArti toggle this overlay from the summed artifact levels.
    /// </summary>
    public GameObject maxlockTotal;

    void Awake() {
        GM = GameManager.Instance;
        // This is a reference to the shared data object, so level changes made here are the ones
        // GM.Save writes.
        myData = GM.myData;
        PM = FindObjectOfType<PlayerManager>();
        LM = LocalizeManager.Instance;
    }
    private void OnEnable() {
        // Any leftover result popup is hidden and the cells are redrawn before subscribing, so the
        // tab is current on open; OnDisable removes the same listener, so re-enabling does not
        // stack handlers.
        resultPop.SetActive(false);
        Init();
        EventManager.StartListening(MyEvent.ArtiUpdate, Init);
    }
    private void OnDisable() {
        EventManager.StopListening(MyEvent.ArtiUpdate, Init);
    }
    /// <summary>
    /// 보유중인 아티팩트들의 텍스트및 데이터를 갱신합니다.
    /// </summary>
    void Init() {
        int total = 0;
        for (int i = 0; i < myData.ArtifactsLevel.Length; i++) {
            total += myData.ArtifactsLevel[i];
        }
        // The threshold is 20 per artifact, so with 10 artifacts the overlay appears once the
        // levels sum to 200.
        if (total >= myData.ArtifactsLevel.Length * 20) {
            maxlockTotal.SetActive(true);
        } else {
            maxlockTotal.SetActive(false);
        }
        for (int i = 0; i < cells.Length; i++) {
            int num = myData.ArtifactsLevel[i];
            cells[i].Lv.text = "Lv." + num.ToString();
            // At or above PM.ArtiMaxLv only the current bonus is shown; below it the text reads
            // current → next, where next is (num+1)*ArtiPer[i]. For example, level 3 with ArtiPer
            // 2 shows '→ 8'.
            if (num >= PM.ArtiMaxLv) {
                cells[i].Title.text = LM.translate("artititle" + i) + " (MAX)";
                // Artifact 8's bonus is shown in seconds and the others' in percent; the same
                // split is used in DiscoverArti.
                if (i == 8) {
                    cells[i].Desc.text = MergeText(LM.translate("artidesc" + i)
                      , "<color=#00FF41FF> +", PM.ArtiStats(i).ToString(), "s</color>");
                } else {
                    cells[i].Desc.text = MergeText(LM.translate("artidesc" + i)
                      , "<color=#00FF41FF> +", PM.ArtiStats(i).ToString(), "%</color>");
                }
            } else {
                cells[i].Title.text = LM.translate("artititle" + i);
                if (i == 8) {
                    cells[i].Desc.text = MergeText(LM.translate("artidesc" + i)
                      , "<color=#00FF41FF> +", PM.ArtiStats(i).ToString(), "s → ", ((num + 1) * PM.ArtiPer[i]).ToString(), "s</color>");
                } else {
                    cells[i].Desc.text = MergeText(LM.translate("artidesc" + i)
                      , "<color=#00FF41FF> +", PM.ArtiStats(i).ToString(), "% → ", ((num + 1) * PM.ArtiPer[i]).ToString(), "%</color>");
                }
            }
            cells[i].Icon.sprite = icons[i];
        }
    }
    /// <summary>
    /// 텍스트를 하나로 합쳐 반환합니다.
    /// </summary>
    string MergeText(string t1 = "", string t2 = "", string t3 = "", string t4 = "", string t5 = "", string t6 = "", string t7 = "") {
        //String Builer객체 생성.
        StringBuilder strb = new StringBuilder();
        //합치고 싶은 string값들을 Append. 인자가 빈 문자열일경우 더하지 않는다.
        if (t1 != string.Empty) {
            strb.Append(t1);
        }
        if (t2 != string.Empty) {
            strb.Append(t2);
        }
        if (t3 != string.Empty) {
            strb.Append(t3);
        }
        if (t4 != string.Empty) {
            strb.Append(t4);
        }
        if (t5 != string.Empty) {
            strb.Append(t5);
        }
        if (t6 != string.Empty) {
            strb.Append(t6);
        }
        if (t7 != string.Empty) {
            strb.Append(t7);
        }
        return strb.ToString();
    }
    /// <summary>
    /// 아티팩트를 발굴합니다.
    /// </summary>
    public void DiscoverArti() {
        int total = 0;
        for (int i = 0; i < myData.ArtifactsLevel.Length; i++) {
            total += myData.ArtifactsLevel[i];
        }
        // Discovery only proceeds while the total is under 20 per artifact; otherwise the lock
        // overlay is shown and nothing is charged.
        if (total < myData.ArtifactsLevel.Length * 20) {
            int picked = UnityEngine.Random.Range(0, myData.ArtifactsLevel.Length);
            // Rerolls until the pick is below level 20, so an artifact already at 20 is never
            // chosen.
            while (myData.ArtifactsLevel[picked] >= 20) {
                picked = UnityEngine.Random.Range(0, myData.ArtifactsLevel.Length);
            }
            // The result popup is filled before payment and shows the one-level increment ArtiPer
            // rather than the total; it is only made visible after the purchase goes through.
            result_title.text = LM.translate("artititle" + picked);
            if (picked == 8) {
                result_desc.text = MergeText(LM.translate("artidesc" + picked)
          , "<color=#00FF41FF> +", PM.ArtiPer[picked].ToString(), "s</color>");
            } else {
                result_desc.text = MergeText(LM.translate("artidesc" + picked)
          , "<color=#00FF41FF> +", PM.ArtiPer[picked].ToString(), "%</color>");
            }
            result_icon.sprite = icons[picked];
            EventManager.TriggerEvent(MyEvent.LoadingOn);
            GM.CheckCurrentLogIn(() => {
                EventManager.TriggerEvent(MyEvent.LoadingOff);
                // Discovery costs a flat 200 diamonds whichever artifact is picked; the level
                // increment and everything after it run only if this callback fires.
                GM.EnoughDiamond(200,()=>{
                // prevlv is captured before the increment, so the analytics Result reads, for
                // example, '4 to 5'.
                var prevlv = myData.ArtifactsLevel[picked];
                myData.ArtifactsLevel[picked]++;


                        Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "Type", picked.ToString() },
                { "Result", prevlv + " to " + myData.ArtifactsLevel[picked] }
            };
                GM.SendEvent("artifacts_buy", parameters);
                GM.LogEvent("Artifatcs_buy", "STAGE_" + myData.StageNum.ToString(), myData.playtime_all);
                // Because this tab listens for ArtiUpdate while enabled, raising it makes Init
                // redraw the new level.
                EventManager.TriggerEvent(MyEvent.ArtiUpdate);
                resultPop.SetActive(true);
                GM.Save();
                });
            });
        } else {
            maxlockTotal.SetActive(true);
        }


    }
    /// <summary>
    /// 아티팩트를 강화합니다.
    /// </summary>
    /// <params name="type">아티팩트 타입</params>  
    public void Upgrade(int type) {
        // Stops at level 20, the cap DiscoverArti uses; the price grows by 100 per level from 200.
        if (myData.ArtifactsLevel[type] >= 20) {
            return;
        }
        EventManager.TriggerEvent(MyEvent.LoadingOn);
        GM.CheckCurrentLogIn(() => {
            EventManager.TriggerEvent(MyEvent.LoadingOff);
            // The level is read when the callback runs, so an artifact at level 5 costs 700
            // diamonds and moves to 6.
            GM.EnoughDiamond(200 + myData.ArtifactsLevel[type] * 100, () => {
                var prevlv = myData.ArtifactsLevel[type];
                myData.ArtifactsLevel[type]++;
                Dictionary<string, object> parameters = new Dictionary<string, object> {
                    { "Type", type.ToString() },
                    { "Result", prevlv + " to " + myData.ArtifactsLevel[type] }
                };
                GM.SendEvent("artifacts_upgrade", parameters);
                GM.LogEvent("Artifatcs_upgrade", "STAGE_" + myData.StageNum.ToString(), myData.playtime_all);
                // Unlike DiscoverArti, no result popup follows; only the redraw and the save.
                EventManager.TriggerEvent(MyEvent.ArtiUpdate);
                GM.Save();
            });
        });
    }
}

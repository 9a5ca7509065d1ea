/*
 * Lets the player pick a crafted item type, choose how many to sell, and exchange them for a
 * reward passed to GM.AddRedGem. Init redraws every slot from myData, and runs on enable, on type
 * change, after a sale, and whenever the MaterialUpdate or UseItem events fire. The chosen count
 * lives in currentNum, which AddNum and SubNum step with wrap-around and which ShowNum prices.
 * Holding a button starts a coroutine that repeats those steps until the matching release call
 * clears its flag.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;

public class Tap_Sell : MonoBehaviour
{
    GameManager GM;
    PlayerManager PM;
    public GameObject[] selected;
    LocalizeManager LM;
    /// <summary>
    /// Index into selected, CraftItemNum and CraftLevel, so it must stay below the length of each.
    /// </summary>
    public ObscuredInt currentType;
    Data myData;
    public Image[] selpotions;
    public TextMeshProUGUI[] quickbarNum;
    public TextMeshProUGUI SellReward;
    ObscuredInt currentNum;
    public GameObject Lock_obj;
    public Text currentItemNumLabel;
    bool isPressAdd, isPressSub;
    Coroutine goCoAdd;
    Coroutine goCoSub;
    /// <summary>
    /// Cached so the held-button loops do not allocate a new wait object on every 0.1 second step.
    /// </summary>
    WaitForSeconds ms = new WaitForSeconds(0.1f);
    void Awake()
    {
        GM = GameManager.Instance;
        myData = GM.myData;
        PM = FindObjectOfType<PlayerManager>();
        LM = LocalizeManager.Instance;
    }

    private void OnEnable()
    {
        currentNum = 0;
        Init();
        if (goCoAdd != null) StopCoroutine(goCoAdd);
        if (goCoSub != null) StopCoroutine(goCoSub);
        isPressAdd = false;
        isPressSub = false;
        EventManager.StartListening(MyEvent.MaterialUpdate, Init);
        EventManager.StartListening(MyEvent.UseItem, Init);
    }

    private void OnDisable()
    {
        EventManager.StopListening(MyEvent.MaterialUpdate, Init);
        EventManager.StopListening(MyEvent.UseItem, Init);
    }

    /// <summary>
    /// Base reward for one unit of a type; any type outside 0 to 7 falls through and yields 0.
    /// </summary>
    public ObscuredLong Reward(int type)
    {
        long result = 0;
        switch (type)
        {
            case 0:
                result = 2;
                break;
            case 1:
                result = 3;
                break;
            case 2:
                result = 3;
                break;
            case 3:
                result = 8;
                break;
            case 4:
                result = 15;
                break;
            case 5:
                result = 5;
                break;
            case 6:
                result = 10;
                break;
            case 7:
                result = 20;
                break;
        }
        return result;
    }
    void Init()
    {
        for (int i = 0; i < selected.Length; i++)
        {
            selected[i].SetActive(false);
        }
        // Every slot is hidden first so that only the current type stays highlighted.
        selected[currentType].SetActive(true);
        for (int i = 0; i < quickbarNum.Length; i++)
        {
            quickbarNum[i].text = myData.CraftItemNum[i].ToString();
        }
        for (int i = 0; i < selpotions.Length; i++)
        {
                selpotions[i].sprite = PotionSprite(i);
        }

        // Clamps the pending count when stock has dropped since it was chosen, so Sell never asks
        // for more than is held.
        if (myData.CraftItemNum[currentType] < currentNum)
        {
            currentNum = myData.CraftItemNum[currentType];
        }
        ShowNum();
    }
    public void SelectCraft(int type)
    {
        currentType = type;
        currentNum = 0;
        Init();
        if (goCoAdd != null) StopCoroutine(goCoAdd);
        if (goCoSub != null) StopCoroutine(goCoSub);
        isPressAdd = false;
        isPressSub = false;
    }
    Sprite PotionSprite(int i)
    {
        // Each craft type owns a block of ten sprites, with craft level picking a tier capped at
        // 9; for example, level 57 on type 2 gives 5 + 2 * 10 = sprite 25.
        int index = myData.CraftLevel[i] / 10;
        if (index > 9) index = 9;
        return GM.PotionImgs[index + i * 10];
    }
    void ShowNum()
    {
        currentItemNumLabel.text = currentNum.ToString();
        SellReward.text = GameManager.ToKMB(FinalReward(currentType,currentNum));

        // The lock stays shown while nothing is chosen or nothing is in stock, which blocks a zero
        // sale.
        if (currentNum < 1 || myData.CraftItemNum[currentType] < 1) Lock_obj.SetActive(true);
        else Lock_obj.SetActive(false);
    }

    ObscuredLong FinalReward(int type, int num)
    {
        long  result = Reward(type) * num;
        // The artifact stat is treated as a percentage bonus: type 3 with four units gives 8 * 4 =
        // 32, and a stat of 25 turns that into (long)(32 * 1.25) = 40, truncated toward zero.
        return (long)(result * (1 + (PM.Ad_ArtiStats(7) * 0.01f)));
    }

    public void AddNum()
    {
        currentNum += 1;
        GM.PopSound();
        // Going past the stock wraps to 0; with 3 held, stepping up from 3 shows 0.
        if (myData.CraftItemNum[currentType] < currentNum)
        {
            currentNum = 0;
        }
        ShowNum();
    }
    public void SubNum()
    {
        currentNum -= 1;
        GM.PopSound();
        // Going below zero wraps to the full stock, so one press from 0 selects everything held.
        if (0 > currentNum)
        {
            currentNum = myData.CraftItemNum[currentType];
        }
        ShowNum();
    }
    public void Sell()
    {
        if (currentNum < 1) return;
        if (myData.CraftItemNum[currentType]>=currentNum)
        {
            GM.AddRedGem(FinalReward(currentType, currentNum));
            myData.CraftItemNum[currentType] -= currentNum;
        }
        // The event is raised even when the stock check fails, and Init then re-reads stock and
        // clamps the count.
        EventManager.TriggerEvent(MyEvent.CraftUpdate);
        Init();
    }

    public void PressAdd()
    {
        isPressAdd = true;
        isPressSub = false;
        if (goCoSub != null) StopCoroutine(goCoSub);
        goCoAdd = StartCoroutine(pressAdd());
    }
    public void UpAdd()
    {
        isPressAdd = false;
        StopCoroutine(goCoAdd);
    }
    public void PressSub()
    {
        isPressAdd = false;
        isPressSub = true;
        if (goCoAdd != null) StopCoroutine(goCoAdd);
        goCoSub = StartCoroutine(pressSub());
    }
    public void UpSub()
    {
        isPressSub = false;
        StopCoroutine(goCoSub);
    }
    IEnumerator pressAdd()
    {
        AddNum();
        // One step fires on press, then a half-second hold delay, then a step every 0.1 seconds
        // until release clears the flag.
        yield return new WaitForSeconds(0.5f);
        
        while(isPressAdd)
        {
            AddNum();
            yield return ms;
        }
    }
    IEnumerator pressSub()
    {
        SubNum();
        yield return new WaitForSeconds(0.5f);

        while (isPressSub)
        {
            SubNum();
            yield return ms;
        }
    }
}

/*
 * Drives a crafting panel for five potions and three scrolls, showing one recipe at a time as
 * chosen by currentType. Init redraws everything from GameManager data: the chosen item's icon,
 * level, description and stage lock, its three material slots, the selector highlights, the
 * per-recipe ready alerts and the no-material flag. Each recipe uses three entries of
 * GM.MaterialImgs. Crafting subtracts each entry's NeedValue, adds to CraftItemNum, and raises
 * CraftUpdate and MaterialUpdate, which re-run Init and ShowAlert while the panel is enabled.
 * CraftItem crafts once, Press and Up wrap it in a hold-to-repeat coroutine, and CraftAll crafts
 * until materials run short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;

public class Tap_Alchemist : MonoBehaviour
{
    /// <summary>
    /// (int)currentType indexes selected and CraftItemNum, so the CraftType order must match those
    /// arrays.
    /// </summary>
    public CraftType currentType;
    public Image ItemIcon;
    public Text ItemLv;
    public Text ItemTitle;
    public Text ItemDesc;
    public Image MaterialIcon1;
    public Image MaterialIcon2;
    public Image MaterialIcon3;
    public Text MaterialNum1;
    public Text MaterialNum2;
    public Text MaterialNum3;
    GameManager GM;
    PlayerManager PM;
    /// <summary>
    /// Label i shows CraftLevel[i] for every recipe, whichever one is selected.
    /// </summary>
    public TMPro.TextMeshProUGUI[] craftLevels;
    public GameObject[] selected;

    public GameObject Lock;
    public Text lockLabel;
    LocalizeManager LM;

    public GameObject nomat;
    public Sprite[] ScrollImg;
    public Image[] selpotions;
    /// <summary>
    /// Alert i belongs to (CraftType)i and is visible when that recipe can be crafted.
    /// </summary>
    public GameObject[] isEnoughAlert;

    /// <summary>
    /// isPress keeps the repeat loop in pressCraft alive, and goCo holds that coroutine so Up,
    /// SelectCraft and the failure paths can stop it.
    /// </summary>
    bool isPress = false;
    Coroutine goCo;
    /// <summary>
    /// pressCraft reuses this single 0.1 second wait between repeats instead of creating a new wait
    /// each step.
    /// </summary>
    WaitForSeconds ms = new WaitForSeconds(0.1f);
    private void Awake()
    {
        GM = GameManager.Instance;
        PM = FindObjectOfType<PlayerManager>();
        LM = LocalizeManager.Instance;
    }
    private void OnEnable()
    {
        Init();
        // Any hold state left from before the panel was last disabled is cleared, so crafting does
        // not resume on its own.
        if(goCo != null)
        {
            StopCoroutine(goCo);
        }
        isPress = false;
        // MaterialUpdate refreshes both the panel and the alerts. NewStageStart re-runs Init so
        // stage locks follow the current MaxStage.
        EventManager.StartListening(MyEvent.MaterialUpdate, Init);
        EventManager.StartListening(MyEvent.NewStageStart, Init);
        EventManager.StartListening(MyEvent.MaterialUpdate, ShowAlert);
    }

    private void OnDisable()
    {
        EventManager.StopListening(MyEvent.MaterialUpdate, Init);
        EventManager.StopListening(MyEvent.NewStageStart, Init);
        EventManager.StopListening(MyEvent.MaterialUpdate, ShowAlert);
    }

    string MergeText(string t1 = "", string t2 = "", string t3 = "", string t4 = "", string t5 = "", string t6 = "", string t7 = "")
    {
        var sb = new StringBuilder();
        if (t1 != string.Empty)
        {
            sb.Append(t1);
        }
        if (t2 != string.Empty)
        {
            sb.Append(t2);
        }
        if (t3 != string.Empty)
        {
            sb.Append(t3);
        }
        if (t4 != string.Empty)
        {
            sb.Append(t4);
        }
        if (t5 != string.Empty)
        {
            sb.Append(t5);
        }
        if (t6 != string.Empty)
        {
            sb.Append(t6);
        }
        if (t7 != string.Empty)
        {
            sb.Append(t7);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Each potion owns ten consecutive images in GM.PotionImgs, one per tier of ten levels, capped
    /// at tier 9. For example, potion 2 at level 37 gives tier 3 and image 23, while level 150 is
    /// capped to image 29.
    /// </summary>
    Sprite PotionSprite (int i)
    {
        int tier = GM.myData.CraftLevel[i] / 10;
        if(tier > 9)
        {
            tier = 9;
        }

        return GM.PotionImgs[tier+(i*10) ];
    }

    void Init()
    {
        // The lock is hidden first, and only a case whose stage requirement is unmet shows it
        // again; Heal has no requirement.
        Lock.SetActive(false);
        int maxStage = GM.myData.MaxStage;
        // Each case uses its own CraftLevel index (Heal 0 through Ice 7) and the same material
        // indices that NeedMaterial returns. These indices are written out twice, so a recipe
        // change has to be made in both places.
        switch (currentType)
        {
            case CraftType.Heal:
                ItemIcon.sprite = PotionSprite(0);
                ItemLv.text = "Lv." + GM.myData.CraftLevel[0];
                ItemTitle.text = LM.translate("potion1");
                ItemDesc.text = MergeText(LM.translate("potiondesc1")," : <color=#00FF41FF>",GameManager.ToKMB(PM.HealPoint1()) , " (+", GameManager.ToKMB(PM.HealPoint2()), ")</color>");

                MaterialIcon1.sprite = GM.MaterialImgs[0].Image;
                MaterialIcon2.sprite = GM.MaterialImgs[2].Image;
                MaterialIcon3.sprite = GM.MaterialImgs[3].Image;
                MaterialNum1.text = MaterialNum(0);
                MaterialNum1.color = MaterialEnough(0);
                MaterialNum2.text = MaterialNum(2);
                MaterialNum2.color = MaterialEnough(2);
                MaterialNum3.text = MaterialNum(3);
                MaterialNum3.color = MaterialEnough(3);
                break;

            case CraftType.Atk:
                ItemIcon.sprite = PotionSprite(1);
                ItemLv.text = "Lv." + GM.myData.CraftLevel[1];
                ItemTitle.text = LM.translate("potion2");
                // The buff values are cast to long before ToKMB formats them.
                ItemDesc.text = MergeText(LM.translate("potiondesc2"), " : <color=#00FF41FF>", GameManager.ToKMB((long)PM.AtkBuff1()), " (+", GameManager.ToKMB((long)PM.AtkBuff2()), ")</color>");

                MaterialIcon1.sprite = GM.MaterialImgs[0].Image;
                MaterialIcon2.sprite = GM.MaterialImgs[4].Image;
                MaterialIcon3.sprite = GM.MaterialImgs[5].Image;
                MaterialNum1.text = MaterialNum(0);
                MaterialNum1.color = MaterialEnough(0);
                MaterialNum2.text = MaterialNum(4);
                MaterialNum2.color = MaterialEnough(4);
                MaterialNum3.text = MaterialNum(5);
                MaterialNum3.color = MaterialEnough(5);

                if (maxStage < 2)
                {
                    Lock.SetActive(true);
                    lockLabel.text = "STAGE 2";
                }
                break;

            case CraftType.Def:
                ItemIcon.sprite = PotionSprite(2);
                ItemLv.text = "Lv." + GM.myData.CraftLevel[2];
                ItemTitle.text = LM.translate("potion3");
                ItemDesc.text = MergeText(LM.translate("potiondesc3"), " : <color=#00FF41FF>", GameManager.ToKMB((long)PM.DefBuff1()), " (+", GameManager.ToKMB((long)PM.DefBuff2()), ")</color>");

                MaterialIcon1.sprite = GM.MaterialImgs[0].Image;
                MaterialIcon2.sprite = GM.MaterialImgs[6].Image;
                MaterialIcon3.sprite = GM.MaterialImgs[7].Image;
                MaterialNum1.text = MaterialNum(0);
                MaterialNum1.color = MaterialEnough(0);
                MaterialNum2.text = MaterialNum(6);
                MaterialNum2.color = MaterialEnough(6);
                MaterialNum3.text = MaterialNum(7);
                MaterialNum3.color = MaterialEnough(7);

                if (maxStage < 3)
                {
                    Lock.SetActive(true);
                    lockLabel.text = "STAGE 3";
                }
                break;

            case CraftType.MoveSpeed:
                ItemIcon.sprite = PotionSprite(3);
                ItemLv.text = "Lv." + GM.myData.CraftLevel[3];
                ItemTitle.text = LM.translate("potion4");
                // The movement-speed and attack-speed potions both call speedBonus, each with its
                // own level.
                ItemDesc.text = MergeText(LM.translate("potiondesc4"), " : <color=#00FF41FF>+", PM.speedBonus(GM.myData.CraftLevel[3]).ToString() , "%</color>");

                MaterialIcon1.sprite = GM.MaterialImgs[0].Image;
                MaterialIcon2.sprite = GM.MaterialImgs[8].Image;
                MaterialIcon3.sprite = GM.MaterialImgs[9].Image;
                MaterialNum1.text = MaterialNum(0);
                MaterialNum1.color = MaterialEnough(0);
                MaterialNum2.text = MaterialNum(8);
                MaterialNum2.color = MaterialEnough(8);
                MaterialNum3.text = MaterialNum(9);
                MaterialNum3.color = MaterialEnough(9);

                if (maxStage < 10)
                {
                    Lock.SetActive(true);
                    lockLabel.text = "STAGE 10";
                }
                break;

            case CraftType.AtkSpeed:
                ItemIcon.sprite = PotionSprite(4);
                ItemLv.text = "Lv." + GM.myData.CraftLevel[4];
                ItemTitle.text = LM.translate("potion5");
                ItemDesc.text = MergeText(LM.translate("potiondesc5"), " : <color=#00FF41FF>+", PM.speedBonus(GM.myData.CraftLevel[4]).ToString(), "%</color>");

                MaterialIcon1.sprite = GM.MaterialImgs[0].Image;
                MaterialIcon2.sprite = GM.MaterialImgs[10].Image;
                MaterialIcon3.sprite = GM.MaterialImgs[11].Image;
                MaterialNum1.text = MaterialNum(0);
                MaterialNum1.color = MaterialEnough(0);
                MaterialNum2.text = MaterialNum(10);
                MaterialNum2.color = MaterialEnough(10);
                MaterialNum3.text = MaterialNum(11);
                MaterialNum3.color = MaterialEnough(11);

                if (maxStage < 30)
                {
                    Lock.SetActive(true);
                    lockLabel.text = "STAGE 30";
                }
                break;

            case CraftType.Fire:
                // Scrolls take their icons from ScrollImg instead of a level tier, and they use
                // material 1 as the common ingredient instead of 0.
                ItemIcon.sprite = ScrollImg[0];
                ItemLv.text = "Lv." + GM.myData.CraftLevel[5];
                ItemTitle.text = LM.translate("scroll1");
                ItemDesc.text = MergeText(LM.translate("atk"), " : <color=#00FF41FF>",GameManager.ToKMB( PM.MagicDmg1(currentType)) , " (+",
                    GameManager.ToKMB( PM.MagicDmg2(currentType)), ")</color>");

                MaterialIcon1.sprite = GM.MaterialImgs[1].Image;
                MaterialIcon2.sprite = GM.MaterialImgs[12].Image;
                MaterialIcon3.sprite = GM.MaterialImgs[13].Image;
                MaterialNum1.text = MaterialNum(1);
                MaterialNum1.color = MaterialEnough(1);
                MaterialNum2.text = MaterialNum(12);
                MaterialNum2.color = MaterialEnough(12);
                MaterialNum3.text = MaterialNum(13);
                MaterialNum3.color = MaterialEnough(13);

                if (maxStage < 5)
                {
                    Lock.SetActive(true);
                    lockLabel.text = "STAGE 5";
                }
                break;

            case CraftType.Poison:
                ItemIcon.sprite = ScrollImg[1];
                ItemLv.text = "Lv." + GM.myData.CraftLevel[6];
                ItemTitle.text = LM.translate("scroll2");
                ItemDesc.text = MergeText(LM.translate("atk")," : <color=#00FF41FF>", GameManager.ToKMB(PM.MagicDmg1(currentType)), " (+",
                    GameManager.ToKMB(PM.MagicDmg2(currentType)), ")</color>");

                MaterialIcon1.sprite = GM.MaterialImgs[1].Image;
                MaterialIcon2.sprite = GM.MaterialImgs[14].Image;
                MaterialIcon3.sprite = GM.MaterialImgs[15].Image;
                MaterialNum1.text = MaterialNum(1);
                MaterialNum1.color = MaterialEnough(1);
                MaterialNum2.text = MaterialNum(14);
                MaterialNum2.color = MaterialEnough(14);
                MaterialNum3.text = MaterialNum(15);
                MaterialNum3.color = MaterialEnough(15);

                if (maxStage < 20)
                {
                    Lock.SetActive(true);
                    lockLabel.text = "STAGE 20";
                }
                break;

            case CraftType.Ice:
                ItemIcon.sprite = ScrollImg[2];
                ItemLv.text = "Lv." + GM.myData.CraftLevel[7];
                ItemTitle.text = LM.translate("scroll3");
                ItemDesc.text = MergeText(LM.translate("atk")," : <color=#00FF41FF>", GameManager.ToKMB(PM.MagicDmg1(currentType)), " (+",
                    GameManager.ToKMB(PM.MagicDmg2(currentType)), ")</color>");

                MaterialIcon1.sprite = GM.MaterialImgs[1].Image;
                MaterialIcon2.sprite = GM.MaterialImgs[16].Image;
                MaterialIcon3.sprite = GM.MaterialImgs[17].Image;
                MaterialNum1.text = MaterialNum(1);
                MaterialNum1.color = MaterialEnough(1);
                MaterialNum2.text = MaterialNum(16);
                MaterialNum2.color = MaterialEnough(16);
                MaterialNum3.text = MaterialNum(17);
                MaterialNum3.color = MaterialEnough(17);

                if (maxStage < 50)
                {
                    Lock.SetActive(true);
                    lockLabel.text = "STAGE 50";
                }
                break;
        }
        for (int i = 0; i < craftLevels.Length; i++)
        {
            craftLevels[i].text = "Lv." + GM.myData.CraftLevel[i];
        }
        for (int i = 0; i < selected.Length; i++)
        {
            selected[i].SetActive(false);
        }
        // Only the entry at (int)currentType stays highlighted after all entries are cleared.
        selected[(int)currentType].SetActive(true);
        ShowAlert();
        for (int i = 0; i < selpotions.Length; i++)
        {
            selpotions[i].sprite = PotionSprite(i);
        }
        // nomat is shown when the selected recipe lacks any of its materials.
        nomat.SetActive(!isEnough(currentType));
    }
    string MaterialNum(int n)
    {
        // The text reads owned over needed, for example "3/5".
        return GM.MaterialImgs[n].Value +"/"+ GM.MaterialImgs[n].NeedValue;
    }
    Color MaterialEnough(int n)
    {
        Color color = Color.white;
        // A count turns red only while the owned amount is below the amount needed.
        if(GM.MaterialImgs[n].Value < GM.MaterialImgs[n].NeedValue)
        {
            color = Color.red;
        }
        return color;
    }

    /// <summary>
    /// The hold repeat is stopped after switching, so it cannot keep crafting the newly selected
    /// recipe.
    /// </summary>
    public void SelectCraft(int type)
    {
        currentType = (CraftType)type;
        Init();
        if (goCo != null)
        {
            StopCoroutine(goCo);
        }
        isPress = false;
    }

    void ShowAlert()
    {
        for (int i = 0; i < isEnoughAlert.Length; i++)
        {
            isEnoughAlert[i].SetActive(isEnough((CraftType)i));
        }
    }

    /// <summary>
    /// Crafts one item of the selected recipe when every material suffices, and otherwise ends any
    /// hold repeat. The quest counter rises once per craft, even when the bonus roll yields a
    /// second item.
    /// </summary>
    public void CraftItem()
    {
        int[] ExpendMat = NeedMaterial(currentType);
        if (isEnough(currentType))
        {
            for (int i = 0; i < ExpendMat.Length; i++)
            {
                int index = ExpendMat[i];
                // Each craft costs exactly NeedValue of each of the recipe's three materials.
                GM.MaterialImgs[index].Value -= GM.MaterialImgs[index].NeedValue;
            }
            GM.myData.CraftItemNum[(int)currentType]++;
            // The bonus chance treats the sum as a percent. With double_research 15 and
            // ArtiStats(7) 5, the threshold is 0.2, giving about a 20% chance of one extra item; a
            // sum of 100 or more always succeeds.
            if (UnityEngine.Random.value <= (PM.double_research() + PM.ArtiStats(7))*0.01f)
            {
                GM.myData.CraftItemNum[(int)currentType]++;
                GM.BuffSound2();
            }
            GM.CraftSound();
            GM.myData.Quest_CraftNum++;
            EventManager.TriggerEvent(MyEvent.CraftUpdate);
            // These events re-run Init and ShowAlert, so the counts, colors and alerts update
            // after every craft.
            EventManager.TriggerEvent(MyEvent.MaterialUpdate);
        }
        else
        {
            // Running out of materials ends the hold loop, whether CraftItem was called by a tap
            // or by pressCraft.
            if(goCo != null)
            {
                StopCoroutine(goCo);
            }
            isPress = false;
        }
    }

    public void Press()
    {
        isPress = true;
        // The first CraftItem runs right away inside StartCoroutine; repeats start after 0.5
        // seconds and then follow every 0.1 seconds while isPress stays true.
        goCo = StartCoroutine(pressCraft());
    }

    public void Up()
    {
        isPress = false;
        StopCoroutine(goCo);
    }

    /// <summary>
    /// Repeats stop when Up clears isPress, or when CraftItem stops this coroutine after materials
    /// run short.
    /// </summary>
    IEnumerator pressCraft()
    {
        CraftItem();
        yield return new WaitForSeconds(0.5f);
        while (isPress)
        {
            CraftItem();
            yield return ms;
        }
    }

    /// <summary>
    /// Returns true only when every material in the recipe has a Value of at least its NeedValue.
    /// The loop checks all three without breaking early, and the result is the same either way.
    /// </summary>
    public bool isEnough(CraftType type)
    {
        int[] ExpendMat = NeedMaterial(type);
        bool check = false;
        for (int i = 0; i < ExpendMat.Length; i++)
        {
            int index = ExpendMat[i];
            if (GM.MaterialImgs[index].Value < GM.MaterialImgs[index].NeedValue)
            {
                check = true;
            }
        }

        return !check;
    }

    /// <summary>
    /// Crafts as many items as the materials allow, each with its own bonus roll. For example, a
    /// need of 5 with owned amounts 17, 12 and 20 gives two crafts, limited by the 12. The sound
    /// and both events fire once after the loop, even when no craft happened.
    /// </summary>
    public void CraftAll()
    {
        if(goCo != null)
        {
            StopCoroutine(goCo);
        }

        int[] ExpendMat = NeedMaterial(currentType);
        while (isEnough(currentType))
        {
            for (int i = 0; i < ExpendMat.Length; i++)
            {
                int index = ExpendMat[i];
                GM.MaterialImgs[index].Value -= GM.MaterialImgs[index].NeedValue;
            }
            GM.myData.CraftItemNum[(int)currentType]++;
            if (UnityEngine.Random.value <= (PM.double_research() + PM.ArtiStats(7))* 0.01f)
            {
                GM.myData.CraftItemNum[(int)currentType]++;
            }

            GM.myData.Quest_CraftNum++;
        }
        GM.CraftSound();

        EventManager.TriggerEvent(MyEvent.CraftUpdate);
        EventManager.TriggerEvent(MyEvent.MaterialUpdate);
    }

    /// <summary>
    /// Maps a recipe to three GM.MaterialImgs indices: a common ingredient (0 for potions, 1 for
    /// scrolls) and a recipe-specific pair, potions 2–11 and scrolls 12–17. A type not listed here
    /// returns {0, 0, 0}.
    /// </summary>
    public int[] NeedMaterial(CraftType type)
    {
        int[] materials = new int[3];

        switch (type)
        {
            case CraftType.Heal:
                materials = new int[] { 0, 2, 3 };
                break;
            case CraftType.Atk:
                materials = new int[] { 0, 4, 5 };
                break;
            case CraftType.Def:
                materials = new int[] { 0, 6, 7 };
                break;
            case CraftType.MoveSpeed:
                materials = new int[] { 0, 8, 9 };
                break;
            case CraftType.AtkSpeed:
                materials = new int[] { 0, 10, 11 };
                break;
            case CraftType.Fire:
                materials = new int[] { 1, 12, 13 };
                break;
            case CraftType.Poison:
                materials = new int[] { 1, 14, 15 };
                break;
            case CraftType.Ice:
                materials = new int[] { 1, 16, 17 };
                break;
        }
        return materials;
    }
}

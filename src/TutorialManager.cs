/*
 * Walks the player through eight tutorial steps, numbered 0 to 7 and stored in myData.tutorial.
 * Start shows the current step's arrow and translated text, and NextTuto advances, switching
 * panels on some steps and hiding the tutorial once the step passes 7.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    GameManager GM;
    LocalizeManager LM;
    Data myData;
    public Text tutodesc;
    /// <summary>
    /// Indexed by step number, so it needs at least eight entries.
    /// </summary>
    public GameObject[] Arrows;
    public GameObject TutoObj;
    public Tap_Select0 taps;
    int currentTutoNum;
    void Awake()
    {
        GM = GameManager.Instance;
        myData = GM.myData;
        LM = LocalizeManager.Instance;
        for (int i = 0; i < Arrows.Length; i++)
        {
            Arrows[i].SetActive(false);
        }
        TutoObj.SetActive(false);
    }
    void Start()
    {
        if (myData.tutorial < 8)
        {
            int i = myData.tutorial;
            TutoObj.SetActive(true);
            Arrows[i].SetActive(true);
            tutodesc.text = LM.translate("tutodesc" + i);
        }
    }
    public void NextTuto()
    {
        // The counter is saved in myData and only ever increases here.
        myData.tutorial++;
        for (int i = 0; i < Arrows.Length; i++)
        {
            Arrows[i].SetActive(false);
        }
        if (myData.tutorial > 7)
        {
            TutoObj.SetActive(false);
            return;
        }
        int ind = myData.tutorial;
        TutoObj.SetActive(true);
        Arrows[ind].SetActive(true);

        // Steps 1, 3, 4 and 5 open tabs 0, 1, 2 and 5 so that the arrow points at a visible panel.
        switch (ind)
        {
            case 1:
                taps.SelectTap(0);
                break;
            case 3:
                    taps.SelectTap(1);
                break;
            case 4:
                taps.SelectTap(2);
                break;
            case 5:
                taps.SelectTap(5);
                break;
        }

        tutodesc.text = LM.translate("tutodesc" + ind);
    }
}

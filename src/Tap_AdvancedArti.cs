/*
 * Shows and upgrades advanced artifacts, one cell per entry in myData.Ad_ArtifactsLevel. Init
 * writes each cell's level, title, MAX overlay, stat description, per-level gain, diamond price
 * and icon. Upgrade pays diamonds through GameManager, increments the level, and raises
 * ArtiUpdate, which re-runs Init while the tab is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;

public class Tap_AdvancedArti : MonoBehaviour
{
    GameManager GM;
    PlayerManager PM;
    LocalizeManager LM;
    public Cell_Arti[] cells;
    public Sprite[] icons;
    /// <summary>
    /// This value is read once in Awake, and Init, Upgrade and ArtiPrice all use it.
    /// </summary>
    Data myData;

    private void Awake()
    {
        GM = GameManager.Instance;
        myData = GM.myData;
        PM = FindObjectOfType<PlayerManager>();
        LM = LocalizeManager.Instance;
    }

    private void OnEnable()
    {
        Init();
        // Init runs before subscribing, so the cells are current on every show.
        EventManager.StartListening(MyEvent.ArtiUpdate, Init);
    }

    private void OnDisable()
    {
        EventManager.StopListening(MyEvent.ArtiUpdate, Init);
    }

    void Init()
    {
        for (int i = 0; i < cells.Length; i++)
        {
            int level = myData.Ad_ArtifactsLevel[i];
            cells[i].Lv.text = "Lv." + level;
            // At or above PM.ArtiMaxLv2 the title gets a "(MAX)" suffix and the MaxLock overlay is
            // shown.
            if (level >= PM.ArtiMaxLv2)
            {
                cells[i].Title.text = LM.translate("ad_artititle" + i) + " (MAX)";
                cells[i].MaxLock.SetActive(true);
            }
            else
            {
                cells[i].Title.text = LM.translate("ad_artititle" + i);
                cells[i].MaxLock.SetActive(false);
            }
            // Artifact 8 is shown in seconds, and every other artifact in percent.
            if (i == 8)
            {
                cells[i].Desc.text = MergeText(LM.translate("ad_artidesc" + i), "<color=#00FF41FF> +", PM.Ad_ArtiStats(i).ToString()
                , "s</color>");
                cells[i].LvUpDesc.text ="+" + PM.Ad_ArtiPer[i] + "s";
            }
            else
            {
                cells[i].Desc.text = MergeText(LM.translate("ad_artidesc" + i), "<color=#00FF41FF> +", PM.Ad_ArtiStats(i).ToString()
                , "%</color>");
                cells[i].LvUpDesc.text ="+" + PM.Ad_ArtiPer[i] + "%";
            }
            cells[i].LvUpPrice.text = GameManager.ToKMB(ArtiPrice(i));
            cells[i].Icon.sprite = icons[i];
        }
    }

    public void Upgrade(int type)
    {
        // The purchase cap is a fixed 50, which is separate from the ArtiMaxLv2 used for the MAX
        // display.
        if (myData.Ad_ArtifactsLevel[type] >= 50)
        {
            return;
        }
        GM.EnoughDiamond(ArtiPrice(type), () =>
        {
            myData.Ad_ArtifactsLevel[type]++;
            EventManager.TriggerEvent(MyEvent.ArtiUpdate);
        }, true);

    }

    ObscuredInt ArtiPrice(int type)
    {
        if (GM == null)
        {
            GM = GameManager.Instance;
        }
        int level = myData.Ad_ArtifactsLevel[type];
        // The price rises linearly; level 0 costs 500 and level 4 costs 500 + 4·250 = 1500.
        return 500 + level*250;
    }

    /// <summary>
    /// Concatenates the non-empty arguments in order.
    /// </summary>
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
}

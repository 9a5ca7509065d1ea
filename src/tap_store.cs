/*
 * Refreshes store overlays each frame: a wait cover while fever is active, equipment locks when
 * the item count reaches the limit, and a countdown to the next ad.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class tap_store : MonoBehaviour
{
    GameManager GM;
    public PlayerManager PM;
    public GameObject waitobj;
    public GameObject eqlockobj, eqlockobj2,timeLock;
    public TextMeshProUGUI nextresetLabel;
    System.TimeSpan remainTime;

    void Awake()
    {
        GM = GameManager.Instance;
    }
    private void LateUpdate()
    {
        waitobj.SetActive(PM.isFever);
        eqlockobj.SetActive(GM.ItemQuantity() >= PM.EquipLimit);
        eqlockobj2.SetActive(GM.ItemQuantity() >= PM.EquipLimit);
    }
    private void FixedUpdate()
    {
        remainTime = System.TimeSpan.FromSeconds(PM.remainNextAds);
        // A negative remaining time hides the lock; only the minute and second parts are shown, so
        // 3700 seconds reads 01:40.
        if (remainTime.TotalSeconds >= 0)
        {
            nextresetLabel.text = string.Format("{0:D2}:{1:D2}", remainTime.Minutes, remainTime.Seconds);
            timeLock.SetActive(true);
        }
        else timeLock.SetActive(false);
    }
}

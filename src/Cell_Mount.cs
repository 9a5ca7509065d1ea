/*
 * Displays one mount entry and always queries Tap_costume with Cos_Type.Mount. It refreshes on the
 * MountUpdate event while enabled. Init maps the buy state to the buy, equip, equipped or lock
 * object, showing only that one. Buy, Mount and UnMount forward to Tap_costume, and UnMount passes
 * no index.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class Cell_Mount : MonoBehaviour
{
    public Text Title;
    public Text Desc;
    public Text Price;
    public GameObject EquipObj;
    public GameObject EquippedObj;
    public GameObject BuyObj;
    public GameObject LockObj;

    public Tap_costume TC;

    public ObscuredInt num;

    Cos_Buy_Type state;
    void OnEnable()
    {
        EventManager.StartListening(MyEvent.MountUpdate, Init);
    }
    void OnDisable()
    {
        EventManager.StopListening(MyEvent.MountUpdate, Init);
    }

    public void Init()
    {
        // As in the costume cell, an unassigned Tap_costume is found once among the parents and
        // then reused.
        if (TC == null)
        {
            TC = transform.GetComponentInParent<Tap_costume>();
        }
        state = TC.CurrentState(Cos_Type.Mount, num);

        // Mounts add a Lock state, and each case writes all four objects, so no object from the
        // previous state stays visible after a change.
        switch (state)
        {
            case Cos_Buy_Type.Buy:
                EquipObj.SetActive(false);
                EquippedObj.SetActive(false);
                BuyObj.SetActive(true);
                LockObj.SetActive(false);
                break;
            case Cos_Buy_Type.Equip:
                EquipObj.SetActive(true);
                EquippedObj.SetActive(false);
                BuyObj.SetActive(false);
                LockObj.SetActive(false);
                break;
            case Cos_Buy_Type.Equipped:
                EquipObj.SetActive(false);
                EquippedObj.SetActive(true);
                BuyObj.SetActive(false);
                LockObj.SetActive(false);
                break;
            case Cos_Buy_Type.Lock:
                EquipObj.SetActive(false);
                EquippedObj.SetActive(false);
                BuyObj.SetActive(false);
                LockObj.SetActive(true);
                break;
        }
    }

    public void UnMount()
    {
        TC.UnMount();
    }

    public void Buy()
    {
        TC.Buy(Cos_Type.Mount, num);
    }
    public void Mount()
    {
        TC.Mount(num);
    }
}

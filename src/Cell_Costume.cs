/*
 * Displays one costume entry and forwards its buttons to the parent Tap_costume. While enabled it
 * listens for the CosUpate event. On each trigger, Init asks Tap_costume for the item's buy state,
 * shows exactly one of the buy, equip or equipped objects, and toggles a selection marker. Show,
 * Buy and Equip pass the cell's Type and num through unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class Cell_Costume : MonoBehaviour
{
    public Text Title;
    public Text Desc;
    public Text Price;
    public GameObject EquipObj;
    public GameObject EquippedObj;
    public GameObject BuyObj;
    public GameObject SelectedObj;
    public Image Icon;

    public Tap_costume TC;

    public ObscuredInt num;
    public Cos_Type Type;

    Cos_Buy_Type state;
    private void OnEnable()
    {
        EventManager.StartListening(MyEvent.CosUpate, Init);
    }
    private void OnDisable()
    {
        EventManager.StopListening(MyEvent.CosUpate, Init);
    }

    public void Init()
    {
        // The parent lookup runs only when no Tap_costume was assigned, and its result is kept for
        // later calls.
        if (TC == null)
        {
            TC = transform.GetComponentInParent<Tap_costume>();
        }
        state = TC.CurrentState(Type, num);

        // A state outside these three cases leaves all three objects as they were.
        switch (state)
        {
            case Cos_Buy_Type.Buy:
                EquipObj.SetActive(false);
                EquippedObj.SetActive(false);
                BuyObj.SetActive(true);
                break;
            case Cos_Buy_Type.Equip:
                EquipObj.SetActive(true);
                EquippedObj.SetActive(false);
                BuyObj.SetActive(false);
                break;
            case Cos_Buy_Type.Equipped:
                EquipObj.SetActive(false);
                EquippedObj.SetActive(true);
                BuyObj.SetActive(false);
                break;
        }
        SelectedObj.SetActive(TC.isSelected(Type, num));
    }

    public void Show()
    {
        TC.Show(Type, num);
    }

    public void Buy()
    {
        TC.Buy(Type, num);
    }
    public void Equip()
    {
        TC.Equip(Type, num);
    }
}

/*
 * Runs the costume and mount shop panel. Awake fills each hair, face, body and mount cell with a
 * localized title, its bonus text, a price from the matching price array and an icon, using the
 * list position as the costume number. The Cos_Current_* fields hold a preview that Show can
 * change freely, while myData holds what is owned and equipped. OnEnable resets the preview from
 * myData, and Buy (after the login and diamond checks) or Equip writes both. CurrentState and
 * isSelected let the cells pick their button and highlight, and SelectTap switches the visible tab
 * and re-inits its cells.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Text;
using UnityEngine.Events;

/// <summary>
///  코스튬 관련 기능을 수행합니다.
/// </summary>

public class Tap_costume : MonoBehaviour {
    /// <summary>
    /// 현재 코스튬 샵에 표시중인 코스튬을 저장합니다.
    /// </summary>

    public ObscuredInt Cos_Current_hair;
    public ObscuredInt Cos_Current_face;
    public ObscuredInt Cos_Current_body;
    /// <summary>
    /// 변경할 Sprite를 저장합니다.
    /// </summary>
    public Sprite[] Cos_Body;
    private PlayerManager PM;
    private LocalizeManager LM;
    private GameManager GM;
    Data myData;
    /// <summary>
    /// The list position is the costume number: Awake sets num = i and uses i to index the price,
    /// effect and sprite arrays, so each list must fit within those arrays.
    /// </summary>
    public List<Cell_Costume> hair = new List<Cell_Costume>();
    public List<Cell_Costume> face = new List<Cell_Costume>();
    public List<Cell_Costume> body = new List<Cell_Costume>();
    public List<Cell_Mount> mount = new List<Cell_Mount>();
    //장착 아이템 스프라이트 렌더러
    public Image Eq_Weapon;
    public Image Eq_Shield;

    //장착 코스튬 스프라이트 렌더러
    public Image HairShow;
    public Image FaceShow;
    public Image BodyShow;
    public Image Leg1Show;
    public Image Leg2Show;
    public Image MountShow;
    /// <summary>
    /// tap and tap_light are paired by index, and SelectTap activates only the pair that matches
    /// currenttap.
    /// </summary>
    public GameObject[] tap;
    public GameObject[] tap_light;
    /// <summary>
    /// This is not reset in OnEnable, so reopening the panel returns to the last selected tab; it
    /// starts at 0.
    /// </summary>
    int currenttap;
    //코스트튬 구매 가격을 저장합니다.
    ObscuredInt[] bodyprice = {0,100,150,300, 3000,1250,1250,1250,750,750,750,750,1000,1000,2000,2500,3000,
        500,500,500,500,1000,2000
    };
    /// <summary>
    /// Prices are indexed by costume number. Buy charges them, and Awake prints them with
    /// ToString("N0"), so 2500 appears with digit grouping, such as 2,500.
    /// </summary>
    ObscuredInt[] hairprice = {0,200,300,1000,5000,2500,2500,2500,1500,1500,1500,1500,2000,2000,3500,
    4500,5000,6000,500,1000,2500,4500,3000,6000,3000,3000,6000,5000,4000,5000,5000,
    4000,2000,1000,3500,2800,2500,6000};
    ObscuredInt[] faceprice = { 0, 100, 500, 300, 300, 300, 1000, 2000, 1000, 3000 };
    /// <summary>
    /// A zero entry means Buy charges nothing for that mount, but CurrentState can still report it
    /// as locked by stage through PM.MountLock.
    /// </summary>
    ObscuredInt[] mountprice = { 3000, 500, 500, 0, 2000, 0, 0, 2000, 3000, 500, 0,
        1000, 0, 1000, 0, 0, 0, 0 };

    /// <summary>
    /// 스크립트가 로드될 때 1회 호출됩니다.
    /// </summary>  
    void Awake() {
        GM = GameManager.Instance;
        myData = GM.myData;
        PM = FindObjectOfType<PlayerManager>();
        LM = LocalizeManager.Instance;

        //각 셀의 텍스트를 초기화합니다.
        for (int i = 0; i < hair.Count; i++){
            hair[i].Title.text = LM.translate("cos_hair" + i);
            // This builds text such as '<poef> : <color>…<hp>+N%</color>', with localized words
            // and N taken from PM.HairEffect[i].
            hair[i].Desc.text = MergeText(
              LM.translate("poef")
              ," : <color=#00FF41FF>"
              ,LM.translate("hp")
              ,"+"
              ,PM.HairEffect[i].ToString()
              ,"%</color>");
            hair[i].Price.text = hairprice[i].ToString("N0");
            hair[i].Icon.sprite = PM.Cos_Hair[i];
            hair[i].num = i;
            hair[i].Type = Cos_Type.Hair;
        }
        for (int i = 0; i < face.Count; i++) {
            face[i].Title.text = LM.translate("cos_face" + i);
            face[i].Desc.text = MergeText(
             LM.translate("poef")
             ," : <color=#00FF41FF>"
             ,LM.translate("hp")
             ,"+"
             ,PM.FaceEffect[i].ToString()
             ,"%</color>");
            face[i].Price.text = faceprice[i].ToString("N0");
            face[i].Icon.sprite = PM.Cos_Face[i];
            face[i].num = i;
            face[i].Type = Cos_Type.Face;
        }
        for (int i = 0; i < body.Count; i++) {
            body[i].Title.text = LM.translate("cos_body" + i);
            body[i].Desc.text = MergeText(
             LM.translate("poef")
             ," : <color=#00FF41FF>"
             ,LM.translate("hp")
             ,"+"
             ,PM.BodyEffect[i].ToString()
             ,"%</color>");
            body[i].Price.text = bodyprice[i].ToString("N0");
            // Body icons come from this component's own Cos_Body array, while ShowPreview uses
            // PM.Cos_Body.
            body[i].Icon.sprite = Cos_Body[i];
            body[i].num = i;
            body[i].Type = Cos_Type.Body;
        }
        for (int i = 0; i < mount.Count; i++) {
            mount[i].Title.text = LM.translate("mount" + i);
            // Mounts get two lines joined by a newline: the equip effect on movement speed first,
            // then the possession effect on HP.
            mount[i].Desc.text = MergeText(
             LM.translate("eqef")
             ," : <color=#00FF41FF>"
             ,LM.translate("mspeed")
             ,"+"
             ,PM.MountEffectEq[i].ToString()
             ,"%</color>","\n"
             ,LM.translate("poef")
             ," : <color=#00FF41FF>"
             ,LM.translate("hp")
             ,"+"
             ,PM.MountEffect[i].ToString()
             ,"%</color>");
            mount[i].Price.text = mountprice[i].ToString("N0");
            mount[i].num = i;
            // The lock overlay needs a child named 'desc', which shows the stage the mount
            // requires, such as 'STAGE 30'.
            mount[i].LockObj.transform.Find("desc").GetComponent<Text>().text = "STAGE " + PM.MountLock[i].ToString();
        }
    }
    /// <summary>
    /// 확인용 Contextmenu입니다.
    /// </summary>
    [ContextMenu("test")]
    void test(){
        // Finds both managers and calls LM.init() itself, so this context-menu action works
        // without relying on what Awake assigned.
        LM = FindObjectOfType<LocalizeManager>();
        PM = FindObjectOfType<PlayerManager>();
        LM.init();
        //각 셀의 텍스트를 초기화합니다.
        for (int i = 0; i < mount.Count; i++) {
            mount[i].Title.text = LM.translate("mount" + i);
            mount[i].Desc.text = MergeText(
             LM.translate("eqef")
             ," : <color=#00FF41FF>"
             ,LM.translate("mspeed")
             ,"+"
             ,PM.MountEffectEq[i].ToString()
             ,"%</color>","\n"
             ,LM.translate("poef")
             ," : <color=#00FF41FF>"
             ,LM.translate("hp")
             ,"+"
             ,PM.MountEffect[i].ToString()
             ,"%</color>");
            mount[i].Price.text = mountprice[i].ToString("N0");
            mount[i].num = i;
        }
    }
    private void OnEnable() {
        // Each time the panel opens, the preview is reset to the saved equipment, which drops any
        // preview left from the last visit.
        Cos_Current_hair = myData.Cos_Current_hair;
        Cos_Current_face = myData.Cos_Current_face;
        Cos_Current_body = myData.Cos_Current_body;
        ShowPreview();
        // Re-selecting the stored tab re-inits its cells so they match the current data.
        SelectTap(currenttap);
        ShowEquip();
        // Subscribes after the first ShowEquip, so the slots are already drawn; OnDisable removes
        // the same handler.
        EventManager.StartListening(MyEvent.EquipUpdate, ShowEquip);
    }
    private void OnDisable()
    {
        EventManager.StopListening(MyEvent.EquipUpdate, ShowEquip);
    }
    /// <summary>
    /// 텍스트를 하나로 합쳐 반환합니다.
    /// </summary>
    string MergeText(string t1 = "",string t2 = "", string t3 = "",
    string t4 = "",string t5 = "", string t6 = "",string t7 = "",string t8 = ""
    ,string t9 = "",string t10 = "",string t11 = "",string t12 = "",string t13 = ""
    )
    {
        //String Builer객체 생성.
        StringBuilder strb = new StringBuilder();
        //합치고 싶은 string값들을 Append. 인자가 빈 문자열일경우 더하지 않는다.
        if (t1 != string.Empty){
            strb.Append(t1);
        }
        if (t2 != string.Empty){
            strb.Append(t2);
        }
        if (t3 != string.Empty){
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
        if (t8 != string.Empty) {
            strb.Append(t8);
        }
        if (t9 != string.Empty) {
            strb.Append(t9);
        }
        if (t10 != string.Empty) {
            strb.Append(t10);
        }
        if (t11 != string.Empty) {
            strb.Append(t11);
        }
        if (t12 != string.Empty) {
            strb.Append(t12);
        }
        if (t13 != string.Empty) {
            strb.Append(t13);
        }
        return strb.ToString();
    }
    /// <summary>
    /// 장착중인 아이템 슬롯을 나타냅니다.
    /// </summary>
    void ShowEquip(){
        // This runs on enable and on every EquipUpdate, so weapon and shield changes made
        // elsewhere show up in this panel.
        Eq_Weapon.sprite = GM.invenItem(myData.Eq_Weapon).Image;
        Eq_Shield.sprite = GM.invenItem(myData.Eq_Shield).Image;
    }
    /// <summary>
    /// 코스튬 선택 상태를 반환합니다.
    /// </summary>
    public bool isSelected(Cos_Type type, int num)
    {
        // Compares against the preview fields, not myData, so it reports which cell is being
        // previewed; a Mount type always returns false.
        bool value = false;
        switch (type)
        {
            case Cos_Type.Hair:
                if(num == Cos_Current_hair) {
                    value =true;
                }
                break;
            case Cos_Type.Face:
                if(num == Cos_Current_face) {
                    value =true;
                }
                break;
            case Cos_Type.Body:
                if(num == Cos_Current_body) {
                    value =true;
                }
                break;
            default:
                break;
        }
        return value;
    }
    public Cos_Buy_Type CurrentState(Cos_Type type, int num) {
        // Costumes read only myData, checked in order: Equipped if it is the saved current one,
        // Equip if owned, otherwise Buy.
        Cos_Buy_Type buytype =Cos_Buy_Type.Buy;
        switch (type) {
            case Cos_Type.Hair:
                if (num == myData.Cos_Current_hair) {
                    buytype = Cos_Buy_Type.Equipped;
                }else if(myData.Cos_hair[num]){
                    buytype =Cos_Buy_Type.Equip;
                }else{
                    buytype = Cos_Buy_Type.Buy;
                }
                break;
            case Cos_Type.Face:
                if (num == myData.Cos_Current_face) {
                    buytype = Cos_Buy_Type.Equipped;
                }else if(myData.Cos_face[num]){
                    buytype =Cos_Buy_Type.Equip;
                }else{
                    buytype = Cos_Buy_Type.Buy;
                }
                break;
            case Cos_Type.Body:
                if (num == myData.Cos_Current_body) {
                    buytype = Cos_Buy_Type.Equipped;
                }else if(myData.Cos_body[num]){
                    buytype =Cos_Buy_Type.Equip;
                }else{
                    buytype = Cos_Buy_Type.Buy;
                }
                break;
            case Cos_Type.Mount:
                    // Mounts follow a different order. The stage lock comes first, even for an
                    // owned mount, and an owned mount counts as Equipped only while isMount is set
                    // and it is Cos_Current_Mount.
                    if (myData.MaxStage < PM.MountLock[num]) {
                        buytype = Cos_Buy_Type.Lock;
                    }else if(myData.Cos_Mount[num]){
                    if (!myData.isMount){
                        buytype =Cos_Buy_Type.Equip;
                    }else if(num == myData.Cos_Current_Mount) {
                        buytype =Cos_Buy_Type.Equipped;
                    }else{
                        buytype =Cos_Buy_Type.Equip;
                    }
                }else{
                    buytype = Cos_Buy_Type.Buy;
                }
                break;
            default:
                break;
        }
        return buytype;
    }
    /// <summary>
    /// 코스튬을 미리보기로 표시합니다.
    /// </summary>
    public void Show(Cos_Type type, int num)
    {
        // Only the preview changes here and nothing is saved; a Mount type changes no field but
        // still redraws, plays the sound and raises CosUpate.
        switch (type)
        {
            case Cos_Type.Hair:
                Cos_Current_hair = num;
                break;
            case Cos_Type.Face:
                Cos_Current_face = num;
                break;
            case Cos_Type.Body:
                Cos_Current_body = num;
                break;
            default:
                break;
        }
        ShowPreview(); 
        GM.PopSound();
        EventManager.TriggerEvent(MyEvent.CosUpate);
    }
    /// <summary>
    /// Cos_Current_Mount is kept, so afterwards CurrentState reports that mount as Equip instead of
    /// Equipped.
    /// </summary>
    public void UnMount(){
        myData.isMount = false;
        PM.MountUpdate();
        EventManager.TriggerEvent(MyEvent.MountUpdate);
    }
    public void Mount(int num){
        myData.isMount = true;
        myData.Cos_Current_Mount = num;
        PM.MountUpdate();
        EventManager.TriggerEvent(MyEvent.MountUpdate);
    }
    /// <summary>
    /// Both legs take the body index, so the leg sprites follow the body costume.
    /// </summary>
    void ShowPreview() {
        HairShow.sprite = PM.Cos_Hair[Cos_Current_hair];
        FaceShow.sprite = PM.Cos_Face[Cos_Current_face];
        BodyShow.sprite = PM.Cos_Body[Cos_Current_body];
        Leg1Show.sprite = PM.Cos_Leg[Cos_Current_body];
        Leg2Show.sprite = PM.Cos_Leg[Cos_Current_body];
    }
    /// <summary>
    /// 코스튬을 구매합니다.
    /// </summary>
    public void Buy(Cos_Type type, int num) {
        // This default stays in place only for a type with no case below; each listed type
        // overwrites it before the charge.
        ObscuredInt price = 1000000;
        switch (type)
        {
            case Cos_Type.Hair:
                price = hairprice[num];
                break;
            case Cos_Type.Face:
                price = faceprice[num];
                break;
            case Cos_Type.Body:
                price = bodyprice[num];
                break;
            case Cos_Type.Mount:
                price = mountprice[num];
                break;
        }
        EventManager.TriggerEvent(MyEvent.LoadingOn);
        GM.CheckCurrentLogIn(()=>{
            EventManager.TriggerEvent(MyEvent.LoadingOff);
            // The lambda captures price and num, and nothing below runs unless the diamond check
            // calls back.
            GM.EnoughDiamond(price,()=>{

                //코스튬 구매 가능한 가격이면,
                switch (type){
                    // 마운트 타입일때
                    case Cos_Type.Mount:
                        // 구매 후 장착까지 합니다.
                        myData.Cos_Mount[num] = true;
                        // Buying a mount also equips it and turns riding on, so CurrentState then
                        // reports it as Equipped.
                        myData.Cos_Current_Mount = num;
                        myData.isMount = true;
                        PM.MountUpdate();
                        GM.Save();
                        EventManager.TriggerEvent(MyEvent.MountUpdate);
                        Dictionary<string, object> parameters = new Dictionary<string, object> {
                        { "Type", type.ToString() },
                        { "Result", "Buy num:" + num }
                    };
                            // The event name includes the type and number, such as
                            // 'Mount_buy_Mount_5'.
                            GM.LogEvent("Mount_buy_" + type + "_" + num, "STAGE_" + myData.StageNum.ToString(), myData.playtime_all);
                        GM.SendEvent("mount_buy", parameters);
                        break;
                        // 코스튬 타입일 경우
                        default:
                        // 플레이어 코스튬 내역에서 등록합니다.
                        switch (type){
                            // A bought costume is equipped at once in both the preview and the
                            // saved data.
                            case Cos_Type.Hair:
                                myData.Cos_hair[num] = true;
                                Cos_Current_hair = num;
                                myData.Cos_Current_hair = num;
                                break;
                            case Cos_Type.Face:
                                myData.Cos_face[num] = true;
                                Cos_Current_face = num;
                                myData.Cos_Current_face = num;
                                break;
                            case Cos_Type.Body:
                                myData.Cos_body[num] = true;
                                Cos_Current_body = num;
                                myData.Cos_Current_body = num;
                                break;
                            default:
                                break;
                        }
                        // ShowPreview() reads the preview fields set above, and PM.ShowCos refreshes
                        // the player's actual look.
                        ShowPreview();
                        PM.ShowCos();
                        GM.Save();
                        Dictionary<string, object> costumeParameters = new Dictionary<string, object> {
                        { "Type", type.ToString() },
                        { "Result", "Buy num:" + num }
                    };

                            // The event name includes the type and number, such as
                            // 'Costume_buy_Hair_3'.
                            GM.LogEvent("Costume_buy_" + type + "_" + num ,"STAGE_" + myData.StageNum.ToString(),myData.playtime_all);
                            GM.SendEvent("costume_buy", costumeParameters);
                        EventManager.TriggerEvent(MyEvent.CosUpate);
                        break;
                    }
                    });
        });
    }
    /// <summary>
    /// 코스튬을 착용합니다.
    /// </summary>
    public void Equip(Cos_Type type, int num) {
        // For an unowned costume the fields stay unchanged, yet the preview refresh, player look
        // update, save and CosUpate still run.
        switch (type)
        {
            case Cos_Type.Hair:
                if(myData.Cos_hair[num]) {
                    Cos_Current_hair = num;
                    myData.Cos_Current_hair = num;
                }
                break;
            case Cos_Type.Face:
                if(myData.Cos_face[num]) {
                    Cos_Current_face = num;
                    myData.Cos_Current_face = num;
                }
                break;
            case Cos_Type.Body:
                if(myData.Cos_body[num]) {
                    Cos_Current_body = num;
                    myData.Cos_Current_body = num;
                }
                break;
            default:
                break;
        }
        ShowPreview();
        PM.ShowCos();
        GM.Save();
        EventManager.TriggerEvent(MyEvent.CosUpate);
    }
    /// <summary>
    /// Tabs are numbered 0 hair, 1 face, 2 body and 3 mount; a number that matches no entry hides
    /// every tab and re-inits no cells.
    /// </summary>
    public void SelectTap(int type)  {
        currenttap =type;
        for (int i = 0; i < tap.Length; i++) {
            if (i == currenttap) {
                tap[i].SetActive(true);
                tap_light[i].SetActive(true);
            }else{
                tap[i].SetActive(false);
                tap_light[i].SetActive(false);
            }
        }
        switch (currenttap) {
            case 0:
                for (int i = 0; i < hair.Count; i++) {
                    hair[i].Init();
                }
                break;
            case 1:
                for (int i = 0; i < face.Count; i++) {
                    face[i].Init();
                }
                break;
            case 2:
                for (int i = 0; i < body.Count; i++) {
                    body[i].Init();
                }
                break;
            case 3:
                // Mount unlock state is refreshed before the mount cells re-init, so their lock
                // display uses the current check.
                PM.MountStageCheck();
                for (int i = 0; i < mount.Count; i++) {
                    mount[i].Init();
                }
                break;
            default:
                break;
        }
    }
}

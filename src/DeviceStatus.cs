/*
 * Updates a status bar once a second. It shows the clock in 24-hour HH:mm form, the battery fill
 * and charging icon, and one of three network icons. The coroutine starts in Start and loops until
 * the object is disabled or destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class DeviceStatus : MonoBehaviour
{
    public Image battery;
    public Text clock;
    public GameObject wifi;
    public GameObject NoInternet;
    public GameObject lte;
    public GameObject charge;

    /// <summary>
    /// One WaitForSeconds is cached and yielded on every loop, so no new one is allocated each
    /// second.
    /// </summary>
    WaitForSeconds wait = new WaitForSeconds(1);
    void Awake()
    {
    }
    void Start()
    {

        StartCoroutine(ShowStatus());
    }

    IEnumerator ShowStatus()
    {
        while (true)
        {
            clock.text = DateTime.Now.ToString("HH:mm");


            // batteryLevel is a 0 to 1 fraction, which matches the range of fillAmount. When the
            // level is unknown, Unity reports -1, which fills nothing.
            battery.fillAmount = SystemInfo.batteryLevel;
            charge.SetActive(SystemInfo.batteryStatus == BatteryStatus.Charging);
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {

                wifi.SetActive(false);
                NoInternet.SetActive(true);
                lte.SetActive(false);
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {

                wifi.SetActive(false);
                NoInternet.SetActive(false);
                lte.SetActive(true);
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {

                wifi.SetActive(true);
                NoInternet.SetActive(false);
                lte.SetActive(false);
            }

            yield return wait;
        }
    }
}

/*
 * Shows a loading panel on the LoadingOn event and hides it on LoadingOff. A 10-second real-time
 * timeout hides the panel if no LoadingOff arrives. Only the first instance created survives and
 * persists across scenes; later ones destroy themselves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CustomLoader : MonoBehaviour
{
    /// <summary>
    /// The static counter is shared by all instances and never reset, so index 0 marks the first
    /// one.
    /// </summary>
    static int COUNT = 0;
    int index;
    public GameObject panel;

    bool isloading;
    Coroutine co;
    void Awake()
    {
        index = COUNT;
        COUNT++;
        if (index != 0)
        {
            Destroy(this.gameObject);
        }
        else
        {
            DontDestroyOnLoad(this.gameObject);
            isloading = false;
            panel.SetActive(false);
        }
    }
    void OnEnable()
    {
        EventManager.StartListening(MyEvent.LoadingOn, LoadingON);
        EventManager.StartListening(MyEvent.LoadingOff, LoadingOFF);
    }
    void OnDisable()
    {
        EventManager.StopListening(MyEvent.LoadingOn, LoadingON);
        EventManager.StopListening(MyEvent.LoadingOff, LoadingOFF);
    }
    void LoadingON()
    {
        isloading = true;
        panel.SetActive(true);
        // Restarting the timer means repeated LoadingOn calls push the timeout to 10 seconds after
        // the latest call.
        if (co != null)
        {
            StopCoroutine(co);
        }

        co = StartCoroutine(offtime());
    }

    IEnumerator offtime()
    {
        yield return new WaitForSecondsRealtime(10f);

        if (isloading)
        {
            LoadingOFF();
        }
    }
    void LoadingOFF()
    {
        if (isloading == false)
        {
            return;
        }
        isloading = false;
        panel.SetActive(false);
        if (co != null)
        {
            StopCoroutine(co);
        }
    }
}

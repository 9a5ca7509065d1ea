/*
 * Loads the scene named SceneName asynchronously behind a fade image, and holds activation until a
 * progress gauge fills. Load runs once, either from Start when AutoStart is set or from a caller.
 * The coroutine then waits Delay seconds and advances the gauge each frame. When the real progress
 * and the gauge both pass 0.9 and the gauge reaches 1, it waits, fades to opaque and activates the
 * scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class FadeLoad : MonoBehaviour
{
    public Image fade;
    public string SceneName;
    public bool AutoStart;
    public float Delay;
    bool loadDone;
    bool loadStart;

    AsyncOperation async;

    public GameObject label_obj;
    public GameObject Gage;
    public Image gagebar;

    float gaugeFill;

    void Awake()
    {
        Application.targetFrameRate = 60;
    }
    void Start()
    {
        if (gagebar != null)
        {
            label_obj.SetActive(true);
            Gage.SetActive(false);
        }
        loadStart = false;
        if (AutoStart)
        {
            Load();
        }
    }

    public void Load()
    {
        if (loadStart)
        {
            return;
        }
        loadStart = true;

        loadDone = false;
        fade.enabled = true;
        fade.DOKill();

        // A zero-length fade makes the image fully transparent at once, before loading starts.
        fade.DOFade(0, 0);

        async = SceneManager.LoadSceneAsync(SceneName);
        // With activation off, Unity stops progress at 0.9 and isDone stays false, so the loop
        // keeps running until activation is allowed.
        async.allowSceneActivation = false;

        StartCoroutine(LoadAndFade());
    }

    IEnumerator LoadAndFade()
    {
        if(!AutoStart)
        {
            EventManager.TriggerEvent(MyEvent.LoadingOn);
        }
        yield return new WaitForSeconds(Delay);
        if (gagebar != null)
        {
            label_obj.SetActive(false);
            Gage.SetActive(true);
        }
        gaugeFill = 0;
        while (!async.isDone)
        {
            // The gauge gains 0.01 per frame, so at 60 frames per second it takes about 100
            // frames, or roughly 1.7 seconds, to reach 1.
            gaugeFill += 0.01f;
            if (gagebar != null)
            {
                gagebar.fillAmount = gaugeFill;
            }
            if (async.progress >= 0.9f && gaugeFill >= 0.9f && !loadDone)
            {
                if (gaugeFill >= 1)
                {
                    loadDone = true;
                    yield return new WaitForSeconds(1.5f);
                    fade.DOFade(1, 0.5f).SetEase(Ease.OutQuad);
                    yield return new WaitForSeconds(0.5f);
                    if(!AutoStart)
                    {
                        EventManager.TriggerEvent(MyEvent.LoadingOff);
                    }
                    async.allowSceneActivation = true;
                }
            }

            yield return null;
        }
    }
}

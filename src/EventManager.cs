/*
 * Provides a global event bus keyed by MyEvent, where each key holds one UnityEvent of
 * parameterless listeners. The instance property finds the scene's EventManager on first use and
 * creates the dictionary. StartListening creates an entry on the first subscription, and
 * TriggerEvent invokes every listener of a key; an event with no subscribers is ignored. The first
 * instance persists across scenes and sets the frame rate to 60, while later ones destroy
 * themselves.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

public class EventManager : MonoBehaviour
{
    Dictionary<MyEvent, UnityEvent> eventDictionary;


    private static EventManager eventManager = null;
    static int COUNT = 0;
    int index;
    public static EventManager instance
    {
        get
        {
            if (!eventManager)
            {
                eventManager = FindObjectOfType(typeof(EventManager)) as EventManager;

                if (!eventManager)
                {
                    Debug.LogError("There needs to be one active EventManger script on a GameObject in your scene.");
                }
                else
                {
                    // Init runs only when the instance is first found, and that is where the
                    // dictionary gets created.
                    eventManager.Init();
                }
            }

            return eventManager;
        }
    }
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
            Application.targetFrameRate = 60;
        }
    }
    void Init()
    {
        if (eventDictionary == null)
        {
            eventDictionary = new Dictionary<MyEvent, UnityEvent>();
        }
    }

    public static void StartListening(MyEvent eventName, UnityAction listener)
    {
        UnityEvent thisEvent = null;
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.AddListener(listener);
        }
        else
        {
            thisEvent = new UnityEvent();
            thisEvent.AddListener(listener);
            instance.eventDictionary.Add(eventName, thisEvent);
        }
    }

    public static void StopListening(MyEvent eventName, UnityAction listener)
    {
        // Returning early when no instance has been found yet avoids a scene search, and its error
        // log, just to unsubscribe.
        if (eventManager == null) return;
        UnityEvent thisEvent = null;
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.RemoveListener(listener);
        }
    }

    public static void TriggerEvent(MyEvent eventName)
    {
        UnityEvent thisEvent = null;
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.Invoke();
        }
    }

}

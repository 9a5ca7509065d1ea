// Stand-in for the Unity engine: UnityEngine.Events (UnityEvent, UnityAction) and UnityEngine.EventSystems
// (pointer events, EventTrigger, and the input module's touch).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> listeners = new List<Delegate>();
        protected void Add(Delegate d) => listeners.Add(d);
        // Removes every registration of that listener.
        protected void Remove(Delegate d) => listeners.RemoveAll(x => x.Equals(d));
        protected IEnumerable<T> Calls<T>() where T : Delegate => listeners.ToList().Cast<T>();
        internal UnityEventBase Copy()
        {
            var e = (UnityEventBase)MemberwiseClone();
            e.listeners = new List<Delegate>(listeners);
            return e;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (var c in Calls<UnityAction>()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) { foreach (var c in Calls<UnityAction<T0>>()) c(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }

    public class EventSystem : UIBehaviour
    {
        static GameObject over, pressed;

        /// <summary>
        /// A finger down on go, as the input module sends it: the top-most raycast target there takes the
        /// touch, and pointer down goes up its parents to the first object that handles it (else the first
        /// that handles a click). Returns the object over go that took the touch from it, or null.
        /// </summary>
        public static GameObject Press(GameObject go)
        {
            over = Raycast(go);
            pressed = Pressed(over);
            Send<IPointerDownHandler>(pressed, (h, data) => h.OnPointerDown(data));
            return pressed == Pressed(go) ? null : over;
        }

        /// <summary>The finger lifted: pointer up to the pressed object, then a click if it also handles the click there.</summary>
        public static void Release()
        {
            Send<IPointerUpHandler>(pressed, (h, data) => h.OnPointerUp(data));
            if (pressed != null && pressed == Handler<IPointerClickHandler>(over))
                Send<IPointerClickHandler>(pressed, (h, data) => h.OnPointerClick(data));
            over = pressed = null;
        }

        static GameObject Pressed(GameObject g) => Handler<IPointerDownHandler>(g) ?? Handler<IPointerClickHandler>(g);

        // The handlers of type T on g that take events: those on active, enabled behaviours.
        static List<T> Handlers<T>(GameObject g) => g.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();

        static GameObject Handler<T>(GameObject g)
        {
            for (var t = g == null ? null : g.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        static void Send<T>(GameObject g, Action<T, PointerEventData> call)
        {
            if (g == null) return;
            foreach (var h in Handlers<T>(g)) call(h, new PointerEventData(null));
        }

        // The top-most raycast target over go: the last active graphic drawn after it (children and later
        // siblings draw on top) that is stretched, with its parents, over one of go's parents or go; else go.
        static GameObject Raycast(GameObject go)
        {
            GameObject top = go;
            bool after = false;
            void Walk(Transform t)
            {
                if (!t.gameObject.activeSelf) return;
                if (t.gameObject == go) after = true;
                else if (after && t.gameObject.GetComponents<UI.Graphic>().Any(g => g.enabled && g.raycastTarget) && Covers(t, go.transform)) top = t.gameObject;
                foreach (var c in t.children.ToList()) Walk(c);
            }
            Walk(go.transform.root);
            return top;
        }

        static bool Covers(Transform t, Transform target)
        {
            for (; t.parent != null && ((RectTransform)t).stretched; t = t.parent)
                for (var p = target; p != null; p = p.parent)
                    if (p == t.parent) return true;
            return false;
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public enum EventTriggerType { PointerDown = 2, PointerUp = 3 }

    // Calls the callbacks of its entries for the pointer events it is sent.
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers { get; set; } = new List<Entry>();

        public void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var e in triggers.Where(e => e.eventID == id)) e.callback.Invoke(eventData);
        }
    }

    public abstract class UIBehaviour : MonoBehaviour { }
}

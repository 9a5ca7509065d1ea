using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The game's two scenes, written as code: each builder creates the root objects and components,
/// sizes arrays and lists, links objects, wires button events and sets data values, as a scene file
/// would. Everything else is left to the engine's fill of unset serialized fields.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// Tells the engine both scene builders by name. The player and the tests call this before
    /// loading "Title".
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("Title", BuildTitle);
        Engine.RegisterScene("Main", BuildMain);
    }

    static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        if (!active) g.SetActive(false);
        return g;
    }

    static GameObject Go(string name, GameObject parent, bool active = true)
    {
        return Go(name, parent.transform, active);
    }

    /// <summary>A child object carrying one component of type T.</summary>
    static T Add<T>(string name, GameObject parent, bool active = true) where T : Component
    {
        return Go(name, parent == null ? null : parent.transform, active).AddComponent<T>();
    }

    /// <summary>n children named name0..name(n-1), each with a T.</summary>
    static T[] Many<T>(string name, int n, GameObject parent) where T : Component
    {
        var a = new T[n];
        for (int i = 0; i < n; i++) a[i] = Add<T>(name + i, parent);
        return a;
    }

    static GameObject[] Objs<T>(T[] comps) where T : Component
    {
        return comps.Select(c => c.gameObject).ToArray();
    }

    /// <summary>A button whose onClick calls the action, with a press-scaling effect (tab bars: the second kind).</summary>
    static GameObject Btn(string name, GameObject parent, UnityAction onClick, bool active = true, bool tab = false)
    {
        var b = Add<Button>(name, parent, active);
        if (onClick != null) b.onClick.AddListener(onClick);
        if (tab) b.gameObject.AddComponent<ButtonTransition2>().target = b.transform;
        else b.gameObject.AddComponent<ButtonTransition>();
        return b.gameObject;
    }

    /// <summary>
    /// A button that acts while held: its EventTrigger joins pointer down and up to press and up, as
    /// the scene's trigger would; a tap is a press and a release.
    /// </summary>
    static GameObject Hold(string name, GameObject parent, UnityAction press, UnityAction up)
    {
        var b = Btn(name, parent, null);
        var trigger = b.AddComponent<EventTrigger>();
        foreach (var (id, call) in new[] { (EventTriggerType.PointerDown, press), (EventTriggerType.PointerUp, up) })
        {
            var entry = new EventTrigger.Entry { eventID = id };
            entry.callback.AddListener(data => call());
            trigger.triggers.Add(entry);
        }
        return b;
    }

    /// <summary>
    /// A lock drawn over what it locks: a child of over, an image stretched across it with a button
    /// of its own, so a touch on what was drawn before it stops at the lock while it shows.
    /// </summary>
    static GameObject Lock(string name, GameObject over, bool active = true)
    {
        var img = Add<Image>(name, over, active);
        var rect = (RectTransform)img.transform;
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = new Vector2(1f, 1f);
        img.gameObject.AddComponent<Button>();
        return img.gameObject;
    }

    /// <summary>A button that hides the popup it sits in.</summary>
    static void Close(GameObject popup)
    {
        Btn("Close", popup, () => popup.SetActive(false));
    }

    /// <summary>A popup object, inactive until opened, with its close button.</summary>
    static GameObject Pop(string name, GameObject parent)
    {
        var p = Go(name, parent, false);
        Close(p);
        return p;
    }

    /// <summary>
    /// For each named field of owner, a child of parent named after the field holding what the
    /// field needs (a plain object, or a component of the field's type), set into the field. Used
    /// where a popup's labels and marks must sit inside the popup.
    /// </summary>
    static void Kids(object owner, GameObject parent, params string[] fields)
    {
        foreach (var name in fields)
        {
            var f = owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var g = Go(name, parent);
            var type = f.FieldType.IsAbstract ? typeof(TMPro.TextMeshProUGUI) : f.FieldType;
            f.SetValue(owner, type == typeof(GameObject) ? g : (object)g.AddComponent(type));
        }
    }

    static Text Txt(string name, GameObject parent)
    {
        return Add<Text>(name, parent);
    }
}

// The start: plays the part of Unity's player. It loads the Title scene, steps frames, and reads
// one command a line from standard input, each standing for a touch (see README.md, "Start").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

static class Program
{
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("Title");
        Engine.Step();
        string line, end = "player: end of input";
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "" || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            var words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
            try
            {
                if (!Command(words)) { end = "player: quit"; break; }
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e is TargetInvocationException t ? t.InnerException : e).Message);
            }
            if (!Engine.QuitRequested) Engine.Step();
            // More frames while a call to the server is on its way (at most 10 s, the loading overlay's limit).
            for (int i = 0; i < 600 && Engine.Waiting && !Engine.QuitRequested; i++) Engine.Step();
        }
        Console.WriteLine(Engine.QuitRequested ? "player: the game quit (Application.Quit)" : end);
    }

    /// <summary>Runs one command; false for quit.</summary>
    static bool Command(string[] w)
    {
        switch (w[0])
        {
            case "quit": return false;
            case "key": Engine.KeyUp((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); return true;
            case "wait": Engine.Run(float.Parse(w[1], CultureInfo.InvariantCulture)); return true;
            case "gift": Console.WriteLine(PlayFab.PlayFabServer.GrantItem(w[1])); return true;
            case "titledata": PlayFab.PlayFabServer.SetTitleData(w[1], w[2]); return true;
            case "show":
                foreach (var root in w.Length > 1 ? new[] { Find(w[1]) } : Roots().Where(r => r.activeSelf).ToArray()) Show(root, 0);
                return true;
        }
        if (w.Length < 2) throw new ArgumentException("usage: PATH MEMBER [ARG...] | PATH click | PATH hold SECONDS | key NAME | wait SECONDS | show [PATH] | gift ITEMID | titledata KEY VALUE | quit");
        var go = Find(w[0]);
        var args = w.Skip(2).ToArray();
        if (w[1] == "click" || w[1] == "hold")
        {
            // A touch: pointer down, the game runs while it is held, pointer up, then the click; hidden
            // objects take none, and a lock drawn over the object takes it instead.
            if (!go.activeInHierarchy) throw new ArgumentException(w[0] + " is not on screen");
            var cover = EventSystem.Press(go);
            if (cover != null) Console.WriteLine("covered by " + cover.name);
            if (w[1] == "hold") Engine.Run(float.Parse(w[2], CultureInfo.InvariantCulture));
            EventSystem.Release();
            return true;
        }
        var path = w[1].Split('.');
        var target = new object[] { go }.Concat(go.GetComponents<Component>())
            .FirstOrDefault(c => Member(c.GetType(), path[0]) != null) ?? throw new ArgumentException("no member " + path[0] + " on " + w[0]);
        var chain = new List<object> { target };
        for (int i = 0; i < path.Length - 1; i++) chain.Add(target = Get(target, path[i]));
        var name = path[path.Length - 1];
        var method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .Where(m => m.Name == name && m.GetParameters().Length == args.Length).FirstOrDefault();
        if (method != null) Print(method.Invoke(target, Convert(args, method.GetParameters().Select(p => p.ParameterType))), method.ReturnType);
        else if (args.Length == 0 && Get(target, name) is UnityEngine.Events.UnityEvent e) e.Invoke();
        else if (args.Length == 0) Print(Get(target, name), typeof(object));
        else
        {
            Set(target, name, args[0]);
            // A struct on the way was a copy: write it back up to the object that holds it.
            for (int i = path.Length - 1; i > 0 && chain[i].GetType().IsValueType; i--) Set(chain[i - 1], path[i - 1], chain[i]);
        }
        return true;
    }

    static MemberInfo Member(Type t, string name) =>
        (MemberInfo)t.GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(m => m.Name == name)
        ?? (MemberInfo)t.GetField(name, Members) ?? t.GetProperty(name, Members);

    static object Get(object o, string name)
    {
        if (o is System.Collections.IList l && int.TryParse(name, out int i)) return l[i];
        var f = o.GetType().GetField(name, Members);
        if (f != null) return f.GetValue(o);
        var p = o.GetType().GetProperty(name, Members) ?? throw new ArgumentException("no member " + name);
        return p.GetValue(o);
    }

    /// <summary>Sets the member to arg: text converted to its type, any other value as it is.</summary>
    static void Set(object o, string name, object arg)
    {
        if (o is System.Collections.IList l && int.TryParse(name, out int i))
        {
            l[i] = Value(arg, o.GetType().IsArray ? o.GetType().GetElementType() : o.GetType().GetGenericArguments()[0]);
            return;
        }
        var f = o.GetType().GetField(name, Members);
        if (f != null) { f.SetValue(o, Value(arg, f.FieldType)); return; }
        var p = o.GetType().GetProperty(name, Members) ?? throw new ArgumentException("no member " + name);
        p.SetValue(o, Value(arg, p.PropertyType));
    }

    static object Value(object arg, Type t) => arg is string a ? To(a, t) : arg;

    static void Print(object value, Type type)
    {
        if (type != typeof(void)) Console.WriteLine(value == null ? "null" : value is System.Collections.IEnumerable e && !(value is string)
            ? string.Join(", ", e.Cast<object>()) : value.ToString());
    }

    /// <summary>Text to parameter types: numbers, bools, enum names, strings, and what converts implicitly from them.</summary>
    static object[] Convert(string[] args, IEnumerable<Type> types) => args.Zip(types, (a, t) => To(a, t)).ToArray();

    static object To(string a, Type t)
    {
        if (t == typeof(string) || t == typeof(object)) return a;
        if (t.IsEnum) return Enum.Parse(t, a, true);
        if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(a, t, CultureInfo.InvariantCulture);
        var op = t.GetMethods(BindingFlags.Static | BindingFlags.Public)
            .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == t && (m.GetParameters()[0].ParameterType.IsPrimitive || m.GetParameters()[0].ParameterType == typeof(string)));
        if (op != null) return op.Invoke(null, new[] { To(a, op.GetParameters()[0].ParameterType) });
        throw new ArgumentException("cannot convert '" + a + "' to " + t.Name);
    }

    static IEnumerable<GameObject> Roots() => Engine.Roots;

    static GameObject Find(string path)
    {
        var names = path.Split('/');
        var t = Roots().FirstOrDefault(r => r.name == names[0])?.transform;
        foreach (var n in names.Skip(1)) t = t?.Find(n);
        return t != null ? t.gameObject : throw new ArgumentException("no object " + path);
    }

    /// <summary>The active objects under go, one a line, with their text where they have one.</summary>
    static void Show(GameObject go, int depth)
    {
        if (!go.activeSelf) return;
        var text = go.GetComponent<UnityEngine.UI.Text>()?.text ?? go.GetComponent<TMPro.TMP_Text>()?.text ?? go.GetComponent<UnityEngine.UI.InputField>()?.text;
        Console.WriteLine(new string(' ', depth * 2) + go.name + (string.IsNullOrEmpty(text) ? "" : ": " + text.Replace("\n", " / ")));
        for (int i = 0; i < go.transform.childCount; i++) Show(go.transform.GetChild(i).gameObject, depth + 1);
    }
}

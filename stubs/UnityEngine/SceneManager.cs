// Stand-in for the Unity engine: scenes (C# builders registered by name), loading, and the fill of serialized fields a scene file would hold.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        internal int frames;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public static partial class Engine
    {
        public static void RegisterScene(string name, Action build) => SceneManagement.SceneManager.builders[name] = build;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string active = "";
        static string requested;
        static List<AsyncOperation> loading = new List<AsyncOperation>();
        static List<GameObject> created;   // objects made while a builder runs

        /// <summary>
        /// Before any scene has loaded, the name is empty; Unity always has an active scene.
        /// </summary>
        public static Scene GetActiveScene() => new Scene { name = active };

        // Inside a frame the load happens at its end; outside one (host or tests), at once.
        public static void LoadScene(string sceneName)
        {
            if (!builders.ContainsKey(sceneName)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not registered."); return; }
            if (Engine.InFrame) requested = sceneName; else Load(sceneName);
        }

        // Progress climbs 0.3 a frame to 0.9, then waits for allowSceneActivation; the scene loads at
        // the end of that frame and the operation is done.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!builders.ContainsKey(sceneName)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not registered."); return null; }
            var op = new AsyncOperation { scene = sceneName };
            loading.Add(op);
            return op;
        }

        internal static void EndOfFrame()
        {
            foreach (var op in loading.ToList())
            {
                if (op.progress < 0.9f) op.progress = Math.Min(0.9f, ++op.frames * 0.3f);
                else if (op.allowSceneActivation)
                {
                    loading.Remove(op);
                    Load(op.scene);
                    op.progress = 1f;
                    op.isDone = true;
                }
            }
            if (requested != null) { var s = requested; requested = null; Load(s); }
        }

        internal static void OnCreated(GameObject go)
        {
            if (created == null) return;
            go.builderMade = true;
            created.Add(go);
        }

        static void Load(string sceneName)
        {
            foreach (var root in Engine.Roots.Where(g => !g.persistent).ToList()) Engine.DestroyNow(root);
            active = sceneName;
            created = new List<GameObject>();
            var made = created;
            Engine.deferDestroys++;
            try
            {
                Engine.Suspend(true);
                try
                {
                    try { builders[sceneName](); }
                    finally { created = null; }
                    SceneFill.Fill(made);
                }
                finally { Engine.Suspend(false); }
                var set = new HashSet<GameObject>(made);
                foreach (var go in made.Where(g => g.transform.parent == null || !set.Contains(g.transform.parent.gameObject)).ToList())
                    Engine.Sync(go);
            }
            finally { Engine.deferDestroys--; }
            if (!Engine.InFrame && Engine.deferDestroys == 0) Engine.FlushDestroys();
        }
    }

    // What loading a scene file gives the serialized fields a builder left unset: strings "", arrays and lists
    // empty, UnityEvents and [Serializable] classes new (filled the same way), a GameObject or engine component a
    // blank child named after the field, a game MonoBehaviour the one a builder made when there is exactly one (else a
    // blank child with it), each null element of a sized array or list a blank child "field[i]", an asset a placeholder.
    static class SceneFill
    {
        static readonly Assembly Stubs = typeof(Engine).Assembly;
        static Dictionary<Component, HashSet<Type>> chains;

        internal static void Fill(List<GameObject> sceneObjects)
        {
            chains = new Dictionary<Component, HashSet<Type>>();
            var queue = new Queue<MonoBehaviour>(sceneObjects.SelectMany(g => g.components).OfType<MonoBehaviour>().Where(IsGame));
            while (queue.Count > 0)
            {
                var mb = queue.Dequeue();
                var chain = chains.TryGetValue(mb, out var c) ? c : new HashSet<Type> { mb.GetType() };
                FillFields(mb, mb.GetType(), mb.gameObject, chain, new HashSet<Type>(), queue);
            }
            chains = null;
        }

        static bool IsGame(Component c) => c is MonoBehaviour && c.GetType().Assembly != Stubs;

        static void FillFields(object target, Type type, GameObject host, HashSet<Type> chain, HashSet<Type> path, Queue<MonoBehaviour> queue)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialization.IsSerialized(f)) continue;
                    object v = f.GetValue(target);
                    if (v == null || (v is Object o && !o)) { v = Make(f.FieldType, f.Name, host, chain, path, queue, false); if (v != null) f.SetValue(target, v); }
                    else FillInside(v, f.Name, host, chain, path, queue);
                }
        }

        // A value the builder set: fill the null elements of its arrays/lists and the fields of its plain classes.
        static void FillInside(object v, string name, GameObject host, HashSet<Type> chain, HashSet<Type> path, Queue<MonoBehaviour> queue)
        {
            var type = v.GetType();
            if (v is Object || v is string || type.IsValueType || v is UnityEventBase) return;
            if (v is IList list && (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var elem = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                for (int i = 0; i < list.Count; i++)
                {
                    var e = list[i];
                    if (e == null || (e is Object o && !o)) list[i] = Make(elem, name + "[" + i + "]", host, chain, path, queue, true);
                    else FillInside(e, name + "[" + i + "]", host, chain, path, queue);
                }
            }
            else if (Serialization.IsSerializableClass(type) && !path.Contains(type) && path.Count < 10)
                FillFields(v, type, host, chain, new HashSet<Type>(path) { type }, queue);
        }

        static object Make(Type ft, string name, GameObject host, HashSet<Type> chain, HashSet<Type> path, Queue<MonoBehaviour> queue, bool element)
        {
            if (ft == typeof(string)) return "";
            if (ft.IsArray && ft.GetArrayRank() == 1) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (typeof(UnityEventBase).IsAssignableFrom(ft)) return ft.IsAbstract ? null : Activator.CreateInstance(ft);
            if (ft == typeof(GameObject)) return Blank(name, host).gameObject;
            if (typeof(Component).IsAssignableFrom(ft))
            {
                if (!element && typeof(MonoBehaviour).IsAssignableFrom(ft) && ft.Assembly != Stubs)
                {
                    var made = Engine.AllObjects.Where(g => g.builderMade).SelectMany(g => g.Live).Where(ft.IsInstanceOfType).Take(2).ToList();
                    if (made.Count == 1) return made[0];
                }
                var concrete = Concrete(ft);
                if (concrete == null || chain.Contains(concrete)) return null;
                var child = Blank(name, host);
                var comp = child.AddComponent(concrete);
                if (IsGame(comp))
                {
                    chains[comp] = new HashSet<Type>(chain) { concrete };
                    queue.Enqueue((MonoBehaviour)comp);
                }
                return comp;
            }
            if (typeof(Object).IsAssignableFrom(ft))
            {
                if (ft.IsAbstract) return null;
                var asset = (Object)Serialization.New(ft);
                asset.name = name;
                return asset;
            }
            if (Serialization.IsSerializableClass(ft) && !path.Contains(ft) && path.Count < 10)
            {
                var inst = Serialization.New(ft);
                FillFields(inst, ft, host, chain, new HashSet<Type>(path) { ft }, queue);
                return inst;
            }
            return null;
        }

        /// <summary>
        /// An abstract field type is filled only when Image or TextMeshProUGUI can be assigned to
        /// it, with the first that fits, and otherwise stays null; Unity leaves every unassigned
        /// reference null, abstract or not.
        /// </summary>
        static Type Concrete(Type t)
        {
            if (!t.IsAbstract) return t;
            if (t.IsAssignableFrom(typeof(UI.Image))) return typeof(UI.Image);
            if (t.IsAssignableFrom(typeof(TMPro.TextMeshProUGUI))) return typeof(TMPro.TextMeshProUGUI);
            return null;
        }

        static GameObject Blank(string name, GameObject host)
        {
            var go = new GameObject(name);
            go.transform.SetParent(host.transform, false);
            return go;
        }
    }
}

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static bool InFrame => inFrame;
        internal static void Suspend(bool on) => suspended += on ? 1 : -1;
    }
}

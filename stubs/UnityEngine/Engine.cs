// Stand-in for the Unity engine: the host loop (frames, lifecycle calls, destroys, cloning) and the test domain reload.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>
        /// Unity's frame time follows the real clock, but here every frame advances by exactly 1/60
        /// s, so Run(0.5) rounds 0.5 / (1/60) = 30 and steps 30 frames.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        static List<GameObject> objects = new List<GameObject>();
        static List<Object> pendingDestroys = new List<Object>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static HashSet<KeyCode> keysNext = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        static List<Action> later = new List<Action>();   // work for the next frame (Later)
        static bool inFrame;
        internal static int deferDestroys;   // >0 while a scene loads: its destroys happen when the load ends
        static int suspended;   // >0 while a scene is built/filled or an object cloned: no lifecycle calls yet

        public static bool QuitRequested { get; internal set; }
        // Exceptions thrown by game callbacks; Unity logs them and goes on with the frame, so does this.
        public static List<Exception> Exceptions { get; } = new List<Exception>();

        public static void KeyUp(KeyCode key) => keysNext.Add(key);

        /// <summary>Runs the work in the next frame, right after Update (the PlayFab stand-in's answers).</summary>
        internal static void Later(Action work) => later.Add(work);
        // True while such work waits (a PlayFab call on its way); the player runs frames until it is done.
        public static bool Waiting => later.Count > 0;

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++) Step();
        }

        // One frame: Start (objects first seen), FixedUpdate (0.02 s steps), Update, the work queued
        // before this frame (Later), Invokes and coroutines, LateUpdate, then destroys and a requested
        // scene load.
        public static void Step()
        {
            inFrame = true;
            Time.BeginFrame();
            keysUp = keysNext;
            keysNext = new HashSet<KeyCode>();
            var due = later;
            later = new List<Action>();
            var list = objects.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (var mb in list)
                if (mb.live && !mb.started && !mb.destroyed) { mb.started = true; Call(mb, "Start"); }
            while (Time.TakeFixedStep())
                foreach (var mb in list) if (mb.live && mb.started) Call(mb, "FixedUpdate");
            Time.EndFixedSteps();
            foreach (var mb in list) if (mb.live && mb.started) Call(mb, "Update");
            foreach (var work in due) try { work(); } catch (Exception e) { Report(e); }
            RunInvokes();
            RunCoroutines();
            foreach (var mb in list) if (mb.live && mb.started) Call(mb, "LateUpdate");
            inFrame = false;
            FlushDestroys();
            SceneManagement.SceneManager.EndOfFrame();
        }

        internal static void FlushDestroys()
        {
            while (pendingDestroys.Count > 0)
            {
                var o = pendingDestroys[0];
                pendingDestroys.RemoveAt(0);
                DestroyNow(o);
            }
        }

        // Test domain reload: drops every object (without callbacks), then sets the static fields of
        // the Game and Stubs assemblies back to their initial values. Registered scene builders stay
        // registered, as a build's scene list survives play mode.
        public static void Reset()
        {
            foreach (var go in objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            var keep = SceneManagement.SceneManager.builders;
            var asms = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == "Game").Prepend(typeof(Engine).Assembly);
            foreach (var asm in asms.Distinct())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                var all = new HashSet<Type>();
                foreach (var t in types)
                    for (var b = t; b != null; b = b.BaseType)
                        if (b.Assembly == asm && !b.ContainsGenericParameters) all.Add(b);
                foreach (var t in all.Where(t => !t.Name.StartsWith("<") && !t.IsEnum)) ResetStatics(t);
            }
            SceneManagement.SceneManager.builders = keep;
        }

        static void ResetStatics(Type t)
        {
            foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral && !f.IsInitOnly)
                    try { f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null); } catch { }
            var cctor = t.TypeInitializer;
            if (cctor == null) return;
            // Reflection's Invoke only makes sure a type initializer has run once; calling it from IL runs it again.
            var dm = new DynamicMethod("rerun_cctor", null, Type.EmptyTypes, t.Module, true);
            var il = dm.GetILGenerator();
            il.Emit(OpCodes.Call, cctor);
            il.Emit(OpCodes.Ret);
            try { ((Action)dm.CreateDelegate(typeof(Action)))(); }
            catch (Exception e) { Console.Error.WriteLine("Reset: " + t + ": " + e.Message); }
        }

        // ---- objects ----
        internal static IEnumerable<GameObject> AllObjects => objects.Where(g => !g.destroyed);
        // The root objects, active or not, those kept by DontDestroyOnLoad included (the player lists them).
        public static IEnumerable<GameObject> Roots => AllObjects.Where(g => g.transform.parent == null);

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            SceneManagement.SceneManager.OnCreated(go);
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (var go in AllObjects.ToList())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.Live)
                    if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        // Runs Awake/OnEnable/OnDisable so that each behaviour's state matches active-in-hierarchy and enabled.
        internal static void Sync(GameObject go, Component only = null)
        {
            if (suspended > 0 || go == null || go.destroyed) return;
            foreach (var c in go.components.ToList())
            {
                if (only != null && c != only) continue;
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (go.activeInHierarchy && !mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
                bool live = mb.awoken && mb.enabled && !mb.destroyed && go.activeInHierarchy;
                if (live != mb.live) { mb.live = live; Call(mb, live ? "OnEnable" : "OnDisable"); }
                if (!go.activeInHierarchy) StopCoroutines(mb, co => true);
            }
            if (only == null)
                foreach (var ch in go.transform.children.ToList()) Sync(ch.gameObject);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
            return methods[(type, name)] = m;
        }

        internal static object Call(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return null;
            try
            {
                object r = m.Invoke(mb, null);
                if (r is IEnumerator e && name == "Start") StartCoroutine(mb, e);
                return r;
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            return null;
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        // ---- destroy ----
        internal static void Destroy(Object obj)
        {
            // Unity's Object.Destroy always waits until after the current Update loop, but here a
            // call made outside a frame and outside a scene load destroys at once, with OnDisable
            // and OnDestroy run before the call returns.
            if (!inFrame && deferDestroys == 0) { DestroyNow(obj); return; }
            if (!pendingDestroys.Contains(obj)) pendingDestroys.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                var tree = new List<GameObject>();
                void Walk(GameObject g) { tree.Add(g); foreach (var c in g.transform.children) Walk(c.gameObject); }
                Walk(go);
                var behaviours = tree.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
                foreach (var mb in behaviours.Where(b => b.live)) { mb.live = false; Call(mb, "OnDisable"); }
                foreach (var mb in behaviours.Where(b => b.awoken)) Call(mb, "OnDestroy");
                foreach (var g in tree)
                {
                    g.destroyed = true;
                    foreach (var c in g.components) { c.destroyed = true; if (c is MonoBehaviour mb) Forget(mb); }
                    objects.Remove(g);
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                // Unity refuses to destroy a Transform and logs an error, while this stub returns
                // without a message and leaves the component in place.
                if (c is Transform) return;
                if (c is MonoBehaviour mb)
                {
                    if (mb.live) { mb.live = false; Call(mb, "OnDisable"); }
                    if (mb.awoken) Call(mb, "OnDestroy");
                    Forget(mb);
                }
                c.destroyed = true;
                c.gameObject?.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Forget(MonoBehaviour mb)
        {
            StopCoroutines(mb, co => true);
            invokes.RemoveAll(i => i.owner == (object)mb);
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component)) { var copy = original.Copy(); copy.name = original.name + "(Clone)"; return copy; }
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            suspended++;
            GameObject root;
            try
            {
                root = CopyTree(source, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
                root.name = source.name + "(Clone)";
                var t = root.transform;
                t.SetParent(parent, false);
                if (worldPositionStays) { t.position = source.transform.position; t.rotation = source.transform.rotation; }
            }
            finally { suspended--; }
            Sync(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name);
            go.active = src.activeSelf;
            map[src] = go;
            Transform from = src.transform, to = go.transform;
            to.localPosition = from.localPosition; to.localRotation = from.localRotation; to.localScale = from.localScale;
            map[from] = to;
            foreach (var c in src.Live.Where(c => !(c is Transform)).ToList())
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.Attach(go);
                go.components.Add(n);
                map[c] = n;
            }
            foreach (var ch in src.transform.children.ToList())
                CopyTree(ch.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static readonly BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Game scripts: their serialized fields (deep copies, references into the clone remapped);
        // stand-in components: all their state.
        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            bool all = from.GetType().Assembly == typeof(Engine).Assembly;
            for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(InstanceFields))
                    if (all ? !f.IsInitOnly : Serialization.IsSerialized(f))
                        f.SetValue(to, CloneValue(f.GetValue(from), map, all, 0));
        }

        static object CloneValue(object v, Dictionary<object, object> map, bool all, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Events.UnityEventBase e: return e.Copy();
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CloneValue(a.GetValue(i), map, all, depth + 1), i);
                    return arr;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) list.Add(CloneValue(x, map, all, depth + 1));
                    return list;
            }
            var type = v.GetType();
            if (type.IsValueType || all || depth > 10 || !type.IsSerializable || type.Assembly == typeof(object).Assembly) return v;
            var copy = Serialization.New(type);
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(InstanceFields))
                    if (Serialization.IsSerialized(f)) f.SetValue(copy, CloneValue(f.GetValue(v), map, false, depth + 1));
            return copy;
        }
    }
}

// Stand-in for the Unity engine: UnityEngine.Object (lifetime, names, Instantiate/Destroy/Find) and the asset types.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objName = "";
        static int nextId = 1;
        readonly int id = nextId++;

        public virtual string name { get => objName; set => objName = value ?? ""; }
        internal Object Copy() { var c = (Object)MemberwiseClone(); c.destroyed = false; return c; }
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && destroyed);
        public override int GetHashCode() => id;

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        // Takes effect at the end of the frame (at once outside a frame).
        public static void Destroy(Object obj) { if (Alive(obj)) Engine.Destroy(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.persistent = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, true);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Engine.Clone(original, parent, worldPositionStays);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Engine.FindObjects(type).FirstOrDefault();
    }

    // Assets: src/ only passes them around; a missing one is a blank placeholder.
    public class Sprite : Object { }
    public class AudioClip : Object { }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public class Texture : Object { public FilterMode filterMode = FilterMode.Bilinear; }
    public class Material : Object { public Texture mainTexture = new Texture(); }
    public class Font : Object { public Material material = new Material(); }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    public static class Resources
    {
        // Reads Resources/<path>.* next to the running program (the game copies src/Resources there).
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        static Object Load(string path, Type type)
        {
            string dir = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", System.IO.Path.GetDirectoryName(path) ?? "");
            if (!System.IO.Directory.Exists(dir)) return null;
            string file = System.IO.Directory.GetFiles(dir, System.IO.Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault();
            // Only text assets load: any type a TextAsset can't be assigned to, such as Sprite or
            // AudioClip, gives null here where Unity loads the asset; among files sharing the
            // name, the first in sorted order is read.
            if (file == null || !type.IsAssignableFrom(typeof(TextAsset))) return null;
            return new TextAsset(System.IO.File.ReadAllText(file)) { name = System.IO.Path.GetFileName(path) };
        }
    }
}

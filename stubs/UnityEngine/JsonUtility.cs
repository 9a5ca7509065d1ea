// Stand-in for the Unity engine: JsonUtility (through Newtonsoft.Json) and Unity's rule of which fields are serialized.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    static class Serialization
    {
        // Public or [SerializeField], instance, writable, not [NonSerialized].
        internal static bool IsSerialized(FieldInfo f)
            => !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
               && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType);

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Events.UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsValueType) return t.Assembly == typeof(Serialization).Assembly || t.IsSerializable;
            return IsSerializableClass(t);
        }

        internal static bool IsSerializableClass(Type t)
            => t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t)
               && !t.ContainsGenericParameters && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t);

        // Through the parameterless constructor when there is one (initializers run), else uninitialized.
        internal static object New(Type t)
        {
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }
    }

    public static class JsonUtility
    {
        class UnityContracts : DefaultContractResolver
        {
            protected override JsonContract CreateContract(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t.IsArray
                    || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || Nullable.GetUnderlyingType(t) != null)
                    return base.CreateContract(t);
                var c = CreateObjectContract(t);
                if (!t.IsValueType) c.DefaultCreator = () => Serialization.New(t);
                c.DefaultCreatorNonPublic = false;
                return c;
            }

            // Fields only: Unity's serialized ones; stand-in structs (e.g. obscured values) keep all their fields.
            protected override List<MemberInfo> GetSerializableMembers(Type t)
            {
                bool all = t.IsValueType && t.Assembly == typeof(JsonUtility).Assembly;
                var list = new List<MemberInfo>();
                for (var b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType)
                    list.InsertRange(0, b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => all ? !f.IsNotSerialized : Serialization.IsSerialized(f)));
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                p.Ignored = false;
                var t = p.PropertyType;
                if (t == typeof(string) || t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
                    p.ValueProvider = new NullAsEmpty(p.ValueProvider, t);
                return p;
            }
        }

        // Unity writes a null string as "" and a null array or list as [].
        class NullAsEmpty : IValueProvider
        {
            readonly IValueProvider inner;
            readonly Type type;
            public NullAsEmpty(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }
            public void SetValue(object target, object value) => inner.SetValue(target, value);
            public object GetValue(object target) => inner.GetValue(target)
                ?? (type == typeof(string) ? "" : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type));
        }

        static JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContracts(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
            => obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        /// <summary>
        /// Unity's JsonUtility takes only a class or struct at the top level and rejects a bare
        /// array, list or primitive, but this stub hands any type to Newtonsoft.Json, so such
        /// values round-trip here.
        /// </summary>
        public static object FromJson(string json, Type type)
            => string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject(json, type, settings);
    }
}

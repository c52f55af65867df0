// Stand-in for Unity's serialization: which fields a scene or prefab holds, how Instantiate copies
// them, and JsonUtility on top of the Newtonsoft.Json package. It is not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal static class Serialization
    {
        /// <summary>
        /// Nesting of [Serializable] classes stops after seven levels here, whereas Unity's
        /// serializer allows ten.
        /// </summary>
        private const int MaxDepth = 7;
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// Public instance fields that are not [NonSerialized], and the private state of the
        /// stand-in's own components (what Unity keeps in its serialized m_ fields).
        /// </summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly)
                    {
                        continue;
                    }
                    // Private fields of types from other assemblies are left out even when marked
                    // [SerializeField], which Unity would keep.
                    if (f.IsPublic || t.Assembly == typeof(Serialization).Assembly)
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        internal static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && type != typeof(string) && !typeof(Object).IsAssignableFrom(type)
                && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly
                && !typeof(Delegate).IsAssignableFrom(type);
        }

        private static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        internal static object Create(Type type)
        {
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary>A loaded scene never holds a null string, list or [Serializable] class field.</summary>
        internal static void FillDefaults(object target, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                object value = f.GetValue(target);
                if (value == null)
                {
                    value = NewDefault(f.FieldType, depth);
                    if (value != null)
                    {
                        f.SetValue(target, value);
                    }
                }
                else if (IsSerializableClass(f.FieldType) && depth < MaxDepth)
                {
                    FillDefaults(value, depth + 1);
                }
            }
        }

        internal static object NewDefault(Type type, int depth)
        {
            if (type == typeof(string))
            {
                return "";
            }
            if (IsList(type))
            {
                return Activator.CreateInstance(type);
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (IsSerializableClass(type) && depth < MaxDepth)
            {
                object value = Create(type);
                FillDefaults(value, depth + 1);
                return value;
            }
            return null;
        }

        internal static bool Copies(Type type)
        {
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || IsList(type)
                || type.IsArray || IsSerializableClass(type) || typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(type);
        }

        internal static void CopyFields(object source, object target, Dictionary<object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(source.GetType()))
            {
                if (Copies(f.FieldType))
                {
                    f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map, depth));
                }
            }
        }

        private static object CopyValue(object value, Type type, Dictionary<object, Object> map, int depth)
        {
            if (value == null)
            {
                return NewDefault(type, depth);
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object copy) ? copy : o;
            }
            if (value is string || type.IsValueType)
            {
                return value;
            }
            if (value is UnityEngine.Events.UnityEventBase e)
            {
                return e.CopyFor(map);
            }
            if (value is IList list && IsList(value.GetType()))
            {
                Type element = value.GetType().GetGenericArguments()[0];
                IList copyList = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copyList.Add(CopyValue(item, element, map, depth));
                }
                return copyList;
            }
            if (value is Array array)
            {
                Type element = array.GetType().GetElementType();
                Array copyArray = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copyArray.SetValue(CopyValue(array.GetValue(i), element, map, depth), i);
                }
                return copyArray;
            }
            if (IsSerializableClass(value.GetType()) && depth < MaxDepth)
            {
                object copyObject = Create(value.GetType());
                CopyFields(value, copyObject, map, depth + 1);
                return copyObject;
            }
            return null;
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, Vector3? position)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original is GameObject g ? g : ((Component)original).gameObject;
            Dictionary<object, Object> map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject root = CloneTree(source, null, map, sources);
            root.name = source.name + "(Clone)";
            foreach (Component c in sources)
            {
                Serialization.CopyFields(c, map[c], map, 0);
            }
            if (parent != null)
            {
                root.transform.parentTransform = parent;
                parent.children.Add(root.transform);
            }
            if (position.HasValue)
            {
                root.transform.position = position.Value;
            }
            Engine.RefreshActive(root);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, GameObject parent, Dictionary<object, Object> map, List<Component> sources)
        {
            GameObject go = new GameObject(source.name) { isActive = source.isActive, tag = source.tag };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Skip(1))
            {
                if (c.destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.owner = go;
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).enabled = b.enabled;
                }
                go.components.Add(copy);
                map[c] = copy;
                sources.Add(c);
            }
            if (parent != null)
            {
                go.transform.parentTransform = parent.transform;
                parent.transform.children.Add(go.transform);
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, go, map, sources);
            }
            return go;
        }
    }

    public static class JsonUtility
    {
        private class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // Only public fields are written, so private [SerializeField] fields that Unity's
                // JsonUtility includes are dropped, and fields of types Unity cannot serialize,
                // such as dictionaries, are still written by Newtonsoft.Json here.
                return Serialization.Fields(objectType).Where(f => f.IsPublic).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                property.ValueProvider = new DefaultValue(property.ValueProvider, property.PropertyType);
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                contract.OverrideCreator = args => Serialization.Create(objectType);
                contract.CreatorParameters.Clear();
                return contract;
            }
        }

        /// <summary>Like Unity, a null string, list or [Serializable] class is written as an empty one.</summary>
        private class DefaultValue : IValueProvider
        {
            private readonly IValueProvider inner;
            private readonly Type type;

            public DefaultValue(IValueProvider inner, Type type)
            {
                this.inner = inner;
                this.type = type;
            }

            public object GetValue(object target)
            {
                return inner.GetValue(target) ?? Serialization.NewDefault(type, 0);
            }

            public void SetValue(object target, object value)
            {
                inner.SetValue(target, value);
            }
        }

        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }

        public static T FromJson<T>(string json)
        {
            T result = JsonConvert.DeserializeObject<T>(json, settings);
            if (result != null)
            {
                Serialization.FillDefaults(result, 0);
            }
            return result;
        }
    }
}

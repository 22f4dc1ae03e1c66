// Stand-in for Unity: what Instantiate copies, following Unity's serialisation rules (public and [SerializeField] fields, deep copies of
// [Serializable] data, lists and arrays; references into the cloned hierarchy point at the copies).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialization
    {
        private static readonly object Skip = new object();

        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // Only a GameObject or a component can be cloned here. Unity's Instantiate also
                // clones other Objects, such as ScriptableObjects and materials, for which this
                // stub throws.
                throw new ArgumentException("Instantiate needs a GameObject or a component");
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<GameObject> made = new List<GameObject>();
            GameObject root = CloneHierarchy(source, null, map, made);
            root.name = source.name + "(Clone)";
            root.transform.localPosition = position ?? source.transform.position;
            root.transform.localRotation = rotation ?? source.transform.rotation;

            foreach (KeyValuePair<object, object> pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, pair.Value, map);
                }
            }

            Engine.Enter(made);
            return (T)map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<object, object> map, List<GameObject> made)
        {
            Transform t = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
            GameObject copy = new GameObject(source.name, t);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.SetActiveSilently(source.activeSelf);
            if (parent != null)
            {
                t.AttachSilently(parent);
            }

            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = t;
            made.Add(copy);

            foreach (Component c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }

            foreach (Transform child in source.transform.children)
            {
                CloneHierarchy(child.gameObject, t, map, made);
            }

            return copy;
        }

        private static IEnumerable<FieldInfo> SerialisedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }

                    if (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)
                    {
                        yield return f;
                    }
                }
            }
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerialisedFields(from.GetType()))
            {
                object value = CopyValue(f.GetValue(from), f.FieldType, map);
                if (value != Skip)
                {
                    f.SetValue(to, value);
                }
            }
        }

        private static bool IsData(Type t)
        {
            return (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                   && t.Namespace != "System" && t.Namespace?.StartsWith("System.") != true;
        }

        private static object CopyValue(object value, Type type, Dictionary<object, object> map)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                return value != null && map.TryGetValue(value, out object mapped) ? mapped : value;
            }

            // Nullable fields are copied as they are here, although Unity's serialiser does not
            // serialise Nullable types.
            if (type.IsPrimitive || type.IsEnum || type == typeof(decimal) || Nullable.GetUnderlyingType(type) != null)
            {
                return value;
            }

            if (type == typeof(string))
            {
                return value ?? "";
            }

            if (type.IsArray)
            {
                Type element = type.GetElementType();
                Array source = (Array)value ?? Array.CreateInstance(element, 0);
                Array copy = Array.CreateInstance(element, source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    copy.SetValue(CopyValue(source.GetValue(i), element, map), i);
                }

                return copy;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                IList copy = (IList)Activator.CreateInstance(type);
                if (value != null)
                {
                    foreach (object item in (IList)value)
                    {
                        copy.Add(CopyValue(item, element, map));
                    }
                }

                return copy;
            }

            if (type.Namespace == "UnityEngine" && type.IsValueType)
            {
                return value;
            }

            // Serializable data is followed as deep as the object graph goes, with no depth limit.
            // Unity's serialiser stops nesting after ten levels and warns when it does.
            if (IsData(type))
            {
                object copy = type.IsValueType ? Activator.CreateInstance(type) : New(type);
                if (value != null)
                {
                    CopyFields(value, copy, map);
                }

                return copy;
            }

            return Skip;
        }

        private static object New(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary> A loaded scene object's serialised lists and data are never null, as the serialiser makes them. </summary>
        internal static void Normalize(object target)
        {
            foreach (FieldInfo f in SerialisedFields(target.GetType()))
            {
                Type type = f.FieldType;
                if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(type))
                {
                    continue;
                }

                if (type.IsArray || type == typeof(string) || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    || (IsData(type) && !type.IsValueType))
                {
                    object value = CopyValue(null, type, null);
                    if (value != Skip)
                    {
                        f.SetValue(target, value);
                    }
                }
            }
        }
    }
}

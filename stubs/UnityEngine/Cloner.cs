// Stand-in for the Unity engine's Instantiate: a whole hierarchy is cloned; each component is a new
// instance (private fields start from their initialisers) with its public and [SerializeField] fields
// copied, arrays, lists and [Serializable] classes deep, and references into the hierarchy pointing to the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var pairs = new List<(Component, Component)>();
            GameObject clone = CreateClones(source, null, map, pairs);
            foreach ((Component from, Component to) in pairs)
            {
                CopyFields(from, to, map);
            }
            return clone;
        }

        private static GameObject CreateClones(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            // The clone keeps the source's name unchanged, whereas Unity's Instantiate appends
            // "(Clone)" to it.
            var clone = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            if (!source.activeSelf)
            {
                clone.SetActive(false);
            }
            if (source.transform is RectTransform)
            {
                clone.transform.BecomeRect();
            }
            clone.transform.SetParent(parent, false);
            map[source] = clone;
            foreach (Component c in source.components)
            {
                Component copy = c is Transform ? clone.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform))
                {
                    copy.gameObject = clone;
                    clone.components.Add(copy);
                }
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in source.transform)
            {
                CreateClones(child.gameObject, clone.transform, map, pairs);
            }
            return clone;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized && Serialized(f.FieldType))
                    {
                        f.SetValue(to, Copy(f.GetValue(from), map));
                    }
                }
            }
        }

        private static bool Serialized(Type t)
        {
            if (t.IsArray)
            {
                // Arrays and lists of serialisable elements pass even when nested, such as
                // int[][], which Unity's serializer does not serialise.
                return Serialized(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serialized(t.GetGenericArguments()[0]);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && t.Namespace == "UnityEngine")
                || (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly);
        }

        private static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(Copy(array.GetValue(i), map), i);
                    }
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(Copy(item, map));
                    }
                    return newList;
            }
            Type type = value.GetType();
            if (type.IsClass && type != typeof(string))
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}

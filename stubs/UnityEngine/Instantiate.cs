// Part of a plain stand-in for the Unity engine: Object.Instantiate, which copies a hierarchy the way
// the engine serializes it (serialized fields copied, references into the copy re-pointed).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        /// <summary>Returned for a value the engine would not serialize: the copy keeps its own initial value.</summary>
        static readonly object Skip = new object();

        internal static Object Instantiate(Object original, Vector3? position, Quaternion rotation)
        {
            switch (original)
            {
                case null: throw new ArgumentException("The Object you want to instantiate is null.");
                case Material m: return new Material(m);
                case Mesh mesh: return mesh.Copy();
                case GameObject _: case Component _: break;
                // Any other kind of Object throws here. Unity can also instantiate other Object
                // types, such as a ScriptableObject.
                default: throw new NotSupportedException("Instantiate of " + original.GetType().Name);
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, map);
            foreach (var pair in map)
                if (pair.Key is Component c) CopyFields(c, pair.Value, c.GetType(), map);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = position ?? source.transform.position;
            copy.transform.localRotation = position.HasValue ? rotation : source.transform.rotation;
            EngineHost.ActiveChanged(copy, false);
            return map[original];
        }

        /// <summary>New objects and components (through their constructors), no fields copied yet.</summary>
        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer, tag = source.tag, activeFlag = source.activeFlag };
            map[source] = copy;
            foreach (var c in source.components)
            {
                if (c is Transform) { map[c] = copy.transform; continue; }
                var made = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(made);
                map[c] = made;
            }
            foreach (var child in source.transform.children)
            {
                Transform t = CopyTree(child.gameObject, map).transform;
                t.parentT = copy.transform;
                copy.transform.children.Add(t);
            }
            return copy;
        }

        static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(type))
            {
                object v = Copy(f.GetValue(source), map);
                if (v != Skip) f.SetValue(target, v);
            }
        }

        /// <summary>
        /// The fields the engine serializes, through the base types: for the engine's own classes every field
        /// not marked [NonSerialized]; for scripts public ones without [NonSerialized] and [SerializeField] ones.
        /// </summary>
        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var found)) return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && (t.Assembly == typeof(Object).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static object Copy(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var c) ? c : o;
                case string _: return v;
                case Array a when a.Rank == 1:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        object e = Copy(a.GetValue(i), map);
                        if (e != Skip) array.SetValue(e, i);
                    }
                    return array;
                case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in list) { object x = Copy(e, map); copy.Add(x == Skip ? null : x); }
                    return copy;
            }
            Type type = v.GetType();
            // Every value type comes back as it stands, so a custom struct without [Serializable]
            // is copied too. Unity's serializer leaves such a field at the copy's own initial
            // value instead.
            if (type.IsValueType) return v;
            if (type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? "").StartsWith("System"))
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(v, copy, type, map);
                return copy;
            }
            return Skip;
        }
    }
}

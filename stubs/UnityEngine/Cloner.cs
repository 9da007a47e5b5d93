// Stand-in for the Unity engine: serialized-field defaults and Instantiate's deep copy with references remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        static readonly Assembly s_Stubs = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        // The fields Unity would serialize on this type (stand-in types: all their own fields but delegates).
        static FieldInfo[] Fields(Type t)
        {
            if (s_Fields.TryGetValue(t, out FieldInfo[] f)) return f;
            var list = new List<FieldInfo>();
            for (Type k = t; k != null && k != typeof(Object) && k != typeof(Component) && k != typeof(Transform) && k != typeof(object); k = k.BaseType)
                foreach (FieldInfo fi in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (fi.IsNotSerialized || fi.IsInitOnly || typeof(Delegate).IsAssignableFrom(fi.FieldType)) continue;
                    bool own = k.Assembly == s_Stubs;
                    if (!own && !(fi.IsPublic || fi.IsDefined(typeof(SerializeField), true) || fi.IsDefined(typeof(SerializeReference), true))) continue;
                    if (!own && !Serializable(fi.FieldType)) continue;
                    list.Add(fi);
                }
            return s_Fields[t] = list.ToArray();
        }

        internal static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            // Any struct outside the System namespaces counts as serializable here, with or
            // without [Serializable], while Unity needs that attribute on user-defined structs.
            if (t.IsValueType) return t.Namespace == null || !t.Namespace.StartsWith("System") || t == typeof(decimal);
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return (t.IsDefined(typeof(SerializableAttribute), false) || typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(t)) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static bool NeedsInstance(Type t) => !t.IsValueType && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && Serializable(t);

        // Unity gives null serialized fields "" (string), an empty list/array, or a new instance.
        internal static void SerializedDefaults(object o, int depth = 0)
        {
            if (depth > 6) return;
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                if (f.GetValue(o) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(o, "");
                else if (t.IsArray && Serializable(t)) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (NeedsInstance(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    object v = Activator.CreateInstance(t, true);
                    if (!(v is IList)) SerializedDefaults(v, depth + 1);
                    f.SetValue(o, v);
                }
            }
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Tuple<Vector3, Quaternion> place)
        {
            if (original is GameObject || original is Component)
            {
                GameObject src = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<object, object>();
                bool building = EngineLoop.Building;
                EngineLoop.Building = true;
                GameObject copy;
                try
                {
                    copy = CloneTree(src, map);
                    foreach (var pair in map.ToArray())
                        if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map);
                    copy.name = src.name + "(Clone)";
                    if (place != null) { copy.transform.position = place.Item1; copy.transform.rotation = place.Item2; }
                    if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
                    if (place != null && parent != null) { copy.transform.position = place.Item1; copy.transform.rotation = place.Item2; }
                }
                finally { EngineLoop.Building = building; }
                if (!building) EngineLoop.ActiveChanged(copy, copy.activeInHierarchy);
                return original is GameObject ? copy : (Object)map[original];
            }
            var asset = (Object)Activator.CreateInstance(original.GetType(), true);
            var amap = new Dictionary<object, object> { [original] = asset };
            CopyFields(original, asset, amap);
            asset.name = original.name + "(Clone)";
            return asset;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name, src.m_Transform is RectTransform) { tag = src.tag, layer = src.layer };
            dst.m_Active = src.m_Active;
            map[src] = dst; map[src.m_Transform] = dst.m_Transform;
            Transform keepParent = dst.m_Transform.m_Parent; var keepChildren = dst.m_Transform.m_Children;
            src.m_Transform.CopyTo(dst.m_Transform);
            dst.m_Transform.m_Parent = keepParent; dst.m_Transform.m_Children = keepChildren;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_GameObject = dst; dst.m_Components.Add(n); map[c] = n;
                EngineLoop.Added(n);
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                GameObject d = CloneTree(child.gameObject, map);
                EngineLoop.s_Roots.Remove(d);
                d.m_Transform.m_Parent = dst.m_Transform; dst.m_Transform.m_Children.Add(d.m_Transform);
            }
            return dst;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map, 0));
        }

        static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 8) return v;
            if (v is Array a)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) n.Add(Copy(e, map, depth + 1));
                return n;
            }
            if (t.IsValueType || !Serializable(t)) return v;
            object c = Activator.CreateInstance(t, true);
            CopyFields(v, c, map);
            return c;
        }
    }
}

// Stand-in for Unity's serializer where the game depends on it (engine stand-in written for this project,
// not Unity's code): new components get their null serializable fields filled, and Instantiate copies the
// serialized fields of a hierarchy with the references inside the clone remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serializer
    {
        static readonly Assembly engineAssembly = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static bool IsEngineType(Type t) => t.Assembly == engineAssembly;

        /// <summary>
        /// Fields that are copied: the serialized fields of game types (public or [SerializeField], not
        /// [NonSerialized], not readonly) and every field of engine types not marked [NonSerialized].
        /// </summary>
        internal static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var cached)) return cached;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if ((f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                        bool serialized = IsEngineType(t)
                            || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))));
                        if (serialized) list.Add(f);
                    }
                }
                return fieldCache[type] = list.ToArray();
            }
        }

        static bool IsSerializableClass(Type t)
            => t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
               && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
               && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>Fills null serializable-class, list, array and UnityEvent fields, recursively, as Unity's serializer does.</summary>
        internal static void FillDefaults(object obj) => Fill(obj, 0);

        static void Fill(object obj, int depth)
        {
            if (obj == null || depth > 7) return;
            foreach (var f in Fields(obj.GetType()))
            {
                if (IsEngineType(f.DeclaringType)) continue;
                Type ft = f.FieldType;
                object value = f.GetValue(obj);
                if (value == null)
                {
                    if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (IsList(ft)) value = Activator.CreateInstance(ft);
                    else if (typeof(UnityEventBase).IsAssignableFrom(ft) && !ft.IsAbstract) value = Activator.CreateInstance(ft);
                    else if (IsSerializableClass(ft)) value = Activator.CreateInstance(ft, true);
                    if (value != null) f.SetValue(obj, value);
                }
                if (value == null || IsEngineType(value.GetType())) continue;
                if (value is IList list && (ft.IsArray || IsList(ft)))
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        var item = list[i];
                        if (item == null || IsEngineType(item.GetType())) continue;
                        if (item.GetType().IsValueType && !item.GetType().IsPrimitive && !item.GetType().IsEnum) { Fill(item, depth + 1); list[i] = item; }
                        else if (IsSerializableClass(item.GetType())) Fill(item, depth + 1);
                    }
                }
                else if (IsSerializableClass(ft)) Fill(value, depth + 1);
                else if (ft.IsValueType && !ft.IsPrimitive && !ft.IsEnum && ft.IsDefined(typeof(SerializableAttribute), false))
                {
                    Fill(value, depth + 1);
                    f.SetValue(obj, value);
                }
            }
        }

        /// <summary>Copies a field value for a clone: objects remapped, collections and serializable values copied.</summary>
        internal static object CloneValue(object value, Dictionary<Object, Object> remap, int depth = 0)
        {
            if (value == null) return null;
            if (value is Object o) return remap.TryGetValue(o, out var r) ? r : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate) return value;
            if (depth > 10) return value;
            if (value is UnityEventBase e) return e.CloneFor(remap);
            if (value is Array arr)
            {
                var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CloneValue(arr.GetValue(i), remap, depth + 1), i);
                return copy;
            }
            if (IsList(t))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)value) copy.Add(CloneValue(item, remap, depth + 1));
                return copy;
            }
            if (t.IsValueType)
            {
                object boxed = value;
                foreach (var f in Fields(t))
                    if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum) f.SetValue(boxed, CloneValue(f.GetValue(boxed), remap, depth + 1));
                return boxed;
            }
            if (IsSerializableClass(t))
            {
                object copy = Activator.CreateInstance(t, true);
                CopyFields(value, copy, remap, depth + 1);
                return copy;
            }
            // A field holding a class not marked [Serializable] comes back as the same reference
            // here, so original and clone share one object; Unity does not serialize such a field,
            // and the clone keeps whatever its own initializer set.
            return value;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> remap, int depth = 0)
        {
            foreach (var f in Fields(src.GetType()))
                f.SetValue(dst, CloneValue(f.GetValue(src), remap, depth));
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Time.RequireMainThread("Instantiate");
            switch (original)
            {
                case GameObject g:
                    return CloneGameObject(g, parent, position, rotation);
                case Component c:
                {
                    var root = CloneGameObject(c.gameObject, parent, position, rotation);
                    int index = c.gameObject.components.IndexOf(c);
                    return root.components[index];
                }
                case ScriptableObject so:
                {
                    var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                    Serializer.CopyFields(so, copy, new Dictionary<Object, Object>());
                    copy.name = so.name + "(Clone)";
                    return copy;
                }
                default:
                    // Other Object types throw in this stub, unlike Unity, which can also clone
                    // assets such as a Material or a Mesh.
                    throw new NotSupportedException("Instantiate of " + original.GetType().Name);
            }
        }

        static GameObject CloneGameObject(GameObject src, Transform parent, Vector3? position, Quaternion? rotation)
        {
            bool wake = !Engine.Suppressed;
            var remap = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            GameObject root;
            using (Engine.Suppress())
            {
                root = CloneTree(src, remap, pairs);
                foreach (var (from, to) in pairs) Serializer.CopyFields(from, to, remap);
                root.name = src.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, false);
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
            }
            if (wake && root.activeInHierarchy && !root.IsDormant) Engine.Activate(root);
            return root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> remap, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            dst.active = src.active;
            remap[src] = dst;
            remap[src.transform] = dst.transform;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.Attach(copy);
                remap[c] = copy;
                pairs.Add((c, copy));
                Engine.ComponentAdded(copy);
            }
            foreach (var child in src.transform.children)
            {
                var childCopy = CloneTree(child.go, remap, pairs);
                childCopy.transform.parentTransform = dst.transform;
                dst.transform.children.Add(childCopy.transform);
            }
            return dst;
        }
    }
}

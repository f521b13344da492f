// Stand-in for the Unity engine: Object (names, ids, "fake null" after destruction, Destroy, Instantiate, FindObjectOfType).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int id = --nextId;
        string objName = "";
        internal bool destroyed;

        public string name
        {
            get => this is Component c && c.gameObject is not null ? c.gameObject.objName : objName;
            set { if (this is Component c && c.gameObject is not null) c.gameObject.objName = value; else objName = value; }
        }

        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool Alive(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            if (a is null || b is null) return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (Alive(obj)) EngineHost.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!Alive(obj)) return;
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Transform) Console.Error.WriteLine("Destroying the Transform component is not permitted; destroy the GameObject instead.");
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in EngineHost.AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                // Only components are collected in this stub, so asking for GameObject finds
                // nothing, whereas Unity's FindObjectsOfType(typeof(GameObject)) returns the
                // active GameObjects.
                foreach (var c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }

        // Unity's Instantiate(Object): a GameObject (or a component's GameObject) is deep-copied with its whole
        // hierarchy; other objects (materials, fonts) are copied field by field.
        public static Object Instantiate(Object original)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Component comp)
            {
                var goCopy = (GameObject)Instantiate(comp.gameObject);
                int index = comp.gameObject.components.IndexOf(comp);
                return goCopy.components[index];
            }
            if (original is GameObject source) return GameObjectCloner.Clone(source);
            var copy = (Object)original.MemberwiseClone();
            copy.id = --nextId;
            copy.objName = original.objName + "(Clone)";
            return copy;
        }
    }

    public class ScriptableObject : Object { }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    // Deep copy of a GameObject hierarchy: engine components copy all their state; script fields follow Unity's
    // serialization (public or [SerializeField], serializable types), references into the copied hierarchy are remapped.
    static class GameObjectCloner
    {
        internal static IEnumerable<FieldInfo> AllFields(Type t)
        {
            for (; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static readonly HashSet<Type> CoreTypes = new HashSet<Type> { typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        internal static GameObject Clone(GameObject source)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            var root = CopyTree(source, null, map, pairs);
            root.name = source.name + "(Clone)";
            root.transform.position = source.transform.position;
            root.transform.rotation = source.transform.rotation;
            foreach (var (from, to) in pairs)
                foreach (var f in AllFields(from.GetType()))
                {
                    if (CoreTypes.Contains(f.DeclaringType) || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    bool engine = f.DeclaringType.Assembly == typeof(Object).Assembly;
                    if (!engine && !Serialized(f)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, engine));
                }
            root.RunActivation(true);
            return root;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name) { layer = src.layer };
            go.SetActiveSilently(src.activeSelf);
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent != null) go.transform.AttachTo(parent);
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var copy = go.CreateComponent(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledSilently(b.enabled);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in src.transform.children.ToArray())
                CopyTree(child.gameObject, go.transform, map, pairs);
            return go;
        }

        static bool Serialized(FieldInfo f) =>
            (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && SerializableType(f.FieldType);

        static bool SerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true;
            return (t.IsClass || t.IsValueType) && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && t != typeof(object);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, bool engine)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                {
                    var copy = (Array)a.Clone();
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map, engine), i);
                    return copy;
                }
                case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                {
                    var copy = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in list) copy.Add(CopyValue(item, map, engine));
                    return copy;
                }
            }
            var type = v.GetType();
            if (engine || type.IsPrimitive || type.IsEnum || type.Assembly == typeof(Object).Assembly) return v;
            // a [Serializable] class or struct of the scripts: copied by value
            var clone = Activator.CreateInstance(type, true);
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsInitOnly && Serialized(f)) f.SetValue(clone, CopyValue(f.GetValue(v), map, false));
            return clone;
        }
    }
}

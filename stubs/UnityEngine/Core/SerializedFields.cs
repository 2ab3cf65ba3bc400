// Part of the engine stand-in: stands in for the serialized scene data that the engine would load.
// New components get Unity's defaults for their serialized fields and blank placeholders for the
// references a scene would have wired; Instantiate copies serialized state and remaps references
// inside the cloned tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        private static readonly Type[] CoreTypes = { typeof(Object), typeof(GameObject), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject) };
        private static readonly Dictionary<Type, FieldInfo[]> Cache = new();

        internal static Component Attach(GameObject owner, Type type, bool fill)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.Owner = owner;
            owner.Components.Add(component);
            FrameLoop.Register(component);
            if (fill)
            {
                Fill(component, owner, 0);
                if (owner.activeInHierarchy)
                {
                    FrameLoop.Activate(component);
                }
            }
            return component;
        }

        internal static FieldInfo[] Fields(Type type)
        {
            if (Cache.TryGetValue(type, out var cached))
            {
                return cached;
            }
            var result = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && !CoreTypes.Contains(t); t = t.BaseType)
            {
                var engine = t.Assembly == EngineAssembly;
                result.AddRange(t.GetFields(InstanceFields).Where(f => !f.IsInitOnly && !f.IsNotSerialized
                    && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                    && (engine || f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(SerializeReference)))));
            }
            return Cache[type] = result.ToArray();
        }

        internal static void Fill(object target, GameObject owner, int depth)
        {
            // Nesting stops past depth 4 here, well short of Unity's serialization depth limit of
            // 10.
            if (target.GetType().Assembly == EngineAssembly || depth > 4)
            {
                return;
            }
            foreach (var field in Fields(target.GetType()))
            {
                if (field.DeclaringType.Assembly == EngineAssembly)
                {
                    continue;
                }
                var current = field.GetValue(target);
                if (current != null && !(current is Object o && !o))
                {
                    continue;
                }
                var value = Default(field.FieldType, field.Name, owner, depth);
                if (value != null)
                {
                    field.SetValue(target, value);
                }
            }
        }

        private static object Default(Type type, string name, GameObject owner, int depth)
        {
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (type.IsAbstract || type.IsInterface || type.IsValueType || type.ContainsGenericParameters)
            {
                return null;
            }
            // Unity leaves an unassigned GameObject or Component field null, but here it gets a
            // new child object, with the component added, as a placeholder for the scene wiring.
            if (typeof(GameObject) == type)
            {
                return Placeholder(owner, name).gameObject;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (IsSceneSingleton(type))
                {
                    var existing = Object.FindObjects(type, true).FirstOrDefault();
                    if (existing != null)
                    {
                        return existing;
                    }
                }
                var child = Placeholder(owner, name);
                return child.gameObject.AddComponent(type);
            }
            // Unity would leave a ScriptableObject field null, but here it gets the first loaded
            // asset of that type or a new one named after the field.
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return Object.FindObjects(type, true).FirstOrDefault() ?? ScriptableObject.CreateInstance(type).Also(it => it.name = name);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return type.GetConstructor(Type.EmptyTypes) != null ? ((Object)Activator.CreateInstance(type)).Also(it => it.name = name) : null;
            }
            if (type.IsDefined(typeof(SerializableAttribute)) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var value = Activator.CreateInstance(type, true);
                Fill(value, owner, depth + 1);
                return value;
            }
            return null;
        }

        // Only the game's scene singletons (SceneSingleton<T>, Singleton<T>) are one object per scene.
        private static bool IsSceneSingleton(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && (t.Name == "SceneSingleton`1" || t.Name == "Singleton`1"))
                {
                    return true;
                }
            }
            return false;
        }

        private static Transform Placeholder(GameObject owner, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(owner?.transform, false);
            return child.transform;
        }

        private static T Also<T>(this T value, Action<T> action)
        {
            action(value);
            return value;
        }

        internal static void Copy(object source, object target, IDictionary<Object, Object> map)
        {
            foreach (var field in Fields(source.GetType()))
            {
                field.SetValue(target, CopyValue(field.GetValue(source), map));
            }
        }

        private static object CopyValue(object value, IDictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string:
                    return value;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++)
                    {
                        copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return copy;
            }
            var type = value.GetType();
            if (type.IsValueType)
            {
                return value;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    list.Add(CopyValue(item, map));
                }
                return list;
            }
            // Each occurrence is cloned separately, so an instance shared by two
            // [SerializeReference] fields becomes two copies, whereas Unity keeps the shared
            // reference within one object.
            if ((type.IsDefined(typeof(SerializableAttribute)) || type.Assembly == EngineAssembly)
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var clone = Activator.CreateInstance(type, true);
                Copy(value, clone, map);
                return clone;
            }
            return value;
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            switch (original)
            {
                case GameObject go:
                    return CloneTree(go, parent, worldPositionStays);
                case Component component:
                    var root = CloneTree(component.gameObject, parent, worldPositionStays, out var map);
                    return map[component];
                case ScriptableObject asset:
                    // Passing false skips Awake and OnEnable on the copy, which Unity calls when
                    // it instantiates a ScriptableObject.
                    var copy = ScriptableObject.CreateInstance(asset.GetType(), false);
                    copy.name = asset.name + "(Clone)";
                    SerializedFields.Copy(asset, copy, new Dictionary<Object, Object> { [asset] = copy });
                    return copy;
                default:
                    var plain = (Object)Activator.CreateInstance(original.GetType(), true);
                    SerializedFields.Copy(original, plain, new Dictionary<Object, Object>());
                    plain.name = original.name + "(Clone)";
                    return plain;
            }
        }

        private static GameObject CloneTree(GameObject original, Transform parent, bool worldPositionStays)
        {
            return CloneTree(original, parent, worldPositionStays, out _);
        }

        private static GameObject CloneTree(GameObject original, Transform parent, bool worldPositionStays, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            var clone = CreateShells(original, map);
            clone.name = original.name + "(Clone)";
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component source)
                {
                    SerializedFields.Copy(source, pair.Value, map);
                }
            }
            var position = original.transform.position;
            var rotation = original.transform.rotation;
            clone.transform.SetParent(parent, false);
            if (worldPositionStays || parent == null)
            {
                clone.transform.position = position;
                clone.transform.rotation = rotation;
            }
            clone.SetActive(original.activeSelf);
            return clone;
        }

        private static GameObject CreateShells(GameObject original, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(original.name, false)
            {
                tag = original.tag,
                layer = original.layer
            };
            clone.SetActiveSilently(false);
            map[original] = clone;
            foreach (var component in original.Components.Where(c => !c.IsDestroyed))
            {
                var copy = SerializedFields.Attach(clone, component.GetType(), false);
                if (copy is Transform transform)
                {
                    clone.SetTransform(transform);
                    var source = (Transform)component;
                    transform.localPosition = source.localPosition;
                    transform.localRotation = source.localRotation;
                    transform.localScale = source.localScale;
                }
                if (copy is Behaviour behaviour)
                {
                    behaviour.SetEnabledSilently(((Behaviour)component).enabled);
                }
                map[component] = copy;
            }
            foreach (var child in original.transform.Children.ToArray())
            {
                var childClone = CreateShells(child.gameObject, map);
                childClone.transform.SetParent(clone.transform, false);
                childClone.SetActiveSilently(child.gameObject.activeSelf);
            }
            return clone;
        }
    }
}

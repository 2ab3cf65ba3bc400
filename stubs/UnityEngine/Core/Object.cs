// Stand-in for UnityEngine.Object (plain stand-in of the engine's object model: instance ids, names,
// destroyed objects that compare equal to null, instantiate, destroy and find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId;

        private readonly int instanceId = ++nextInstanceId;
        private string objectName;

        internal bool IsDestroyed { get; set; }

        public virtual string name
        {
            // An object with no name set reports its type name here, whereas in Unity an unnamed
            // object, such as a new ScriptableObject instance, has an empty name.
            get => objectName ?? GetType().Name;
            set => objectName = value;
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => instanceId;

        /// <summary>
        /// Unity's ToString puts the full type name with its namespace in the brackets, such as
        /// UnityEngine.GameObject, while this one uses the short type name.
        /// </summary>
        public override string ToString() => $"{name} ({GetType().Name})";

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);

        public override int GetHashCode() => instanceId;

        private static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.IsDestroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (ReferenceEquals(a, null))
            {
                return !Alive(b);
            }
            if (ReferenceEquals(b, null))
            {
                return !Alive(a);
            }
            return false;
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => Alive(o);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Cloner.Clone(original, parent, instantiateInWorldSpace);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var clone = (T)Cloner.Clone(original, parent, true);
            var transform = clone is GameObject go ? go.transform : (clone as Component)?.transform;
            if (transform != null)
            {
                transform.SetPositionAndRotation(position, rotation);
            }
            return clone;
        }

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false);

        public static void Destroy(Object obj) => FrameLoop.Destroy(obj, 0f);

        public static void Destroy(Object obj, float delay) => FrameLoop.Destroy(obj, delay);

        public static void DestroyImmediate(Object obj) => FrameLoop.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // Any child is accepted here and its root is marked, whereas Unity applies
                // DontDestroyOnLoad only to root objects and logs a warning for a child.
                go.transform.root.gameObject.DontDestroy = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>(false).FirstOrDefault();

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();

        public static T FindFirstObjectByType<T>() where T : Object => FindObjectOfType<T>();

        public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            return FindObjects(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type) => FindObjects(type, false).ToArray();

        /// <summary>
        /// The sort mode is ignored here, whereas Unity sorts the result by instance id when given
        /// InstanceID.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => FindObjectsOfType<T>(false);

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var go in GameObject.All.ToArray())
            {
                if (go.IsDestroyed || !includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (var component in go.Components)
                {
                    if (type.IsInstanceOfType(component) && !component.IsDestroyed)
                    {
                        yield return component;
                    }
                }
            }
            foreach (var asset in ScriptableObject.All)
            {
                if (type.IsInstanceOfType(asset) && !asset.IsDestroyed)
                {
                    yield return asset;
                }
            }
        }
    }

    public enum FindObjectsSortMode
    {
        None,
        InstanceID
    }

    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }
}

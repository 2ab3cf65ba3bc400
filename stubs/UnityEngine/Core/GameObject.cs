// Stand-in for UnityEngine.GameObject (plain stand-in: active state, tag, layer, components and the
// activation messages that the frame loop sends).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new();

        internal readonly List<Component> Components = new();
        private bool active = true;
        private Transform ownTransform;

        internal bool DontDestroy { get; set; }
        internal Scene OwnerScene { get; set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            OwnerScene = SceneManager.GetActiveScene();
            All.Add(this);
            if (withTransform)
            {
                ownTransform = (Transform)SerializedFields.Attach(this, typeof(Transform), false);
            }
        }

        public Transform transform => ownTransform;

        public GameObject gameObject => this;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !IsDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws a UnityException when
        /// the tag is not defined in the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is stored here, whereas Unity accepts only layers 0 to 31 and logs an error for
        /// anything else.
        /// </summary>
        public int layer { get; set; }

        public bool isStatic { get; set; }

        public Scene scene => transform.root.gameObject.OwnerScene;

        public bool CompareTag(string value) => tag == value;

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            var before = FrameLoop.ActiveStates(this);
            active = value;
            FrameLoop.ActivationChanged(before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type) && ownTransform != null)
            {
                if (type.IsInstanceOfType(ownTransform))
                {
                    return ownTransform;
                }
                var replacement = (Transform)SerializedFields.Attach(this, type, false);
                replacement.TakeOver(ownTransform);
                Components.Remove(ownTransform);
                Components.Remove(replacement);
                Components.Insert(0, replacement);
                ownTransform = replacement;
                return replacement;
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var required in require.Types)
                {
                    if (required != null && GetComponent(required) == null && !required.IsAbstract)
                    {
                        AddComponent(required);
                    }
                }
            }
            return SerializedFields.Attach(this, type, true);
        }

        internal void SetTransform(Transform value) => ownTransform = value;

        internal void SetActiveSilently(bool value) => active = value;

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.IsDestroyed);

        public Component GetComponent(string type) => Components.FirstOrDefault(c => c.GetType().Name == type && !c.IsDestroyed);

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null && (component as Object) != null;
        }

        public T[] GetComponents<T>() => Components.Where(c => c is T && !c.IsDestroyed).Cast<T>().ToArray();

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            return Descendants(includeInactive).Select(go => go.GetComponent(type)).FirstOrDefault(c => c != null);
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Descendants(includeInactive).SelectMany(go => go.GetComponents<T>()).ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            for (var t = transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    result.AddRange(t.gameObject.GetComponents<T>());
                }
            }
            return result.ToArray();
        }

        internal IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                yield break;
            }
            yield return this;
            foreach (var child in transform.Children.ToArray())
            {
                foreach (var go in child.gameObject.Descendants(includeInactive))
                {
                    yield return go;
                }
            }
        }

        /// <summary>
        /// The options argument is ignored, so a missing receiver passes silently; with
        /// RequireReceiver, Unity logs an error when no component has the method.
        /// </summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var component in Components.OfType<MonoBehaviour>().ToArray())
            {
                FrameLoop.CallMessage(component, methodName, value);
            }
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.Trim('/').Split('/');
                return All.Where(go => go.activeInHierarchy && go.transform.parent == null && go.name == parts[0])
                    .Select(go => go.transform.Find(string.Join("/", parts.Skip(1))))
                    .FirstOrDefault(t => t != null)?.gameObject;
            }
            return All.FirstOrDefault(go => go.activeInHierarchy && go.name == name);
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        /// <summary>
        /// An undefined tag gives an empty array here, and null from FindGameObjectWithTag, unlike
        /// Unity, which throws a UnityException for a tag that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => All.Where(go => go.activeInHierarchy && go.tag == tag).ToArray();

        /// <summary>
        /// Only a named object with a Transform is made here, whereas Unity's primitive also gets a
        /// MeshFilter, a MeshRenderer and a matching collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString());
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public enum PrimitiveType
    {
        Sphere,
        Capsule,
        Cylinder,
        Cube,
        Plane,
        Quad
    }
}

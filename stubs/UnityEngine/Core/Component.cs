// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (plain stand-in: lookups go to the
// GameObject; coroutines and Invoke run on the frame loop).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject Owner { get; set; }
        internal bool Awoken { get; set; }

        /// <summary>
        /// No destroyed check is made here, unlike Unity, where reading gameObject or transform
        /// from a destroyed component throws MissingReferenceException.
        /// </summary>
        public GameObject gameObject => Owner;

        public Transform transform => Owner?.transform;

        public override string name
        {
            get => Owner != null ? Owner.name : base.name;
            set
            {
                if (Owner != null)
                {
                    Owner.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public string tag
        {
            get => Owner.tag;
            set => Owner.tag = value;
        }

        public bool CompareTag(string value) => Owner.CompareTag(value);

        public T GetComponent<T>() => Owner.GetComponent<T>();

        public Component GetComponent(Type type) => Owner.GetComponent(type);

        public bool TryGetComponent<T>(out T component) => Owner.TryGetComponent(out component);

        public T[] GetComponents<T>() => Owner.GetComponents<T>();

        public void GetComponents<T>(List<T> results) => Owner.GetComponents(results);

        public T GetComponentInChildren<T>() => Owner.GetComponentInChildren<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => Owner.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>() => Owner.GetComponentsInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => Owner.GetComponentsInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => Owner.GetComponentsInChildren(includeInactive, results);

        public T GetComponentInParent<T>() => Owner.GetComponentInParent<T>();

        public T GetComponentInParent<T>(bool includeInactive) => Owner.GetComponentInParent<T>(includeInactive);

        public T[] GetComponentsInParent<T>(bool includeInactive = false) => Owner.GetComponentsInParent<T>(includeInactive);

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Owner.SendMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                FrameLoop.EnabledChanged(this);
            }
        }

        internal void SetEnabledSilently(bool value) => isEnabled = value;

        public bool isActiveAndEnabled => isEnabled && !IsDestroyed && Owner != null && Owner.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine) => FrameLoop.StartCoroutine(this, routine);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)FrameLoop.CallMessage(this, methodName, null));

        public void StopCoroutine(Coroutine routine) => FrameLoop.StopCoroutine(this, routine);

        public void StopCoroutine(IEnumerator routine) => FrameLoop.StopCoroutine(this, routine);

        public void StopAllCoroutines() => FrameLoop.StopAllCoroutines(this);

        public void Invoke(string methodName, float time) => FrameLoop.Invoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => FrameLoop.Invoke(this, methodName, time, repeatRate);

        public void CancelInvoke() => FrameLoop.CancelInvoke(this, null);

        public void CancelInvoke(string methodName) => FrameLoop.CancelInvoke(this, methodName);

        public bool IsInvoking(string methodName) => FrameLoop.IsInvoking(this, methodName);

        public bool IsInvoking() => FrameLoop.IsInvoking(this, null);

        public static void print(object message) => Debug.Log(message);
    }
}

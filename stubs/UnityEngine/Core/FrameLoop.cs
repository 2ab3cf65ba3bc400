// Part of the engine stand-in: the frame loop that the host drives. It sends the engine's messages
// (Awake, OnEnable, Start, FixedUpdate once a frame, Update, LateUpdate, OnDisable, OnDestroy), runs
// coroutines, Invoke and deferred destroys, and drains the single-threaded SynchronizationContext that
// `await` resumes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class FrameLoop
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly List<Component> Components = new();
        private static readonly HashSet<Component> Started = new();
        private static readonly List<Behaviour> PendingStart = new();
        private static readonly List<Coroutine> Coroutines = new();
        private static readonly List<InvokeEntry> Invokes = new();
        private static readonly List<(Object target, float time)> Destroys = new();
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new();
        private static LoopContext context;

        public static event Action FrameEnded;

        /// <summary>
        /// The loop's SynchronizationContext: work posted to it runs when a frame drains it. The host
        /// makes it current while game code runs, so `await` resumes on the loop.
        /// </summary>
        public static SynchronizationContext Context => context ??= new LoopContext();

        /// <summary>
        /// Destroys every object and clears the clock, for a fresh start in the same process.
        /// </summary>
        public static void Reset()
        {
            foreach (var go in GameObject.All.ToArray())
            {
                DestroyNow(go);
            }
            foreach (var asset in ScriptableObject.All.ToArray())
            {
                DestroyNow(asset);
            }
            GameObject.All.Clear();
            Components.Clear();
            Started.Clear();
            PendingStart.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Destroys.Clear();
            Time.Reset();
            // Pending continuations still run (against destroyed objects they fail and are logged),
            // so what they hold, such as an async lock, is released for the next start; work that
            // the old start posts later goes to its own context and is not run.
            context?.Drain();
            context = new LoopContext();
        }

        /// <summary>
        /// Runs one frame that advances the clock by the given seconds.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            RunPendingStarts();
            context?.Drain();
            foreach (var message in new[] { "FixedUpdate", "Update" })
            {
                foreach (var component in Components.ToArray())
                {
                    if (Started.Contains(component) && component is Behaviour { isActiveAndEnabled: true })
                    {
                        CallMessage(component, message, null);
                    }
                }
            }
            context?.Drain();
            RunInvokes();
            RunCoroutines(false);
            foreach (var component in Components.ToArray())
            {
                if (Started.Contains(component) && component is Behaviour { isActiveAndEnabled: true })
                {
                    CallMessage(component, "LateUpdate", null);
                }
            }
            // WaitForEndOfFrame coroutines resume here, right after LateUpdate, with no rendering
            // step in between. Unity resumes them only after every camera and GUI has rendered.
            RunCoroutines(true);
            RunDestroys();
            context?.Drain();
            FrameEnded?.Invoke();
        }

        internal static void Register(Component component)
        {
            Components.Add(component);
        }

        internal static List<(GameObject go, bool active)> ActiveStates(GameObject root)
        {
            return root.Descendants(true).Select(go => (go, go.activeInHierarchy)).ToList();
        }

        internal static void ActivationChanged(List<(GameObject go, bool active)> before)
        {
            foreach (var (go, wasActive) in before)
            {
                var active = go.activeInHierarchy;
                if (active == wasActive || go.IsDestroyed)
                {
                    continue;
                }
                foreach (var component in go.Components.ToArray())
                {
                    if (active)
                    {
                        Activate(component);
                    }
                    else
                    {
                        Deactivate(component);
                    }
                }
            }
        }

        internal static void Activate(Component component)
        {
            if (component.IsDestroyed)
            {
                return;
            }
            if (!component.Awoken)
            {
                component.Awoken = true;
                CallMessage(component, "Awake", null);
            }
            if (component is Behaviour { enabled: true } behaviour && !component.IsDestroyed && component.gameObject.activeInHierarchy)
            {
                CallMessage(behaviour, "OnEnable", null);
                if (!Started.Contains(behaviour) && !PendingStart.Contains(behaviour))
                {
                    PendingStart.Add(behaviour);
                }
            }
        }

        private static void Deactivate(Component component)
        {
            if (component is Behaviour { enabled: true, Awoken: true } behaviour)
            {
                CallMessage(behaviour, "OnDisable", null);
            }
            if (component is MonoBehaviour mono)
            {
                StopAllCoroutines(mono);
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (behaviour.Owner == null || !behaviour.Owner.activeInHierarchy || !behaviour.Awoken)
            {
                return;
            }
            if (behaviour.enabled)
            {
                Activate(behaviour);
            }
            else
            {
                CallMessage(behaviour, "OnDisable", null);
            }
        }

        private static void RunPendingStarts()
        {
            while (PendingStart.Count > 0)
            {
                var behaviour = PendingStart[0];
                PendingStart.RemoveAt(0);
                if (!behaviour.isActiveAndEnabled || !Started.Add(behaviour))
                {
                    continue;
                }
                var result = CallMessage(behaviour, "Start", null);
                if (result is IEnumerator routine && behaviour is MonoBehaviour mono)
                {
                    StartCoroutine(mono, routine);
                }
            }
        }

        /// <summary>
        /// Calls a message method by name, private and inherited ones too; an exception is logged as
        /// the engine logs it, and the loop goes on.
        /// </summary>
        public static object CallMessage(object target, string name, object argument)
        {
            var method = FindMessage(target.GetType(), name);
            if (method == null)
            {
                return null;
            }
            try
            {
                var parameters = method.GetParameters();
                return method.Invoke(target, parameters.Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        private static MethodInfo FindMessage(Type type, string name)
        {
            if (Messages.TryGetValue((type, name), out var cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject) && found == null; t = t.BaseType)
            {
                found = t.GetMethods(AnyInstance).FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract);
            }
            return Messages[(type, name)] = found;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(owner, routine);
            Coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine coroutine)
        {
            if (coroutine != null && coroutine.Owner == owner)
            {
                coroutine.Finish();
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var coroutine in Coroutines.Where(c => c.Owner == owner && c.Root == routine).ToArray())
            {
                coroutine.Finish();
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var coroutine in Coroutines.Where(c => c.Owner == owner).ToArray())
            {
                coroutine.Finish();
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var coroutine in Coroutines.ToArray())
            {
                if (!coroutine.Done && coroutine.IsReady(endOfFrame))
                {
                    Advance(coroutine);
                }
            }
            Coroutines.RemoveAll(c => c.Done);
        }

        private static void Advance(Coroutine coroutine)
        {
            coroutine.Resumed();
            while (!coroutine.Done)
            {
                var top = coroutine.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    coroutine.Finish();
                    return;
                }
                if (!moved)
                {
                    coroutine.Stack.Pop();
                    if (coroutine.Stack.Count == 0)
                    {
                        coroutine.Finish();
                    }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    coroutine.Stack.Push(nested);
                    continue;
                }
                coroutine.Wait(current);
                return;
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeatRate)
        {
            Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = Time.time + time, Repeat = repeatRate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            Invokes.RemoveAll(i => i.Owner == owner && (method == null || i.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return Invokes.Any(i => i.Owner == owner && (method == null || i.Method == method));
        }

        private static void RunInvokes()
        {
            foreach (var entry in Invokes.ToArray())
            {
                if (entry.Time > Time.time || !Invokes.Contains(entry))
                {
                    continue;
                }
                if (!entry.Owner)
                {
                    Invokes.Remove(entry);
                    continue;
                }
                if (entry.Repeat > 0f)
                {
                    entry.Time += entry.Repeat;
                }
                else
                {
                    Invokes.Remove(entry);
                }
                if (entry.Owner.gameObject.activeInHierarchy)
                {
                    CallMessage(entry.Owner, entry.Method, null);
                }
            }
        }

        internal static void Destroy(Object target, float delay)
        {
            if (target)
            {
                Destroys.Add((target, Time.time + delay));
            }
        }

        private static void RunDestroys()
        {
            foreach (var entry in Destroys.ToArray())
            {
                if (entry.time <= Time.time)
                {
                    Destroys.Remove(entry);
                    DestroyNow(entry.target);
                }
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (!target)
            {
                return;
            }
            switch (target)
            {
                case GameObject go:
                    var tree = go.Descendants(true).ToList();
                    var before = ActiveStates(go);
                    go.SetActiveSilently(false);
                    ActivationChanged(before);
                    foreach (var node in tree)
                    {
                        foreach (var component in node.Components.ToArray())
                        {
                            DestroyComponent(component);
                        }
                        node.IsDestroyed = true;
                        GameObject.All.Remove(node);
                    }
                    go.transform?.SetParentSilently(null);
                    break;
                case Component component:
                    if (component is Transform transform)
                    {
                        DestroyNow(transform.gameObject);
                        return;
                    }
                    if (component.gameObject.activeInHierarchy)
                    {
                        Deactivate(component);
                    }
                    DestroyComponent(component);
                    component.gameObject.Components.Remove(component);
                    break;
                case ScriptableObject asset:
                    CallMessage(asset, "OnDisable", null);
                    CallMessage(asset, "OnDestroy", null);
                    asset.IsDestroyed = true;
                    ScriptableObject.All.Remove(asset);
                    break;
                default:
                    target.IsDestroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component component)
        {
            if (component.Awoken && !component.IsDestroyed)
            {
                CallMessage(component, "OnDestroy", null);
            }
            component.IsDestroyed = true;
            Components.Remove(component);
            Started.Remove(component);
            if (component is MonoBehaviour mono)
            {
                StopAllCoroutines(mono);
                Invokes.RemoveAll(i => i.Owner == mono);
            }
        }

        private class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Repeat;
        }

        /// <summary>
        /// The loop thread's SynchronizationContext: posted work runs when the loop drains it.
        /// </summary>
        private sealed class LoopContext : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback callback, object state)> queue = new();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue)
                {
                    queue.Enqueue((d, state));
                }
            }

            /// <summary>
            /// The callback always runs inline on the calling thread. When Unity's
            /// UnitySynchronizationContext is called from another thread, it instead queues the
            /// work for the main thread and waits for it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);

            public override SynchronizationContext CreateCopy() => this;

            /// <summary>
            /// Runs the posted work with this context current, so what it awaits comes back here.
            /// </summary>
            public void Drain()
            {
                var previous = Current;
                SetSynchronizationContext(this);
                try
                {
                    for (var i = 0; i < 100000; i++)
                    {
                        (SendOrPostCallback callback, object state) item;
                        lock (queue)
                        {
                            if (queue.Count == 0)
                            {
                                return;
                            }
                            item = queue.Dequeue();
                        }
                        try
                        {
                            item.callback(item.state);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
                finally
                {
                    SetSynchronizationContext(previous);
                }
            }
        }
    }
}

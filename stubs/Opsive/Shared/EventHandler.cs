// Opsive.Shared.Events.EventHandler stand-in — working replacement: events by object and name, 0–5 arguments.
using System;
using System.Collections.Generic;

namespace Opsive.Shared.Events
{
    public static class EventHandler
    {
        private static readonly object Global = new object();
        private static readonly Dictionary<object, Dictionary<string, List<Delegate>>> events = new Dictionary<object, Dictionary<string, List<Delegate>>>();

        private static void Register(object obj, string name, Delegate handler)
        {
            if (handler == null)
            {
                return;
            }
            obj ??= Global;
            if (!events.TryGetValue(obj, out var byName))
            {
                events[obj] = byName = new Dictionary<string, List<Delegate>>();
            }
            if (!byName.TryGetValue(name, out var list))
            {
                byName[name] = list = new List<Delegate>();
            }
            list.Add(handler);
        }

        private static void Unregister(object obj, string name, Delegate handler)
        {
            obj ??= Global;
            if (events.TryGetValue(obj, out var byName) && byName.TryGetValue(name, out var list))
            {
                list.Remove(handler);
                if (list.Count == 0)
                {
                    byName.Remove(name);
                    if (byName.Count == 0)
                    {
                        events.Remove(obj);
                    }
                }
            }
        }

        private static IEnumerable<T> Handlers<T>(object obj, string name) where T : Delegate
        {
            obj ??= Global;
            if (!events.TryGetValue(obj, out var byName) || !byName.TryGetValue(name, out var list))
            {
                yield break;
            }
            // A copy, so a handler may register or unregister while the event runs.
            foreach (var handler in list.ToArray())
            {
                if (handler is T typed)
                {
                    yield return typed;
                }
            }
        }

        public static void ClearTable()
        {
            events.Clear();
        }

        public static void RegisterEvent(object obj, string name, Action handler) => Register(obj, name, handler);
        public static void RegisterEvent<T1>(object obj, string name, Action<T1> handler) => Register(obj, name, handler);
        public static void RegisterEvent<T1, T2>(object obj, string name, Action<T1, T2> handler) => Register(obj, name, handler);
        public static void RegisterEvent<T1, T2, T3>(object obj, string name, Action<T1, T2, T3> handler) => Register(obj, name, handler);
        public static void RegisterEvent<T1, T2, T3, T4>(object obj, string name, Action<T1, T2, T3, T4> handler) => Register(obj, name, handler);
        public static void RegisterEvent<T1, T2, T3, T4, T5>(object obj, string name, Action<T1, T2, T3, T4, T5> handler) => Register(obj, name, handler);

        public static void RegisterEvent(string name, Action handler) => Register(null, name, handler);
        public static void RegisterEvent<T1>(string name, Action<T1> handler) => Register(null, name, handler);
        public static void RegisterEvent<T1, T2>(string name, Action<T1, T2> handler) => Register(null, name, handler);
        public static void RegisterEvent<T1, T2, T3>(string name, Action<T1, T2, T3> handler) => Register(null, name, handler);

        public static void UnregisterEvent(object obj, string name, Action handler) => Unregister(obj, name, handler);
        public static void UnregisterEvent<T1>(object obj, string name, Action<T1> handler) => Unregister(obj, name, handler);
        public static void UnregisterEvent<T1, T2>(object obj, string name, Action<T1, T2> handler) => Unregister(obj, name, handler);
        public static void UnregisterEvent<T1, T2, T3>(object obj, string name, Action<T1, T2, T3> handler) => Unregister(obj, name, handler);
        public static void UnregisterEvent<T1, T2, T3, T4>(object obj, string name, Action<T1, T2, T3, T4> handler) => Unregister(obj, name, handler);
        public static void UnregisterEvent<T1, T2, T3, T4, T5>(object obj, string name, Action<T1, T2, T3, T4, T5> handler) => Unregister(obj, name, handler);

        public static void UnregisterEvent(string name, Action handler) => Unregister(null, name, handler);
        public static void UnregisterEvent<T1>(string name, Action<T1> handler) => Unregister(null, name, handler);
        public static void UnregisterEvent<T1, T2>(string name, Action<T1, T2> handler) => Unregister(null, name, handler);
        public static void UnregisterEvent<T1, T2, T3>(string name, Action<T1, T2, T3> handler) => Unregister(null, name, handler);

        public static void ExecuteEvent(object obj, string name)
        {
            foreach (var h in Handlers<Action>(obj, name)) h();
        }

        public static void ExecuteEvent<T1>(object obj, string name, T1 a1)
        {
            foreach (var h in Handlers<Action<T1>>(obj, name)) h(a1);
        }

        public static void ExecuteEvent<T1, T2>(object obj, string name, T1 a1, T2 a2)
        {
            foreach (var h in Handlers<Action<T1, T2>>(obj, name)) h(a1, a2);
        }

        public static void ExecuteEvent<T1, T2, T3>(object obj, string name, T1 a1, T2 a2, T3 a3)
        {
            foreach (var h in Handlers<Action<T1, T2, T3>>(obj, name)) h(a1, a2, a3);
        }

        public static void ExecuteEvent<T1, T2, T3, T4>(object obj, string name, T1 a1, T2 a2, T3 a3, T4 a4)
        {
            foreach (var h in Handlers<Action<T1, T2, T3, T4>>(obj, name)) h(a1, a2, a3, a4);
        }

        public static void ExecuteEvent<T1, T2, T3, T4, T5>(object obj, string name, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5)
        {
            foreach (var h in Handlers<Action<T1, T2, T3, T4, T5>>(obj, name)) h(a1, a2, a3, a4, a5);
        }

        public static void ExecuteEvent(string name) => ExecuteEvent((object)null, name);
        public static void ExecuteEvent<T1>(string name, T1 a1) => ExecuteEvent<T1>((object)null, name, a1);
        public static void ExecuteEvent<T1, T2>(string name, T1 a1, T2 a2) => ExecuteEvent<T1, T2>((object)null, name, a1, a2);
        public static void ExecuteEvent<T1, T2, T3>(string name, T1 a1, T2 a2, T3 a3) => ExecuteEvent<T1, T2, T3>((object)null, name, a1, a2, a3);
    }
}

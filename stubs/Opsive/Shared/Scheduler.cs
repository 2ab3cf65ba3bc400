// Opsive.Shared.Game scheduler stand-in — working replacement: delayed calls over the engine clock, run at frame end.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Opsive.Shared.Game
{
    public class ScheduledEventBase
    {
        internal float EndTime;
        internal Action Callback;

        public bool Active { get; internal set; } = true;
    }

    public class SchedulerBase : MonoBehaviour
    {
        private static readonly List<ScheduledEventBase> pending = new List<ScheduledEventBase>();
        private static float lastTime;

        static SchedulerBase()
        {
            FrameLoop.FrameEnded += Tick;
        }

        public static ScheduledEventBase Schedule(float delay, Action action) => Add(delay, action);

        public static ScheduledEventBase Schedule<T>(float delay, Action<T> action, T arg) => Add(delay, () => action(arg));

        public static ScheduledEventBase Schedule<T, U>(float delay, Action<T, U> action, T arg1, U arg2) => Add(delay, () => action(arg1, arg2));

        /// <summary>
        /// In this stub ScheduleFixed is the same as Schedule: it fires on the frame-end tick and
        /// measures its delay in Time.time. The Opsive scheduler runs fixed events from its
        /// fixed-update loop instead.
        /// </summary>
        public static ScheduledEventBase ScheduleFixed(float delay, Action action) => Add(delay, action);

        public static void Cancel(ScheduledEventBase scheduledEvent)
        {
            if (scheduledEvent != null)
            {
                scheduledEvent.Active = false;
                pending.Remove(scheduledEvent);
            }
        }

        private static ScheduledEventBase Add(float delay, Action action)
        {
            var scheduledEvent = new ScheduledEventBase { EndTime = Time.time + delay, Callback = action };
            pending.Add(scheduledEvent);
            return scheduledEvent;
        }

        private static void Tick()
        {
            if (Time.time < lastTime)
            {
                // The clock was reset (a fresh start): events of the old run are dropped.
                pending.Clear();
            }
            lastTime = Time.time;
            foreach (var scheduledEvent in pending.ToArray())
            {
                if (scheduledEvent.Active && scheduledEvent.EndTime <= Time.time)
                {
                    Cancel(scheduledEvent);
                    try
                    {
                        scheduledEvent.Callback();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }

    public class Scheduler : SchedulerBase
    {
    }
}

// Stand-in for the engine's coroutines and yield instructions (working replacement, run by FrameLoop).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> Stack = new();
        private object waiting;
        private float readyAt;
        private int frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Root = routine;
            Stack.Push(routine);
        }

        internal MonoBehaviour Owner { get; }
        internal IEnumerator Root { get; }
        internal bool Done { get; private set; }

        internal void Finish() => Done = true;

        internal void Resumed() => frame = Time.frameCount;

        internal void Wait(object instruction)
        {
            waiting = instruction;
            if (instruction is WaitForSeconds seconds)
            {
                readyAt = Time.time + seconds.Seconds;
            }
        }

        internal bool IsReady(bool endOfFrame)
        {
            if (waiting is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame || frame == Time.frameCount)
            {
                return false;
            }
            return waiting switch
            {
                WaitForSeconds => Time.time >= readyAt,
                CustomYieldInstruction custom => !custom.keepWaiting,
                Coroutine other => other.Done,
                AsyncOperation operation => operation.isDone,
                _ => true
            };
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Nothing in Coroutine.IsReady matches this type, so it falls to the default case. A coroutine
    /// that yields it resumes like one that yields null, after the next frame's Update. Unity
    /// instead resumes it right after FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float until;

        public WaitForSecondsRealtime(float time)
        {
            until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool done;

        public bool isDone
        {
            get => done;
            internal set
            {
                done = value;
                if (value)
                {
                    completed?.Invoke(this);
                }
            }
        }

        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        /// <summary>
        /// In this stub, a handler added after isDone has become true is never called. Unity calls
        /// such a handler at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
    }
}

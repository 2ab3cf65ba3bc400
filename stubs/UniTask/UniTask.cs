// Stand-in for Cysharp UniTask (plain stand-in: DelayFrame counts the frames of the engine stand-in's
// frame loop; the await resumes on the loop's thread).
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public readonly struct UniTask
    {
        private readonly Task task;

        private UniTask(Task task) => this.task = task;

        public TaskAwaiter GetAwaiter() => (task ?? Task.CompletedTask).GetAwaiter();

        public static UniTask DelayFrame(int delayFrameCount)
        {
            if (delayFrameCount <= 0)
            {
                return new UniTask(Task.CompletedTask);
            }
            var promise = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var frames = 0;
            System.Action onFrameEnded = null;
            onFrameEnded = () =>
            {
                if (++frames == delayFrameCount)
                {
                    FrameLoop.FrameEnded -= onFrameEnded;
                    promise.SetResult(true);
                }
            };
            FrameLoop.FrameEnded += onFrameEnded;
            return new UniTask(promise.Task);
        }
    }
}

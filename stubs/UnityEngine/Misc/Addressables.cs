// Stand-in for Addressables scene loading and UnityEngine.ResourceManagement (working replacement for
// scenes: a scene key loads through SceneManager's host-registered builders, finishing on a later
// frame; an unknown key ends as a Failed handle).
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.Exceptions;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        /// <summary>
        /// activateOnLoad and priority are ignored, so the scene always comes out active. In
        /// Unity's Addressables, false for activateOnLoad leaves the scene inactive until
        /// ActivateAsync.
        /// </summary>
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            return Run(() =>
            {
                try
                {
                    return new SceneInstance(SceneManager.Load(key?.ToString(), loadMode));
                }
                catch (ArgumentException e)
                {
                    throw new OperationException($"Failed to load scene '{key}'", e);
                }
            });
        }

        /// <summary>
        /// autoReleaseHandle is ignored, and the handle is never released. The real Addressables
        /// releases it after the unload when this is true.
        /// </summary>
        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(SceneInstance scene, bool autoReleaseHandle = true)
        {
            return Run(() =>
            {
                SceneManager.Unload(scene.Scene);
                return scene;
            });
        }

        // Reports half progress at the end of the calling frame and does the work at the end of the next.
        private static AsyncOperationHandle<T> Run<T>(Func<T> work)
        {
            var operation = new HandleOperation<T>();
            var frames = 0;
            void OnFrameEnded()
            {
                if (++frames == 1)
                {
                    operation.PercentComplete = 0.5f;
                    return;
                }
                FrameLoop.FrameEnded -= OnFrameEnded;
                try
                {
                    operation.Finish(work(), null);
                }
                catch (Exception e)
                {
                    operation.Finish(default, e is OperationException ? e : new OperationException(e.Message, e));
                }
            }
            FrameLoop.FrameEnded += OnFrameEnded;
            return new AsyncOperationHandle<T>(operation);
        }
    }
}

namespace UnityEngine.ResourceManagement.Exceptions
{
    public class OperationException : Exception
    {
        public OperationException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    internal sealed class HandleOperation<T>
    {
        internal readonly TaskCompletionSource<T> Source = new(TaskCreationOptions.RunContinuationsAsynchronously);
        internal AsyncOperationStatus Status;
        internal T Result;
        internal Exception Exception;
        internal float PercentComplete;
        internal Action<AsyncOperationHandle<T>> Completed;

        internal void Finish(T result, Exception exception)
        {
            Result = result;
            Exception = exception;
            Status = exception == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            PercentComplete = 1f;
            Completed?.Invoke(new AsyncOperationHandle<T>(this));
            Source.TrySetResult(result);
        }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        private readonly HandleOperation<TObject> operation;

        internal AsyncOperationHandle(HandleOperation<TObject> operation)
        {
            this.operation = operation;
        }

        public AsyncOperationStatus Status => operation?.Status ?? AsyncOperationStatus.None;
        public TObject Result => operation != null ? operation.Result : default;
        public bool IsDone => operation != null && operation.Status != AsyncOperationStatus.None;
        public float PercentComplete => operation?.PercentComplete ?? 0f;
        public Exception OperationException => operation?.Exception;
        public Task<TObject> Task => operation?.Source.Task;
        public object Current => null;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                if (IsDone)
                {
                    value(this);
                }
                else
                {
                    operation.Completed += value;
                }
            }
            remove => operation.Completed -= value;
        }

        public bool IsValid() => operation != null;

        public bool MoveNext() => !IsDone;

        public void Reset()
        {
        }
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        internal SceneInstance(Scene scene)
        {
            Scene = scene;
        }

        public Scene Scene { get; }

        // Scenes are built active, so activation is already done.
        public AsyncOperation ActivateAsync()
        {
            var operation = new AsyncOperation { progress = 1f };
            operation.isDone = true;
            return operation;
        }
    }
}

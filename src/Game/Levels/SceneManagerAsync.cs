/*
 * Wraps Addressables scene loading and unloading in coroutines run on the singleton instance and
 * exposes them as Tasks through promises. A static dictionary maps each scene name to its
 * SceneInstance. It records additive loads, gives RemoveScene the handle it needs to unload, and
 * is reset when a Single-mode load replaces everything. On Awake the component also
 * re-tetrahedralizes light probes when the engine asks for it and logs scene load and unload
 * events. OnDestroy removes these handlers again.
 */
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;
using Logger = ElteVan.Mimicry.Utility.Logger;
using Object = UnityEngine.Object;

namespace ElteVan.Mimicry.Game.Levels
{
    public class SceneManagerAsync : Singleton<SceneManagerAsync>
    {
        private static readonly Logger logger = Logger.Create<SceneManagerAsync>(LogLevel.Trace);
        /// <summary>
        /// Static, so it is shared by every caller and outlives any single scene. It is keyed by
        /// the scene's Addressables name.
        /// </summary>
        private static readonly Dictionary<string, SceneInstance> loadedScenes = new();

        /// <summary>
        /// The Task completes when the coroutine resolves or rejects the promise. Instance must
        /// exist, because the coroutine runs on it.
        /// </summary>
        public static Task<SceneInstance> AddScene(string sceneName)
        {
            logger.Log("AddScene", sceneName);

            var promise = new Utility.Threading.Promise<SceneInstance>();
            Instance.StartCoroutine(AddSceneRoutine(sceneName, promise));
            return promise.Task;
        }
        private static IEnumerator AddSceneRoutine(string sceneName, Utility.Threading.Promise<SceneInstance> promise)
        {
            // A name already in the dictionary is not loaded a second time.
            if (loadedScenes.ContainsKey(sceneName))
                yield break;

            // Load.
            var sceneHandle = Addressables.LoadSceneAsync(
                sceneName,
                LoadSceneMode.Additive,
                true);
            yield return sceneHandle;

            // On failure, the exception is passed into the returned Task and the name is not
            // recorded.
            if (sceneHandle.Status != AsyncOperationStatus.Succeeded)
            {
                promise.Reject(sceneHandle.OperationException);
                yield break;
            }

            // Adding the name only after success keeps the dictionary limited to scenes that
            // really loaded.
            loadedScenes.Add(sceneName, sceneHandle.Result);
            promise.Resolve(sceneHandle.Result);
        }
        
        public static Task RemoveScene(string sceneName)
        {            
            logger.Log("RemoveScene", sceneName);
            
            var promise = new Utility.Threading.Promise();
            Instance.StartCoroutine(RemoveSceneRoutine(sceneName, promise));
            return promise.Task;
        }
        private static IEnumerator RemoveSceneRoutine(string sceneName, Utility.Threading.Promise promise)
        {
            // Only scenes loaded through this class can be unloaded here, since the Addressables
            // handle comes from the dictionary.
            if (loadedScenes.TryGetValue(sceneName, out var scene) == false)
                yield break;

            // The entry is removed only after the unload operation finishes.
            yield return Addressables.UnloadSceneAsync(scene);
            loadedScenes.Remove(sceneName);
            
            promise.Resolve();
        }        
        public static Task<SceneInstance> LoadScene(string sceneName)
        {            
            logger.Log("LoadScene", sceneName);
            
            var promise = new Utility.Threading.Promise<SceneInstance>();
            Instance.StartCoroutine(LoadSceneRoutine(sceneName, promise));
            return promise.Task;
        }
        /// <summary>
        /// A Single-mode load replaces all open scenes.
        /// </summary>
        private static IEnumerator LoadSceneRoutine(string sceneName, Utility.Threading.Promise<SceneInstance> promise)
        {
            if (loadedScenes.ContainsKey(sceneName))
                yield break;

            // Load.
            var sceneHandle = Addressables.LoadSceneAsync(
                sceneName,
                LoadSceneMode.Single,
                true);
            yield return sceneHandle;

            if (sceneHandle.Status == AsyncOperationStatus.Succeeded)
            {
                // Single mode has unloaded every earlier scene, so the dictionary is emptied to
                // match before the new scene is recorded.
                loadedScenes.Clear();
                loadedScenes.Add(sceneName, sceneHandle.Result);
                promise.Resolve(sceneHandle.Result);
            }
            else
            {
                promise.Reject(sceneHandle.OperationException);
            }
        }
        
        
        /// <summary>
        /// Bridges any Addressables handle to a Task by running the wait on the given behaviour.
        /// </summary>
        private static Task<T> AwaitOperation<T>(MonoBehaviour behaviour, AsyncOperationHandle<T> handle)
        {
            var promise = new Utility.Threading.Promise<T>();
            behaviour.StartCoroutine(AwaitOperationRoutine(handle, promise));
            return promise.Task;
        }
        private static IEnumerator AwaitOperationRoutine<T>(AsyncOperationHandle<T> handle, Utility.Threading.Promise<T> promise)
        {
            yield return handle;
            if (handle.Status == AsyncOperationStatus.Succeeded)
                promise.Resolve(handle.Result);
            else
                promise.Reject(handle.OperationException);
        }
        
        public override void Awake()
        {
            base.Awake();

            // Additive scene changes can change the set of light probes. Unity then raises this
            // event, and the handler rebuilds the probe tetrahedralization asynchronously.
            LightProbes.needsRetetrahedralization += UpdateLightProbes;
            SceneManager.sceneLoaded += OnSceneLoaded;
            SceneManager.sceneUnloaded += OnSceneUnloaded;
        }

        private static void UpdateLightProbes()
        {
            LightProbes.TetrahedralizeAsync();
        }
        
        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            logger.Trace(nameof(OnSceneLoaded), scene.name, mode.ToString());
        }

        private static void OnSceneUnloaded(Scene scene)
        {
            logger.Trace(nameof(OnSceneUnloaded), scene.name);
        }
        
        /// <summary>
        /// The handlers sit on static engine events, so they are removed here to keep the destroyed
        /// instance from being called later.
        /// </summary>
        private void OnDestroy()
        {
            LightProbes.needsRetetrahedralization -= UpdateLightProbes;
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneUnloaded -= OnSceneUnloaded;
        }
    }
}

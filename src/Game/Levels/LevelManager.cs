/*
 * Chooses maps and drives full level transitions across the network. Map choice follows a forced
 * map from Configuration when one is set, and otherwise the game mode. In Default mode the
 * player's selected map is used, while Deathmatch and other modes pick at random or cycle.
 * LoadLevel pauses Photon's message queue and swaps in a loading scene. It then loads the target's
 * main and extra scenes through SceneManagerAsync, removes the loading scene, resumes the queue,
 * and reports completion after a short delay. LoadingState guards against overlapping loads.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.UI.FadeScreen;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Async;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Ads;
using Photon.Pun;
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.ResourceManagement.ResourceProviders;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.Game.Levels
{
    public class LevelManager : MonoBehaviour
    {
        /// <summary>
        /// Pause after the network queue resumes and before LoadingState reports Completed.
        /// </summary>
        public static readonly TimeSpan CompletedDelay = TimeSpan.FromSeconds(0.5);
        
        [SerializeField] private MapInfo[] maps;
        
        private readonly Logger logger = Logger.Create<LevelManager>(LogLevel.Trace);

        public SceneType CurrentScene { get; private set; } = SceneType.Menu;
        public LoadingSceneState LoadingState { get; private set; } = LoadingSceneState.Completed;

        private SettingsManager SettingsManager => SettingsManager.Instance;
        private FadeManager FadeManager => GameManager.Instance.FadeManager;
        private AdsManager AdsManager => GameManager.Instance.AdsManager;
        
        private void Awake()
        {
            foreach (var map in maps)
            {
                var mapScene = map.mapScene;
            }
        }
        
        /// <summary>
        /// Matches either the map's own scene or its team menu scene. First throws if no entry
        /// matches.
        /// </summary>
        public MapInfo GetMapInfo(SceneType scene)
            => maps.First(map => map.mapScene == scene || map.teamMenuScene == scene);
        
        /// <summary>
        /// Decides whether a room's map is acceptable to this client. A forced map accepts only
        /// itself. Default mode accepts only the selected map, and every other mode accepts any
        /// map.
        /// </summary>
        public bool FilterMapScene(SceneType roomMapScene)
        {
            if (Configuration.forceMap.TryGetValue(out ObscuredEnum<SceneType> forceMap))
                return forceMap == (ObscuredEnum<SceneType>)roomMapScene;

            return SettingsManager.GameMode switch
            {
                GameMode.Deathmatch => true,
                GameMode.Default => SettingsManager.SelectedMap == roomMapScene,
                _ => true
            };
        }

        public SceneType GetNewMapScene()
        {
            if (Configuration.forceMap.TryGetValue(out ObscuredEnum<SceneType> forceMap))
                return (SceneType)forceMap;
            
            return SettingsManager.GameMode switch
            {
                GameMode.Deathmatch => MapExtension.scenes.Random(),
                GameMode.Default => SettingsManager.SelectedMap,
                _ => MapExtension.scenes.Random()
            };
        }

        /// <summary>
        /// Default mode repeats the current map, while other modes advance through the maps array.
        /// </summary>
        public SceneType GetNextMapScene(SceneType currentMapScene)
        {
            if (Configuration.forceMap.TryGetValue(out ObscuredEnum<SceneType> forceMap))
                return (SceneType)forceMap;
            
            return SettingsManager.GameMode switch
            {
                GameMode.Deathmatch => GetNextMapScene(),
                GameMode.Default => currentMapScene,
                _ => GetNextMapScene()
            };


            // Cycles to the next entry and wraps at the end. With 3 maps and the current map at
            // index 2, it returns index 0. A current map that is not in the array gives index -1,
            // which becomes 0, the first map.
            SceneType GetNextMapScene()
            {
                var index = Array.FindIndex(maps, info => info.mapScene == currentMapScene);
                var selected = index + 1 < maps.Length ? index + 1 : 0;
                
                return maps[selected].mapScene;
            }
        }
        
        public void AddScene(SceneType scene) => SceneManagerAsync.AddScene(scene.GetPrimarySceneName()).DontWait();
        public Task<SceneInstance> AddSceneAsync(SceneType scene) =>
            SceneManagerAsync.AddScene(scene.GetPrimarySceneName());
        
        public void RemoveScene(SceneType scene) => SceneManagerAsync.RemoveScene(scene.GetPrimarySceneName()).DontWait();
        public Task RemoveSceneAsync(SceneType scene) => SceneManagerAsync.RemoveScene(scene.GetPrimarySceneName());
        
        
        /// <summary>
        /// A call made while a load is already Processing returns at once and does nothing.
        /// CurrentScene is updated before loading starts and is not rolled back if the load fails.
        /// </summary>
        public async Task LoadLevel(SceneType scene)
        {
            logger.Log(nameof(LoadLevel), scene, LoadingState);

            if (LoadingState == LoadingSceneState.Processing)
                return;

            LoadingState = LoadingSceneState.Processing;
            
            CurrentScene = scene;

            // Send pending commands and stop message queue.
            PhotonNetwork.SendAllOutgoingCommands();
            // While the queue is stopped, incoming network messages stay queued instead of being
            // dispatched into scenes that are being torn down.
            PhotonNetwork.IsMessageQueueRunning = false;

            try
            {
                // Load loading scene.
                await SceneManagerAsync.LoadScene(SceneType.Loading.GetPrimarySceneName());
            
                // Show ad on main menu.
                if (scene == SceneType.Menu)
                {
                    // Waiting on both tasks means a menu load always takes at least five seconds,
                    // even when the ad finishes sooner.
                    var adTask = AdsManager.ShowAd(0.1f, "LoadingMenu");
                    var delayTask = Task.Delay(TimeSpan.FromSeconds(5));

                    await Task.WhenAll(adTask, delayTask);
                }

                // Add new main scene.
                var primarySceneInstance = await SceneManagerAsync.AddScene(scene.GetPrimarySceneName());

                // Add new secondary scenes.
                foreach (var secondarySceneName in scene.GetSecondarySceneNames())
                    await SceneManagerAsync.AddScene(secondarySceneName);
            
                // Activate main scene.
                primarySceneInstance.ActivateAsync();

                // Remove loading scene.
                await SceneManagerAsync.RemoveScene(SceneType.Loading.GetPrimarySceneName());

                // Resume message queue.
                PhotonNetwork.IsMessageQueueRunning = true;

                // Callers polling LoadingState see Completed only after this delay.
                await Task.Delay(CompletedDelay);
            
                LoadingState = LoadingSceneState.Completed;
            }
            catch
            {
                // A failure still restores the network queue and unlocks LoadingState before the
                // exception is rethrown, so a later LoadLevel call can run.
                PhotonNetwork.IsMessageQueueRunning = true;
                LoadingState = LoadingSceneState.Completed;
                throw;
            }
        }
    }
}

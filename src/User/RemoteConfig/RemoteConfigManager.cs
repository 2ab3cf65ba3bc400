/*
 * A scene-wide holder of the active remote config. Init starts from the serialized default and
 * then follows the user service's remote config stream. Each non-null value it receives replaces
 * the current config, and the subscription is released when the object is destroyed.
 */
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility;
using UnityEngine;

namespace ElteVan.Mimicry.User.RemoteConfig
{
    public class RemoteConfigManager : SceneSingleton<RemoteConfigManager>
    {
        [SerializeField]	protected RemoteConfig defaultRemoteConfig;
        
        private bool IsInitialized { get; set; }
        /// <summary>
        /// This stays null until Init has run.
        /// </summary>
        public RemoteConfig CurrentConfig { get; private set; }

        private readonly Subscriptions subscriptions = new();

        public void Init()
        {
            // Repeat calls return early, so only one subscription is added.
            if (IsInitialized) return;
            // This is set before subscribing, so CurrentConfig has a value even if the stream
            // delivers nothing.
            CurrentConfig = defaultRemoteConfig;
            subscriptions.Add(UserService.RemoteConfig.Subscribe(UpdateRemoteConfig, true));
            IsInitialized = true;
        }
        
        private void UpdateRemoteConfig(RemoteConfig remoteConfig)
        {
            // Null updates are ignored, which keeps the default or the last config received.
            if (remoteConfig != null)
            {
                CurrentConfig = remoteConfig;
            }
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unsubscribing here stops updates from reaching a destroyed manager.
            subscriptions.UnsubscribeAll();
        }
    }
}

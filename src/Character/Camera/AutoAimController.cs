/*
 * Keeps the AimAssist on this object in step with the user's auto-aim setting. The setting is read
 * from SettingsManager in Awake and then updated by AutoAimChanged events. In deathmatch, aim
 * assist is forced off and no subscription is made, so later setting changes are ignored there.
 */
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.User.Settings.Events;
using Opsive.UltimateCharacterController.Camera;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Camera
{
    public class AutoAimController : MonoBehaviour
    {
        private AimAssist aimAssist;
        private ISubscription aimSubscription;

        private void Awake()
        {
            aimAssist = GetComponent<AimAssist>();
            aimAssist.AssistAim = SettingsManager.Instance.AutoAim;

            // This runs after the setting is applied so that deathmatch overrides it.
            if (GameModeObjectsManager.IsDeathmatch)
            {
                aimAssist.AssistAim = false;
                return;
            }
            
            aimSubscription = EventBus.Subscribe<AutoAimChanged>(e => OnAutoAimChanged(e.active));
        }

        private void OnAutoAimChanged(bool active)
        {
            aimAssist.AssistAim = active;
        }

        private void OnDestroy()
        {
            // The null-conditional is needed because deathmatch returns before subscribing.
            aimSubscription?.Unsubscribe();
        }
    }
}

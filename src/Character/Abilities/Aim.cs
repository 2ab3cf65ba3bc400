/*
 * Extends the character controller's aim ability with a weapon check and an auto-fire mode for
 * deathmatch on non-standalone platforms. With that mode off, aim follows the aim button as usual.
 * With it on, input never starts aim; instead the ability listens for LookAtRemoteCharacter
 * activating and deactivating. It sets its start type to Automatic while a remote character is
 * tracked and stops itself a configurable delay after tracking ends. The mode is re-evaluated
 * whenever the auto-fire setting changes.
 */
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.User.Settings.Events;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using Opsive.Shared.Events;
using Opsive.UltimateCharacterController.Character.Abilities;
using UnityEngine;
using Opsive.Shared.Game;
using Opsive.UltimateCharacterController.Game;

namespace ElteVan.Mimicry.Character.Abilities
{
    public class Aim : Opsive.UltimateCharacterController.Character.Abilities.Items.Aim
    {
        /// <summary>
        /// Seconds between losing the tracked character and aim stopping.
        /// </summary>
        [SerializeField] private float delay;

        private ItemController itemController;
        /// <summary>
        /// Pending delayed stop; it is non-null only between tracking ending and the stop either
        /// firing or being cancelled.
        /// </summary>
        private ScheduledEventBase stopAim;
        private bool autoFireDeathmatch;private readonly Subscriptions subscriptions = new();

        public override void Awake()
        {
            base.Awake();

            itemController = m_GameObject.GetCachedComponent<ItemController>();
            
            EventHandler.RegisterEvent<Ability, bool>(m_GameObject, "OnCharacterAbilityActive", OnAbilityActive);
            
            subscriptions.Add(EventBus.Subscribe<AutoFireDeathmatchChanged>(UpdateAutoFire));
            UpdateAutoFire();
        }
        
        private void UpdateAutoFire()
        {
            // All three conditions must hold for the auto-fire mode; otherwise the button-driven
            // start and stop types are restored.
            if (GameModeObjectsManager.IsDeathmatch && GameManager.Instance.Platform != Platform.Standalone && SettingsManager.Instance.AutoFireDeathmatch)
            {
                StartType = AbilityStartType.Manual;
                StopType = AbilityStopType.Manual;
                autoFireDeathmatch = true;
                return;
            }
            
            StartType = AbilityStartType.ButtonDownContinuous;
            StopType = AbilityStopType.ButtonUp;
            autoFireDeathmatch = false;
        }

        private void OnAbilityActive(Ability ability, bool activated)
        {
            if (autoFireDeathmatch == false)
            {
                return;
            }
            
            if (ability is LookAtRemoteCharacter)
            {
                switch (activated)
                {
                    // Reacquiring a character before the delay elapses cancels the pending stop,
                    // so aim stays active without restarting. With a delay of 0.5 s, for example,
                    // losing and regaining a target within 0.3 s never stops aim.
                    case true when stopAim != null:
                        StartType = AbilityStartType.Automatic;
                        SchedulerBase.Cancel(stopAim);
                        stopAim = null;
                        return;
                    case true:
                        StartType = AbilityStartType.Automatic;
                        break;
                    default:
                        // Switching back to Manual keeps aim from restarting itself while the
                        // scheduled stop is pending.
                        StartType = AbilityStartType.Manual;
                        stopAim = SchedulerBase.Schedule(delay, () =>
                        {
                            StopAbility();
                        });
                        break;
                }
            }
        }

        public override bool CanStartAbility()
        {
            // Aim can only start while a weapon is active, in both modes.
            return itemController.WeaponActive() && base.CanStartAbility();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            EventHandler.UnregisterEvent<Ability, bool>(m_GameObject, "OnCharacterAbilityActive", OnAbilityActive);
            subscriptions.UnsubscribeAll();
        }
    }
}

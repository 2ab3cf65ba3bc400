/*
 * Ties a concurrent grab state to carrying task items: inventory pickup and removal events start
 * or stop the ability and add or remove a speed boost with it. The start and boost are applied
 * only when the character has a task item and the ability is idle. They are undone only when no
 * task item remains and the ability is active, so each boost added here has one matching removal.
 * The local player also feels a light vibration when grabbing starts.
 */
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility;
using Opsive.Shared.Events;
using Opsive.Shared.Game;
using Opsive.UltimateCharacterController.Character.Abilities;
using Opsive.UltimateCharacterController.Utility;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Abilities
{
    [AllowDuplicateTypes]
    [DefaultState("Grab")]
    [DefaultStartType(AbilityStartType.Manual)]
    [DefaultStopType(AbilityStopType.Manual)]
    public class Grab : Ability
    {
        /// <summary>
        /// Multiplier passed to the speed controller; the same value is removed when grabbing ends.
        /// </summary>
        [SerializeField] private float boostMultiplier;
        
        private SpeedController speedController;
        private SpawnedCharacter character;
        private SpawnedCharacter Character => character ??= SceneSingleton<SpawnManager>.Instance.GetCharacter(m_GameObject);

        public override bool IsConcurrent => true;
        
        public override void Awake()
        {
            base.Awake();

            speedController = m_GameObject.GetCachedComponent<SpeedController>();
            
            // Both handlers are unregistered in OnDestroy with matching signatures.
            EventHandler.RegisterEvent<Opsive.UltimateCharacterController.Items.Item, int, bool, bool>(m_GameObject, "OnInventoryPickupItem", OnInventoryPickupItem);
            EventHandler.RegisterEvent<Opsive.UltimateCharacterController.Items.Item, int>(m_GameObject, "OnInventoryRemoveItem", OnInventoryRemoveItem);
        }
        
        protected override void AbilityStarted()
        {
            base.AbilityStarted();
            PlayVibration();
        }
        
        private void PlayVibration()
        {
            if (Character.IsLocalPlayer)
            {
                GameManager.Instance.VibrationManager.PlayLightVibration();
            }
        }

        private void OnInventoryPickupItem(Opsive.UltimateCharacterController.Items.Item item, int amount, bool immediatePickup, bool forceEquip)
        {
            // The null check skips events for a game object the spawn manager cannot resolve to a
            // character.
            if (Character != null && Character.ItemController.HasAnyTaskItem() && IsActive == false)
            {
                StartAbility();
                speedController.AddBoost(boostMultiplier);
            }
        }

        private void OnInventoryRemoveItem(Opsive.UltimateCharacterController.Items.Item item, int slotID)
        {
            if (Character != null && !Character.ItemController.HasAnyTaskItem() && IsActive)
            {
                StopAbility();
                speedController.RemoveBoost(boostMultiplier);
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            EventHandler.UnregisterEvent<Opsive.UltimateCharacterController.Items.Item, int, bool, bool>(m_GameObject, "OnInventoryPickupItem", OnInventoryPickupItem);
            EventHandler.UnregisterEvent<Opsive.UltimateCharacterController.Items.Item, int>(m_GameObject, "OnInventoryRemoveItem", OnInventoryRemoveItem);
        }
    }
}

/*
 * Grants a temporary speed boost by spending one energy drink after a delay. The ability starts
 * only when a drink is in the inventory and no boost from this ability is running. AbilityStarted
 * schedules AddBoost and, for the local player, announces the use. AddBoost spends the drink,
 * starts BoostRoutine on the SpeedController and stops the ability at once, so the boost outlives
 * it. The routine adds the multiplier and dispatches its start events, then waits boostDuration,
 * removes the same multiplier and dispatches BoostStopped. Running out of drinks cancels the
 * pending boost, and a starting MonsterForm stops the ability.
 */
using System.Collections;

using Opsive.Shared.Events;
using Opsive.Shared.Game;
using Opsive.Shared.Inventory;
using Opsive.Shared.Utility;
using Opsive.UltimateCharacterController.Character.Abilities;
using UnityEngine;

using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Character.Abilities
{
	[DefaultStartType(AbilityStartType.ButtonDown)]
	[DefaultInputName("UseEnergyDrink")]
	[DefaultStopType(AbilityStopType.Manual)]
	[DefaultState("UseEnergyDrink")]
	public class UseEnergyDrink : Ability
	{
		[SerializeField]
		private ItemDefinitionBase itemDefinition;
		[SerializeField]
		private float delay;
		[SerializeField]
		private float boostMultiplier;
		[SerializeField]
		private float boostDuration;
		[SerializeField]
		private Color indicatorColor;

		private IItemIdentifier itemIdentifier;
		private SpeedController speedController;
		/// <summary>
		/// True for the whole boost, from the start of BoostRoutine until its end; it keeps a
		/// second drink from stacking.
		/// </summary>
		private bool isBoosted;
		private ScheduledEventBase scheduledEvent;

		private SpawnedCharacter character;
		/// <summary>
		/// Looked up from the spawn manager on first use and cached; the lookup is retried while
		/// null.
		/// </summary>
		private SpawnedCharacter Character
        {
            get
            {
				if(character == null)
                {
					character = SceneSingleton<SpawnManager>.Instance.GetCharacter(m_GameObject);
				}

				return character;
			}
        } 

		public override bool IsConcurrent => true;

		public override void Awake()
		{
			base.Awake();

			itemIdentifier = itemDefinition.CreateItemIdentifier();
			speedController = m_GameObject.GetCachedComponent<SpeedController>();
			EventHandler.RegisterEvent<IItemIdentifier, int>(m_GameObject, "OnInventoryAdjustItemIdentifierAmount", OnAdjustItemIdentifierAmount);
		}

		public override bool CanStartAbility()
		{
			return HasEnergyDrinks() && !isBoosted && base.CanStartAbility();
		}

		protected override void AbilityStarted()
		{
			base.AbilityStarted();

			// The handle is kept so that running out of drinks can cancel this boost.
			scheduledEvent = SchedulerBase.Schedule(delay, AddBoost);

			if (Character.IsLocalPlayer)
			{
				EventBus.Dispatch(new ItemDefinitionUsed(itemDefinition, delay, indicatorColor));
			}
		}

		public override bool ShouldBlockAbilityStart(Opsive.UltimateCharacterController.Character.Abilities.Ability startingAbility)
		{
			// A starting MonsterForm force-stops this ability; the scheduled AddBoost then finds
			// IsActive false and spends nothing.
			if(startingAbility is MonsterForm)
            {
				StopAbility(true);
			}
			return base.ShouldBlockAbilityStart(startingAbility);
		}

		private void OnAdjustItemIdentifierAmount(IItemIdentifier itemIdentifier, int amount)
		{
			// Reacts only mid-use, only to this drink's definition, and only when none are left.
			if (IsActive && itemDefinition == itemIdentifier.GetItemDefinition() && !HasEnergyDrinks())
            {
				SchedulerBase.Cancel(scheduledEvent);
				StopAbility(true);
			}
		}

		private void AddBoost()
		{
			// Rechecked because the ability may have been stopped, or the drink spent, during the
			// delay.
			if (IsActive && HasEnergyDrinks())
			{
				Debug.Log("UseEnergyDrink BOOST");
				m_Inventory.AdjustItemIdentifierAmount(itemIdentifier, -1);
				// The coroutine belongs to the SpeedController, so the StopAbility call below does
				// not end the boost.
				speedController.StartCoroutine(BoostRoutine());
			}

			StopAbility(true);
		}

		private bool HasEnergyDrinks()
		{
			return m_Inventory.GetItemIdentifierAmount(itemIdentifier) > 0;
		}

		private IEnumerator BoostRoutine()
		{
			isBoosted = true;

			// The same multiplier is passed to AddBoost here and to RemoveBoost after the wait, so
			// the boost removed is the one added.
			speedController.AddBoost(boostMultiplier);

			EventBus.Dispatch(new BoostStarted(m_GameObject));
			EventBus.Dispatch(new EnergyDrinkUsed(Character.Player));

			yield return new WaitForSeconds(boostDuration);
			speedController.RemoveBoost(boostMultiplier);

			// Cleared only after the wait, so CanStartAbility refuses a new drink for the full
			// boostDuration.
			isBoosted = false;

			EventBus.Dispatch(new BoostStopped(m_GameObject));
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			EventHandler.UnregisterEvent<IItemIdentifier, int>(m_GameObject, "OnInventoryAdjustItemIdentifierAmount", OnAdjustItemIdentifierAmount);
		}
	}
}

/*
 * Heals the character by spending one aid kit after a configurable delay. The input starts the
 * ability only when the inventory holds a kit and health is below its maximum. AbilityStarted
 * schedules Heal and, for the local player, announces the item use with its delay and colour. Heal
 * spends the kit and restores healthAmount only if the ability is still active and a kit remains,
 * then stops the ability either way. Running out of kits cancels the pending heal, and a starting
 * MonsterForm stops the ability.
 */
using Opsive.Shared.Events;
using Opsive.Shared.Game;
using Opsive.Shared.Inventory;
using Opsive.UltimateCharacterController.Character.Abilities;
using UnityEngine;

using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Character.Abilities
{
	[DefaultStartType(AbilityStartType.ButtonDown)]
	[DefaultInputName("UseAidKit")]
	[DefaultStopType(AbilityStopType.Manual)]
	[DefaultState("UseAidKit")]
	public class UseAidKit : Ability
	{
		[SerializeField]
		private ItemDefinitionBase itemDefinition;
		[SerializeField]
		private float delay;
		[SerializeField]
		private float healthAmount;
		[SerializeField]
		private Color indicatorColor;

		private IItemIdentifier itemIdentifier;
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
			EventHandler.RegisterEvent<IItemIdentifier, int>(m_GameObject, "OnInventoryAdjustItemIdentifierAmount", OnAdjustItemIdentifierAmount);
		}

		public override void Start()
		{
			base.Start();

			// The medic upgrade is applied by ref to healthAmount once, three seconds after Start;
			// the null-conditional skips it if no character is found by then.
			SchedulerBase.Schedule(3, () =>
			{
				Character?.SkillController.UpgradeSkill(CharacterType.Human, "medic", ref healthAmount);
			});
		}

		public override bool CanStartAbility()
		{
			return HasAidKits() && HasAnyDamage() && base.CanStartAbility();
		}

		protected override void AbilityStarted()
		{
			base.AbilityStarted();

			// The handle is kept so that running out of kits can cancel this heal.
			scheduledEvent = SchedulerBase.Schedule(delay, Heal);
			
			if (Character.IsLocalPlayer)
			{
				EventBus.Dispatch(new ItemDefinitionUsed(itemDefinition, delay, indicatorColor));
			}
		}

		public override bool ShouldBlockAbilityStart(Opsive.UltimateCharacterController.Character.Abilities.Ability startingAbility)
		{
			// A starting MonsterForm force-stops this ability. The scheduled Heal still fires but
			// does nothing because IsActive is then false. Whether to block is left to the base.
			if (startingAbility is MonsterForm)
			{
				StopAbility(true);
			}

			return base.ShouldBlockAbilityStart(startingAbility);
		}

		private void OnAdjustItemIdentifierAmount(IItemIdentifier itemIdentifier, int amount)
		{
			// Reacts only mid-use, only to this kit's definition, and only when the count has
			// reached zero.
			if (IsActive && itemDefinition == itemIdentifier.GetItemDefinition() && !HasAidKits())
			{
				SchedulerBase.Cancel(scheduledEvent);
				StopAbility(true);
			}
		}

		private void Heal()
		{
			// Both are rechecked, because the ability may have been stopped or the kit spent
			// during the delay.
			if (IsActive && HasAidKits())
			{
				Debug.Log("UseAidKit HEAL");
				m_Inventory.AdjustItemIdentifierAmount(itemIdentifier, -1);
				Character.Health.Heal(healthAmount);
				EventBus.Dispatch(new AidKitUsed(Character.Player));
			}

			// The ability ends whether or not healing happened, so it never stays active after the
			// delay.
			StopAbility(true);
		}

		private bool HasAidKits()
		{
			return m_Inventory.GetItemIdentifierAmount(itemIdentifier) > 0;
		}

		private bool HasAnyDamage()
        {
			return Character.Health.HealthAttribute.Value < Character.Health.HealthAttribute.MaxValue;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			EventHandler.UnregisterEvent<IItemIdentifier, int>(m_GameObject, "OnInventoryAdjustItemIdentifierAmount", OnAdjustItemIdentifierAmount);
		}
	}
}

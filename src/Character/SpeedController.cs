/*
 * Drives the character's SpeedChange ability multiplier as a permanent value times every active
 * boost. Init reads the base speed from Configuration, raises it with the owner's speed skill for
 * non-bots, and applies it. Boosts are added and removed by value. Setting a new permanent
 * multiplier discards all boosts.
 */
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Character.Upgrade;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility;
using Opsive.Shared.Game;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Character.Abilities;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace ElteVan.Mimicry.Character
{
	[RequireComponent(typeof(UltimateCharacterLocomotion))]
	public class SpeedController : MonoBehaviourPunCallbacks
	{
		private UltimateCharacterLocomotion characterLocomotion;
		private SkillController skillController;
		private SpeedChange speedChange;
		private float permanentMultiplier = 1;
		private readonly List<float> temporaryMultipliers = new List<float>();
		/// <summary>
		/// Holds the base speed after the skill upgrade; SetDefaultSpeedMultiplier restores it.
		/// </summary>
		private float defaultMultiplier;
		private SpawnedCharacter character;

		private SpawnedCharacter Character
		{
			get
			{
				if (character == null)
					character = SpawnManager.Instance.GetCharacter(gameObject);

				return character;
			}
		}

		private void Start()
		{
			Init();
		}

		private void Init()
		{
			characterLocomotion = gameObject.GetCachedComponent<UltimateCharacterLocomotion>();
			skillController = gameObject.GetCachedComponent<SkillController>();
			speedChange = characterLocomotion.GetAbility<SpeedChange>();
			defaultMultiplier = Configuration.humanSpeed;

			if (Character.IsBot == false)
				skillController.UpgradeSkill(CharacterType.Human, "speed", ref defaultMultiplier);
			
			permanentMultiplier = defaultMultiplier;
			UpdateSpeed();
		}

		/// <summary>
		/// For bots, Init runs again, which resets permanentMultiplier to the default but keeps any
		/// boosts in the list.
		/// </summary>
		public override void OnMasterClientSwitched(Player newMasterClient)
		{
			if (Character.IsBot)
				Init();
		}

		public void SetSpeedMultiplier(float speedMultiplier)
		{
			permanentMultiplier = speedMultiplier;
			temporaryMultipliers.Clear();
			UpdateSpeed();
		}

		public void SetDefaultSpeedMultiplier()
		{
			SetSpeedMultiplier(defaultMultiplier);
		}

		public void AddBoost(float boostMultiplier)
		{
			temporaryMultipliers.Add(boostMultiplier);
			UpdateSpeed();
		}

		/// <summary>
		/// Removes only one matching entry, so a boost added twice needs two removals; a value that
		/// was never added leaves the product unchanged.
		/// </summary>
		public void RemoveBoost(float boostMultiplier)
		{
			temporaryMultipliers.Remove(boostMultiplier);
			UpdateSpeed();
		}

		private void UpdateSpeed()
		{
			// The product starts at the permanent value: 1.2 with boosts 1.5 and 0.5 gives 0.9,
			// and with no boosts it is just the permanent value.
			var result = temporaryMultipliers.Aggregate(permanentMultiplier, (result, item) => result * item);
			speedChange.SpeedChangeMultiplier = result;
		}
	}
}

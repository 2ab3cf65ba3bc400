/*
 * Runs the loot phase that comes before the deathmatch fight. As the local character spawns, it is
 * frozen and made invincible. A countdown starts, and when it ends the master moves the room to
 * the Tasks phase, where the deathmatch strategy frees the character again.
 */
using System.Collections;
using ElteVan.Mimicry.Character;
using ElteVan.Mimicry.Character.Monsters;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Spawn.Events;
using ElteVan.Mimicry.Objects.Weapons;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Timer;
using Opsive.UltimateCharacterController.Camera;
using Photon.Pun;
using UnityEngine;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.Game.Phases.Deathmatch
{
	public class LootDeathmatchPhaseStrategy : BasePhaseStrategy
	{
		private readonly Logger logger = Logger.Create<LootPhaseStrategy>(LogLevel.Trace);

		private TimerManager TimerManager => SceneSingleton<TimerManager>.Instance;
		
		public override GamePhase Phase => GamePhase.Loot;
		
		protected override void StartStrategy()
		{
			subscriptions
				.Add(EventBus.Subscribe<CharacterAdded>(args => StartCoroutine(OnCharacterAdded(args.character))))
				.Add(TimerManager.OnTick("LootPhase", OnPhaseProgress));
			
			StartCoroutine(StartLootRoutine());
		}

		private IEnumerator StartLootRoutine()
		{
			// Half a second passes before the player is marked loaded and the countdown starts.
			yield return new WaitForSeconds(0.5f);
			
			PhotonNetwork.LocalPlayer.SetGameLoaded();
			
			TimerManager.StartTimer("LootPhase", Configuration.lootDeathmatchPhaseTime);

			// Only the master client hides the tokens and weapons.
			if (PhotonNetwork.IsMasterClient)
			{
				SceneSingleton<MonsterTokenManager>.Instance.HideAll();
				SceneSingleton<WeaponManagerDeathmatch>.Instance.HideAll();
			}
		}
		
		private IEnumerator OnCharacterAdded(SpawnedCharacter character)
		{
			if (character.IsLocalPlayer)
			{
				// Waits until the end of the frame before changing the character; characters of
				// other players are left untouched.
				yield return new WaitForEndOfFrame();
				
				character.CharacterLocomotion.SetMovementType(typeof(NotMoving));
				character.Health.Invincible = true;
			}
		}

		private void OnPhaseProgress(int timer)
		{
			logger.Trace(nameof(OnPhaseProgress), timer);

			// Every client receives the tick, but only the master changes the phase.
			if (timer == 0 && PhotonNetwork.IsMasterClient)
				PhotonNetwork.CurrentRoom.SetGamePhase(GamePhase.Tasks);
		}
	}
}

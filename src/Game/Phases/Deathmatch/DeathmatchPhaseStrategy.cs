/*
 * Runs the deathmatch fight phase. It marks the local player loaded and starts a countdown whose
 * end finishes the game. It also spawns tokens and weapons, and once the local character exists it
 * lets the character move and take damage again. Each update finishes the game when fewer than two
 * active players and bots remain.
 */
using System.Collections;
using ElteVan.Mimicry.Character.Monsters;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Objects.Weapons;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Timer;
using Opsive.UltimateCharacterController.ThirdPersonController.Character.MovementTypes;
using Photon.Pun;
using UnityEngine;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.Game.Phases.Deathmatch
{
	public class DeathmatchPhaseStrategy : BasePhaseStrategy
	{
		private readonly Logger logger = Logger.Create<DeathmatchPhaseStrategy>(LogLevel.Trace);

		private TimerManager TimerManager => SceneSingleton<TimerManager>.Instance;

		public override GamePhase Phase => GamePhase.Tasks;

		protected override void StartStrategy()
		{
			// The flag is set only if still missing, since the loot phase may already have set it.
			if (!PhotonNetwork.LocalPlayer.IsGameLoaded())
				PhotonNetwork.LocalPlayer.SetGameLoaded();

			subscriptions.Add(TimerManager.OnTick("DeathmatchPhase", OnDeathmatchTimer));
			TimerManager.StartTimer("DeathmatchPhase", Configuration.deathmatchDuration);
			
			SceneSingleton<MonsterTokenManager>.Instance.GenerateTokens();
			SceneSingleton<WeaponManagerDeathmatch>.Instance.GenerateWeapons();
			
			StartCoroutine(SetCombatMovementType());
		}

		private IEnumerator SetCombatMovementType()
		{
			SpawnedCharacter localCharacter = null;
			// Polls at each frame end until the spawn manager reports a local character, then
			// undoes the frozen, invincible state from the loot phase.
			for (; localCharacter == null; localCharacter = SceneSingleton<SpawnManager>.Instance.GetLocalCharacter())
			{
				yield return new WaitForEndOfFrame();
			}
			
			localCharacter.CharacterLocomotion.SetMovementType(typeof(Adventure));
			localCharacter.Health.Invincible = false;
			
			SpawnPointManager.ResetBusySpawnPoints();
		}

		public override void UpdateStrategy()
		{
			var bots = SceneSingleton<SpawnManager>.Instance.GetBots();
			var botsCount = bots.Count;
			
			// A lone player in a session configured for one character is treated as a test and
			// never ends the game this way.
			var isTest = Configuration.minCharacterCount == 1 && PhotonNetworkExtension.Players.Length == 1;
			
			var aliveHumans = PhotonNetworkExtension.ActivePlayers.Length + botsCount;
			
			// For example, one active player and no bots count as 1, which is below 2, so the game
			// ends.
			if (!isTest && aliveHumans < 2)
				PhotonNetwork.CurrentRoom.FinishGame(FinishReason.HumansDead);
		}

		private void OnDeathmatchTimer(int time)
		{
			logger.Trace(nameof(OnDeathmatchTimer), time);

			// The countdown reaching zero also ends the game, with the HumansDead reason.
			if (time == 0)
				PhotonNetwork.CurrentRoom.FinishGame(FinishReason.HumansDead);
		}
	}
}

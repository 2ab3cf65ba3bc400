/*
 * Drives the classic task phase. At start, a client that never finished loading kicks itself, and
 * the master picks the monster. Each update rebuilds the task list and progress counts from the
 * task manager and broadcasts them as events. It then checks, in order, for a finished game, a
 * move to the Gate phase, or a move to the Hatch phase.
 */
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Game.Monster;
using ElteVan.Mimicry.Game.Phases.Events;
using ElteVan.Mimicry.Game.Reports;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using Photon.Pun;
using UnityEngine;

namespace ElteVan.Mimicry.Game.Phases
{
	public class TasksPhaseStrategy : BasePhaseStrategy
	{
		protected readonly List<PlayerTask> PlayerTasks = new List<PlayerTask>();
		
		protected TaskManager TaskManager => SceneSingleton<TaskManager>.Instance;
		
		protected SpawnManager SpawnManager => SceneSingleton<SpawnManager>.Instance;
		
		private MonsterManager MonsterManager => SceneSingleton<MonsterManager>.Instance;
		
		protected int HalfCompletedTaskCount { get; private set; }
		
		protected int CompletedTaskCount { get; private set; }
		
		protected int VictoryTaskCount { get; private set; }

		public override GamePhase Phase => GamePhase.Tasks;
		
		protected override void StartStrategy()
		{
			if (!PhotonNetwork.LocalPlayer.IsGameLoaded())
				PhotonNetwork.LocalPlayer.Kick(KickReason.Timeout);
			
			if (PhotonNetwork.IsMasterClient)
				MonsterManager.SetMonster();
		}
		
		public override void UpdateStrategy()
		{
			// If there are no tasks yet, this update sends no events and runs no win checks.
			if (!UpdateTasksState()) return;
			SendTasksEvents();
			
			var bots = SpawnManager.GetBots();
			var activePlayers = PhotonNetworkExtension.ActivePlayers;
			
			var aliveMonsters = activePlayers.CountAliveMonsters();
			var aliveHumans = activePlayers.CountAliveHumans() + bots.Count(x => x.IsAlive());
			
			var players = PhotonNetworkExtension.Players;
			// Counts monster players among all Players, while aliveMonsters counts only active
			// ones that are alive.
			var playerCount = players.Count(player => player.IsMonster());
			
			var allPlayerCount = players.Length + bots.Count;
			
			var isTest = Configuration.minCharacterCount == 1 && allPlayerCount == 1;
			
			// For example, if a monster was assigned (playerCount 1) and none is alive
			// (aliveMonsters 0), the monsters are dead and the game ends; before a monster is
			// chosen, playerCount is 0 and this never fires.
			if (!isTest && playerCount > 0 && aliveMonsters == 0)
			{
				PhotonNetwork.CurrentRoom.FinishGame(FinishReason.MonstersDead);
				return;
			}

			if (!isTest && aliveHumans == 0)
			{
				PhotonNetwork.CurrentRoom.FinishGame(FinishReason.HumansDead);
				return;
			}

			// This is reached only while both sides live; for example, 5 completed tasks against a
			// victory count of 5 opens the Gate phase.
			if (CompletedTaskCount >= VictoryTaskCount)
			{
				PhotonNetwork.CurrentRoom.SetGamePhase(GamePhase.Gate);
				return;
			}

			// A single surviving human, whether a player or a bot, moves the room to the Hatch
			// phase.
			if (aliveHumans == 1)
				PhotonNetwork.CurrentRoom.SetGamePhase(GamePhase.Hatch);
		}

		protected bool UpdateTasksState()
		{
			var tasks = TaskManager.Tasks;
			
			if (tasks.Length == 0)
				return false;

			PlayerTasks.Clear();
			
			HalfCompletedTaskCount = 0;
			CompletedTaskCount = 0;
			VictoryTaskCount = TaskManager.CurrentConfig.victoryTaskCount;
			
			foreach (var task in tasks)
			{
				
				// Completed tasks and DoOtherActions tasks feed the two counts; tasks in every
				// other state count toward neither.
				if (task.state == GameTaskState.Completed)
					CompletedTaskCount++;
				else if (task.state == GameTaskState.DoOtherActions)
					HalfCompletedTaskCount++;

				// First throws if no task info has the task's name.
				var item = TaskManager.Infos.First(x => x.name == task.name);
				
				PlayerTasks.Add(new PlayerTask
				{
					Color = GetColorTask(task),
					DescriptionTerm = GetTaskStateDescriptionTerm(item, task)
				});
			}

			return true;
		}

		protected void SendTasksEvents()
		{
			EventBus.Dispatch(new PlayerTasksUpdated(PlayerTasks.ToArray()));
			EventBus.Dispatch(new CommonProgressUpdated(HalfCompletedTaskCount, CompletedTaskCount, VictoryTaskCount));
		}

		private Color GetColorTask(GameTask task) => task.state switch
		{
			GameTaskState.DoOtherActions => TaskManager.ProcessingTaskColor,
			GameTaskState.Completed => TaskManager.CompletedTaskColor,
			_ => TaskManager.DefaultTaskColor
		};

		/// <summary>
		/// Both item states show the pickup description, the action and completed states show the
		/// activate description, and any other state gets an empty term.
		/// </summary>
		private string GetTaskStateDescriptionTerm(TaskInfo info, GameTask task) => task.state switch
		{
			GameTaskState.PickupItem => info.pickupDescription.mTerm,
			GameTaskState.ApplyItem => info.pickupDescription.mTerm,
			GameTaskState.DoFirstAction => info.activateDescription.mTerm,
			GameTaskState.DoOtherActions => info.activateDescription.mTerm,
			GameTaskState.Completed => info.activateDescription.mTerm,
			_ => string.Empty
		};
	}
}

/*
 * Shows only the scene objects tied to the room's game mode and reports which mode is running.
 * Awake copies the room's mode into a static cache. CurrentGameMode returns that cache once the
 * client has no room, so the last mode stays readable after leaving.
 */
using System;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility.Extensions;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace ElteVan.Mimicry.Game.Modes
{
	public class GameModeObjectsManager : Utility.SceneSingleton<GameModeObjectsManager>
	{
		[SerializeField]
		private GameModeObjects[] gameModeObjects;
		
		private static GameMode _cachedGameMode;

		public static GameMode CurrentGameMode => PhotonNetwork.CurrentRoom == null? 
			_cachedGameMode: 
			PhotonNetwork.CurrentRoom.GetMode();

		public static bool IsClassic => CurrentGameMode == GameMode.Default;
		
		public static bool IsDeathmatch => CurrentGameMode == GameMode.Deathmatch;

		private void Awake()
		{
			_cachedGameMode = PhotonNetwork.CurrentRoom.GetMode();

			foreach (var item in gameModeObjects)
				item.objects.SetActive(item.gameMode == CurrentGameMode);
		}
	}

	[Serializable]
	public class GameModeObjects
	{
		public GameMode gameMode;
		
		public GameObject[] objects;
	}
}

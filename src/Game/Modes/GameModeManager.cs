/*
 * A scene singleton that exposes the configured list of game mode assets as read-only.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Game.Modes
{
	public class GameModeManager : Utility.SceneSingleton<GameModeManager>
	{
		[SerializeField]
		private GameModeInfo[] infos;
		
		public GameModeInfo[] Infos => infos;
	}
}

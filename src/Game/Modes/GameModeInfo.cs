/*
 * An editor-created asset that pairs a game mode with its localized title.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Game.Modes
{
	[CreateAssetMenu(menuName = "Mimicry/Game Mode Info", fileName = "Mode")]
	public class GameModeInfo : ScriptableObject
	{
		public GameMode mode;
		
		public I2.Loc.LocalizedString title;
	}
}

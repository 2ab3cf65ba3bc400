/*
 * Serializable pair linking a BaseMiniGame instance to a MiniGameMarker.
 */
using System;

namespace ElteVan.Mimicry.MiniGames
{
	[Serializable]
	public struct MiniGameInfo
	{
		public BaseMiniGame Game;

		public MiniGameMarker Marker;
	}
}

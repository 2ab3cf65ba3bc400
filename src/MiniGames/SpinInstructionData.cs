/*
 * Serializable spin instruction: how many spins to make, and in which direction.
 */
using System;

namespace ElteVan.Mimicry.MiniGames
{
	[Serializable]
	public struct SpinInstructionData
	{
		public int TargetSpins;

		public SpinDirection SpinDirection;
	}
}

/*
 * Three monster modes, Random, Master and Other; Random is the zero default.
 */
using System;

namespace ElteVan.Mimicry.Game.Monster
{
	public enum MonsterMode
	{
		Random,
		Master,
		Other
	}
}

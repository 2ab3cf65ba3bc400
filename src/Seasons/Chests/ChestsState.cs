/*
 * Serializable chest state: one free chest, an array of game chests, xp and a string-keyed
 * duration map.
 */
using System;
using System.Collections.Generic;

namespace ElteVan.Mimicry.Seasons.Chests
{
	[Serializable]
	public class ChestsState
	{
		public Chest free;
		public Chest[] game;
		public int xp;
		public Dictionary<string, int> durations;
	}
}

/*
 * Serializable level setup: a parent transform, a target count and an array of spawn points.
 */
using System;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
	[Serializable]
	public struct ClampButtonsLevelData
	{
		public Transform Parent;

		public int TargetCount;

		public ClampButtonSpawn[] SpawnPoints;
	}
}

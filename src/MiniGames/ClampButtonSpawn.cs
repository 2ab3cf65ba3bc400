/*
 * Serializable pair of scene transforms: a clamp point and its indicator point.
 */
using System;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
	[Serializable]
	public struct ClampButtonSpawn
	{
		public Transform ClampPoint;

		public Transform IndicatorPoint;
	}
}

/*
 * Per-game-mode weapon tuning that WeaponSettings copies onto an item; melee weapons use only the
 * drop fields and damageAmount.
 */
using System;
using ElteVan.Mimicry.Game.Modes;
using Opsive.UltimateCharacterController.Utility;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Weapons
{
	[Serializable]
	public class WeaponGameModeConfig
	{
		public GameMode gameMode;
		public bool dropConsumableItems;

		public float damageAmount;
		public float spread;
		public float useRate;
		public float useCompleteDuration;
		public MinMaxVector3 rotationRecoil;
		public MinMaxVector3 rotationCameraRecoil;
		public bool dontDrop;
		public LayerMask impactLayers;
	}
}

/*
 * Serializable weapon categories, Melee or Shootable; Melee is the zero default.
 */
using System;

namespace ElteVan.Mimicry.Character.Weapons
{
	[Serializable]
	public enum WeaponType
	{
		Melee,
		Shootable
	}
}

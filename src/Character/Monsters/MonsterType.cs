/*
 * Monster kinds numbered from 1 (Fast 2, Tenacious 3, Insectum 4); zero, the default value,
 * matches no member.
 */
namespace ElteVan.Mimicry.Character.Monsters
{
	public enum MonsterType
	{
		Strong = 1,
		Fast,
		Tenacious,
		Insectum
	}
}

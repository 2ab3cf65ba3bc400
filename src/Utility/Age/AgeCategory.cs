/*
 * Age brackets in ascending order: children, teenagers, adults.
 */
namespace ElteVan.Mimicry.Utility.Age
{
	public enum AgeCategory
	{
		Children,
		Teenagers,
		Adults
	}
}

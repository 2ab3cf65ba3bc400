/*
 * Category asset; the optional parent lets ShopManager arrange categories into a tree.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Shop
{
	[CreateAssetMenu(fileName = "ShopCategory", menuName = "Mimicry/Shop/Shop Category Info")]
	public class ShopCategoryInfo : ScriptableObject
	{
		public ShopCategoryInfo parentCategory;
	}
}

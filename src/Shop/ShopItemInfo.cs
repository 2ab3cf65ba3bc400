/*
 * Shop item asset with a store id, visuals, a category and visibility settings, plus localization
 * terms built from the asset name.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Shop
{
	[CreateAssetMenu(fileName = "ShopItem", menuName = "Mimicry/Shop/Shop Item Info")]
	public class ShopItemInfo : ScriptableObject
	{
		public string storeId;
		public Sprite shopIcon;
		public Color shopColor;

		public ShopCategoryInfo category;
		public bool visible = true;
		public bool @new;
		public int visibleFromSeason;
		public ShopItemInfo fallback;

		public string ShopNameTerm => "ShopItems/" + name;
		public string ShopDescriptionTerm => "ShopItemsDesc/" + name;

		/// <summary>
		/// Goes up only one level: the category's parent when it is set, else the category itself.
		/// </summary>
		public ShopCategoryInfo RootCategory => category.parentCategory != null ? category.parentCategory : category;
	}
}

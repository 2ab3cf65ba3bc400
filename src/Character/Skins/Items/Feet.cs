/*
 * Replaces the skinned mesh's material with the chosen feet item's material; Init must cache the
 * renderer before Select runs.
 */
using System.Linq;
using UnityEngine;
using ElteVan.Mimicry.Shop;

namespace ElteVan.Mimicry.Character.Skins.Items
{
	public class Feet : SkinBase
	{
		[SerializeField] private ClothingItemInfo[] clothingItems;

		private SkinnedMeshRenderer meshRenderer;

		public override void Init()
		{
			base.Init();

			meshRenderer = GetComponent<SkinnedMeshRenderer>();
		}

		protected override void Select(ShopItemInfo skin)
		{
			// Single throws unless the skin matches exactly one listed item.
			var clothing = clothingItems.Single(x => x == skin);

			meshRenderer.material = clothing.material;
		}

		public override bool HasSkin(string skinId)
		{
			return clothingItems.Any(x => x.name == skinId);
		}
	}
}

/*
 * Applies a clothing item's material to this object's renderer and snaps each holster transform
 * onto its target pose. Init must run before Select, because Select uses the renderer that Init
 * caches.
 */
using System.Linq;
using UnityEngine;
using ElteVan.Mimicry.Shop;

namespace ElteVan.Mimicry.Character.Skins.Items
{
	public class Accessory : SkinBase
	{
		[SerializeField] private ClothingItemInfo[] clothingItems;
		[SerializeField] private HolsterTransform[] holsters;

		private Renderer meshRenderer;

		public override void Init()
		{
			base.Init();

			meshRenderer = GetComponent<Renderer>();
		}

		protected override void Select(ShopItemInfo skin)
		{
			// Single throws unless exactly one configured item equals the requested skin.
			var clothing = clothingItems.Single(x => x == skin);

			meshRenderer.material = clothing.material;

			foreach (var holster in holsters)
			{
				holster.origin.position = holster.target.position;
				holster.origin.rotation = holster.target.rotation;
			}
		}

		public override bool HasSkin(string skinId)
		{
			// Matching is by asset name, not by reference as in Select.
			return clothingItems.Any(x => x.name == skinId);
		}
	}

	[System.Serializable]
	public class HolsterTransform
	{
		public Transform origin;
		public Transform target;
	}
}

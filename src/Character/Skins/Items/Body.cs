/*
 * Swaps one slot of a skinned mesh's material array for the chosen clothing item. A second slot is
 * swapped for the body material whenever the skin controller reports a change. Init must run first
 * to register that listener and cache the renderer.
 */
using System.Linq;
using UnityEngine;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.Utility.Events.Subscriptions;

namespace ElteVan.Mimicry.Character.Skins.Items
{
	public class Body : SkinBase
	{
		[SerializeField] private ClothingItemInfo[] clothingItems;
		[SerializeField] private int itemMaterialIndex;
		[SerializeField] private int bodyMaterialIndex;

		private SkinnedMeshRenderer meshRenderer;

		public override void Init()
		{
			base.Init();

			subscriptions.Add(new BodyMaterialChangedSubscription(skinController, OnBodyMaterialChanged));
			meshRenderer = GetComponent<SkinnedMeshRenderer>();
		}

		protected override void Select(ShopItemInfo skin)
		{
			var clothing = clothingItems.Single(x => x == skin);

			// The array is copied, edited and assigned back, because editing an element of the
			// returned array does not change the renderer.
			var materials = meshRenderer.sharedMaterials;
			materials[itemMaterialIndex] = clothing.material;
			meshRenderer.materials = materials;
		}

		private void OnBodyMaterialChanged(Material material)
		{
			// -1 marks a mesh with no body material slot.
			if (bodyMaterialIndex == -1)
			{
				return;
			}

			var materials = meshRenderer.sharedMaterials;
			materials[bodyMaterialIndex] = material;
			meshRenderer.materials = materials;
		}

		public override bool HasSkin(string skinId)
		{
			return clothingItems.Any(x => x.name == skinId);
		}
	}
}

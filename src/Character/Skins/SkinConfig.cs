/*
 * Holds one shop category's skin pieces and tracks which shop item is applied. UpdateSkins
 * activates every skin that matches currentItem's name, passing it the item, deactivates the rest
 * and records the matches in SelectedSkins, which SetActiveSelectedSkins later toggles.
 * SetCurrentItem or SetDefaultItem must be called first for a change to show.
 */
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Character.Skins.Items;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Skins
{
	[System.Serializable]
	public class SkinConfig
	{
		public ShopCategoryInfo category;

		public ShopItemInfo currentItem;
		public ShopItemInfo defaultItem;
		public SkinBase[] skins;
		public bool isRequired;

		/// <summary>
		/// Only UpdateSkins refills this list, so it stays stale after SetCurrentItem until
		/// UpdateSkins runs.
		/// </summary>
		public readonly List<SkinBase> SelectedSkins = new List<SkinBase>();

		public List<SkinBase> GetCurrentSkins()
		{
			return currentItem == null ? new List<SkinBase>() : skins.Where(x => x.HasSkin(currentItem.name)).ToList();
		}

		public void SetCurrentItem(ShopItemInfo item)
		{
			currentItem = item;
		}

		public void SetDefaultItem()
		{
			currentItem = defaultItem;
		}

		public void SetActiveSelectedSkins(bool active)
		{
			foreach (var skin in SelectedSkins)
			{
				skin.SetActive(active);
			}
		}

		public void SetActiveDefaultSkin(bool active)
		{
			if (defaultItem == null)
				return;
			
			skins.Where(x => x.HasSkin(defaultItem.name)).ForEach(x =>
			{
				x.SetActive(active);
			});
		}

		public void UpdateSkins()
		{
			SelectedSkins.Clear();
			
			foreach (var skin in skins)
			{
				if (currentItem != null && skin.HasSkin(currentItem.name))
				{
					skin.SetActive(true, currentItem);
					SelectedSkins.Add(skin);
				}
				else
					skin.SetActive(false);
			}
		}
	}
}

/*
 * Shop tab that lights its "new" image when any item in its category, or in a direct subcategory
 * of it, is new. It checks in Awake, on NewItemsUpdated, and when an item of that category is
 * selected. The subscriptions last until OnDestroy.
 */
using System.Linq;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using Opsive.Shared.Game;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Components
{
	public class ShopTab : Routing.Tab
	{
		public const string TabMonster = "TabMonster";

		public Image newImage;
		public ShopCategoryInfo category;
		public float panelX;

		/// <summary>
		/// Looks up the ShopCategoryMenu on the tab's content object.
		/// </summary>
		public ShopCategoryMenu menu => content.GetCachedComponent<ShopCategoryMenu>();

		private readonly Subscriptions subscriptions = new Subscriptions();
		
		protected override void Awake()
		{
			base.Awake();

			CheckNewItems();
		
			subscriptions.
				Add(EventBus.Subscribe<ShopItemSelected>(e =>
				{
					// Only one parent level is compared, so items two levels below this category
					// don't trigger a recheck.
					if (e.selected && (e.item.category == category || e.item.category.parentCategory == category))
						CheckNewItems();
				})).
				Add(EventBus.Subscribe<NewItemsUpdated>(CheckNewItems));
		}

		private void OnDestroy()
		{
			subscriptions.UnsubscribeAll();
		}

		private async void CheckNewItems()
		{
			// Disabled first, so the image stays off while the item list is awaited.
			newImage.enabled = false;
			var gameItems = await UserService.GameItems.GetValue();
			newImage.enabled = gameItems.Any(x => (x.info.category == category || x.info.category.parentCategory == category) && x.IsNew);
		}
	}
}

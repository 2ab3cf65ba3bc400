/*
 * Shows a "new" marker on the shop button when any game item is flagged new. It is rechecked on
 * enable, when a shop item is selected, and on NewItemsUpdated. The subscriptions exist only while
 * the button is enabled.
 */
using System.Linq;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus.Components
{
	public class ShopButton : MonoBehaviour
	{
		[SerializeField] private GameObject newIcon;

		private readonly Subscriptions subscriptions = new Subscriptions();
		
		private void OnEnable()
		{
			CheckNewItems();
		
			subscriptions.
				Add(EventBus.Subscribe<ShopItemSelected>(e =>
				{
					// Deselection events are ignored; only a selection can clear an item's new
					// state.
					if (e.selected)
						CheckNewItems();
				})).
				Add(EventBus.Subscribe<NewItemsUpdated>(CheckNewItems));
		}

		private void OnDisable()
		{
			subscriptions.UnsubscribeAll();
		}

		private async void CheckNewItems()
		{
			// Hidden first, so the marker stays off while the item list is awaited.
			newIcon.SetActive(false);
			var gameItems = await UserService.GameItems.GetValue();
			newIcon.SetActive(gameItems.Any(x => x.IsNew));
		}
	}
}

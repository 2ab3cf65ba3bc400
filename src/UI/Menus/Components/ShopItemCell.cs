/*
 * Holds the visual parts of one shop entry, plus the GameItem it shows. The item is assigned at
 * runtime and is not serialized.
 */
using System;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Components
{
	public class ShopItemCell : MonoBehaviour
	{
		public Image iconImage;
		public Image backgroundImage;
		public Localize nameText;
		public Localize descriptionText;
		public Toggle toggle;
		public Text priceText;
		public Image coinImage;
		public Image buySuccessImage;
		public Image newImage;
		public Image premiumImage;

		[Obsolete("Use ShopItemCell.item")]
		[NonSerialized] public ShopItemInfo info;
		
		[NonSerialized] public GameItem item;

		/// <summary>
		/// Wraps the toggle's value change so the handler also receives this cell, letting one
		/// handler serve many cells. The caller must unsubscribe the returned subscription.
		/// </summary>
		public ISubscription OnSelect(Action<ShopItemCell, bool> action)
		{
			return toggle.onValueChanged.Subscribe(value => action(this, value));
		}
	}
}

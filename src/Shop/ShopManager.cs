/*
 * Scene singleton that builds a tree over the configured shop categories and resolves prices from
 * currency-keyed price maps. Awake must run before any query, because it links each category node
 * to its parent node and picks the single non-virtual currency as real money. The coin and price
 * methods scan a price map for the first key that matches a configured currency, and GetPrice
 * prefers premium prices over regular ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using PlayFab.ClientModels;
using UnityEngine;

namespace ElteVan.Mimicry.Shop
{
	public class ShopManager : SceneSingleton<ShopManager>
	{
		[SerializeField] private ShopCategoryInfo[] categories;
		[SerializeField] private List<ShopItemInfo> infos;
		[SerializeField] private CurrencyInfo[] currencies;

		private Dictionary<ShopCategoryInfo, Node<ShopCategoryInfo>> categoryNodes;

		private CurrencyInfo realMoney;

		private void Awake()
		{
			// ToDictionary throws on a repeated category, and the parent lookup below throws
			// KeyNotFoundException if a parent is not itself in categories.
			categoryNodes = categories
				.Select(info => new Node<ShopCategoryInfo>(info))
				.ToDictionary(node => node.Value);

			foreach (var category in categories)
			{
				var categoryNode = categoryNodes[category];
				var categoryParent = category.parentCategory;
				// Unity's object test, which is false for null and for a destroyed asset; root
				// categories get no parent.
				if (categoryParent)
				{
					var parentNode = categoryNodes[categoryParent];
					categoryNode.SetParent(parentNode);
				}
			}

			// Single throws unless exactly one configured currency is non-virtual.
			realMoney = currencies.Single(coin => !coin.isVirtual);
		}

		public List<ShopItemInfo> Infos => infos;

		/// <summary>
		/// False for a root category; a category outside the configured list throws from the
		/// dictionary lookup.
		/// </summary>
		public bool TryGetParentCategory(ShopCategoryInfo category, out ShopCategoryInfo result)
		{
			var parent = categoryNodes[category].Parent;
			result = parent?.Value;

			return result != null;
		}

		/// <summary>
		/// Returns the first child in the order the node keeps them; false for a leaf.
		/// </summary>
		public bool TryGetFirstChildCategory(ShopCategoryInfo category, out ShopCategoryInfo result)
		{
			var child = categoryNodes[category].Children.FirstOrDefault();
			result = child?.Value;

			return result != null;
		}

		public bool TryGetSupportedCoin(string code, out CurrencyInfo result)
		{
			return currencies.TryGetFirst(x => x.code == code, out result);
		}

		/// <summary>
		/// Walks the price map in its own enumeration order, not in the order of the currencies
		/// array, and returns the first key that has a configured currency; the real-money currency
		/// counts too, since it is in currencies.
		/// </summary>
		public bool TryGetSupportedCoin(Dictionary<string, uint> virtualCurrenciesPrices, out CurrencyInfo result)
		{
			foreach (var pair in virtualCurrenciesPrices)
			{
				if (currencies.TryGetFirst(x => x.code == pair.Key, out result))
				{
					return true;
				}
			}

			result = null;
			return false;
		}

		public bool HasRealMoneyPrice(Dictionary<string, uint> virtualCurrenciesPrices)
		{
			return virtualCurrenciesPrices.ContainsKey(realMoney.code);
		}

		public CurrencyInfo GetSupportedCoinOrNull(Dictionary<string, uint> virtualCurrenciesPrices)
		{
			foreach (var pair in virtualCurrenciesPrices)
			{
				if (currencies.TryGetFirst(x => x.code == pair.Key, out var result))
				{
					return result;
				}
			}

			return null;
		}

		public CurrencyInfo GetSupportedCoin(Dictionary<string, uint> virtualCurrenciesPrices)
		{
			if (!TryGetSupportedCoin(virtualCurrenciesPrices, out var result))
			{
				throw new ArgumentException(nameof(virtualCurrenciesPrices));
			}

			return result;
		}

		/// <summary>
		/// Throws ArgumentException when no bundled currency is configured; e.g. a bundle with 500
		/// of a configured currency returns 500.
		/// </summary>
		public uint GetCoinCount(CatalogItemBundleInfo bundle)
		{
			var coinInfo = GetSupportedCoin(bundle.BundledVirtualCurrencies);
			return bundle.BundledVirtualCurrencies[coinInfo.code];
		}

		/// <summary>
		/// Premium prices win and tag the price with "Premium" instead of storeId; otherwise the
		/// store item's own prices are used with the given storeId.
		/// </summary>
		public GameItemPrice GetPrice(StoreItem storeItem, string storeId)
		{
			var premiumPrices = storeItem.GetPremiumVirtualCurrenciesPrices();
			if (premiumPrices != null)
			{
				return GetPrice(premiumPrices, "Premium");
			}

			return GetPrice(storeItem.VirtualCurrencyPrices, storeId);
		}

		/// <summary>
		/// Same premium preference as the store overload, but a non-premium price carries a null
		/// store id.
		/// </summary>
		public GameItemPrice GetPrice(CatalogItem catalogItem)
		{
			var premiumPrices = catalogItem.GetPremiumVirtualCurrenciesPrices();
			if (premiumPrices != null)
			{
				return GetPrice(premiumPrices, "Premium");
			}

			return GetPrice(catalogItem.VirtualCurrencyPrices, null);
		}

		/// <summary>
		/// Null when no key matches a configured currency; otherwise the amount stored under the
		/// chosen currency's code.
		/// </summary>
		private GameItemPrice GetPrice(Dictionary<string, uint> virtualCurrenciesPrices, string storeId)
		{
			if (!TryGetSupportedCoin(virtualCurrenciesPrices, out var coinInfo))
			{
				return null;
			}

			return new GameItemPrice(virtualCurrenciesPrices[coinInfo.code], coinInfo, storeId);
		}
	}
}

/*
 * Holds the shared helpers for the data assets: currencies, lists of localized terms, and Asset,
 * which every builder uses to create and name a scriptable object.
 */
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.UI.Menus.Components;
using I2.Loc;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The game's data assets in their plainest working form, as the scenes would reference them.
    /// </summary>
    public static partial class Data
    {
        public static CurrencyInfo[] Currencies()
        {
            return new[]
            {
                Asset<CurrencyInfo>("Gold", c => (c.code, c.isVirtual, c.coinsShopTab, c.notEnoughTitle.mTerm) = ("GD", true, CoinsTab.TabGold, "notEnoughGold")),
                Asset<CurrencyInfo>("Silver", c => (c.code, c.isVirtual, c.coinsShopTab, c.notEnoughTitle.mTerm) = ("SL", true, CoinsTab.TabSilver, "notEnoughSilver")),
                Asset<CurrencyInfo>("RealMoney", c => (c.code, c.isVirtual) = ("RM", false))
            };
        }

        public static List<LocalizedString> Texts(params string[] terms)
        {
            // Makes one LocalizedString per term in argument order; passing no terms gives an
            // empty list.
            return terms.Select(term => new LocalizedString { mTerm = term }).ToList();
        }

        public static T Asset<T>(string name, System.Action<T> setup) where T : ScriptableObject
        {
            // Setup runs after the name is set, so it can read asset.name. Each call makes a new
            // instance, and callers with nothing to set pass an empty lambda.
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            setup(asset);
            return asset;
        }
    }
}

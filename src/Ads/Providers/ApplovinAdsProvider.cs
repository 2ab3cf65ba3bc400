/*
 * Declares a plain class with no members and no base type, so it cannot be used where an
 * AdsProvider is expected.
 */
using ElteVan.Mimicry.Shop.Events;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.ItemDataObjects;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Extensions.Values;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;
using GameItem = ElteVan.Mimicry.User.GameItem;

namespace ElteVan.Mimicry.Ads.Providers
{
    public class ApplovinAdsProvider
    {
    }
}

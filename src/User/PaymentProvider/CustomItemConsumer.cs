/*
 * Consumes a catalog item through a PlayFab function and announces the granted rewards on the
 * event bus; it only handles items whose catalog class is this consumer's own type name.
 */
using System.Threading.Tasks;
using ElteVan.Mimicry.Seasons.Events;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.User.PaymentProvider
{
    /// <summary>
    /// Payment provider for specific game items.
    /// </summary>
    public static class CustomItemConsumer
    {
        public static async Task ConsumeItem(GameItem item)
        {
            var result = await PlayFabFunctions.ConsumeItem(item.catalogItem.ItemId);
            EventBus.Dispatch(new ExpandedRewardsRewarded(result));
        }

        public static bool IsSupported(GameItem item) => item.catalogItem?.ItemClass == nameof(CustomItemConsumer);
    }
}

using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>A shop item was selected or deselected for preview.</summary>
    public class ShopItemSelected : IEvent
    {
        public readonly ShopItemInfo item;
        public readonly bool selected;

        public ShopItemSelected(ShopItemInfo item, bool selected)
        {
            this.item = item;
            this.selected = selected;
        }
    }
}

/*
 * Immutable event: the readonly item and selected flag are fixed at construction, selected being
 * false for a deselection.
 */
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>A shop cell was selected or deselected.</summary>
    public class GameItemSelected : IEvent
    {
        public readonly GameItem item;
        public readonly bool selected;

        public GameItemSelected(GameItem item, bool selected)
        {
            this.item = item;
            this.selected = selected;
        }
    }
}

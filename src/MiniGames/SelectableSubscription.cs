/*
 * Pairs a segment with one handler delegate and keeps both. Unsubscribe can then remove that exact
 * delegate instance from OnSelected.
 */
using ElteVan.Mimicry.Utility.Events.Subscriptions;

namespace ElteVan.Mimicry.MiniGames
{
    public class SelectableSubscription : ISubscription
    {
        private readonly ISelectable segment;
        private readonly System.Action onSegmentSelected;


        public SelectableSubscription(ISelectable segment, System.Action onSegmentSelected)
        {
            this.segment = segment;
            this.onSegmentSelected = onSegmentSelected;

            segment.OnSelected += onSegmentSelected;
        }

        public void Unsubscribe()
        {
            segment.OnSelected -= onSegmentSelected;
        }
    }
}

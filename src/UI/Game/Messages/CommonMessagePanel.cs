/*
 * Shows one message at a time: after the base setup in Awake, each CommonMessageShown event clears
 * the panel and adds that event's term, count and color as its only entry.
 */
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Game.Messages
{
    public class CommonMessagePanel : MessagePanelBase
    {
        protected override void Awake()
        {
            base.Awake();

            subscriptions.Add(EventBus.Subscribe<CommonMessageShown>(UpdateMessages));
        }

        private void UpdateMessages(CommonMessageShown args)
        {
            Clear();
            AddMessage(args.term, args.count, args.color);
        }
    }
}

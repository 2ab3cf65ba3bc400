/*
 * Keeps one handler attached to a QuickCommandsList's onMessageSended while the subscription is
 * held; the constructor adds it at once, and the stored list and action let Unsubscribe remove
 * that exact delegate.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;

namespace ElteVan.Mimicry.UI.Game.QuickCommands
{
    /// <summary>
    /// Adds the handler to the list's onMessageSended; Unsubscribe removes it.
    /// </summary>
    public class QuickCommandsListSubscription : ISubscription
    {
        private readonly QuickCommandsList list;
        private readonly Action<string> action;

        public QuickCommandsListSubscription(QuickCommandsList list, Action<string> action)
        {
            this.list = list;
            this.action = action;
            list.onMessageSended += action;
        }

        public void Unsubscribe() => list.onMessageSended -= action;
    }
}

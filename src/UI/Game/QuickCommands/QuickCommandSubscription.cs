/*
 * Keeps one handler attached to a QuickCommand's onCommandSended while the subscription is held;
 * the constructor adds it immediately, and the stored command and action let Unsubscribe remove
 * that same delegate.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;

namespace ElteVan.Mimicry.UI.Game.QuickCommands
{
    /// <summary>
    /// Adds the handler to the command's onCommandSended; Unsubscribe removes it.
    /// </summary>
    public class QuickCommandSubscription : ISubscription
    {
        private readonly QuickCommand command;
        private readonly Action<string> action;

        public QuickCommandSubscription(QuickCommand command, Action<string> action)
        {
            this.command = command;
            this.action = action;
            command.onCommandSended += action;
        }

        public void Unsubscribe() => command.onCommandSended -= action;
    }
}

/*
 * Tests of the static EventBus. They show that handlers run in subscription order, that a handler
 * removed during a dispatch is skipped, that removal by method group works, and that a throwing
 * handler does not stop the rest. xUnit builds a new instance per test, so calls starts out empty.
 * The bus is shared, however, so each test unsubscribes everything it added.
 */
using System.Collections.Generic;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using Xunit;

namespace Tests
{
    public class EventBusTests
    {
        private class Pinged : IEvent
        {
            public int Value;
        }

        private readonly List<string> calls = new();

        private void OnPinged(Pinged e) => calls.Add("method " + e.Value);

        [Fact]
        public void DeliversInOrderSkipsRemovedHandlersAndUnsubscribesByMethodGroup()
        {
            var subscriptions = new Subscriptions();
            ISubscription second = null;
            subscriptions
                .Add(EventBus.Subscribe<Pinged>(e =>
                {
                    calls.Add("first " + e.Value);
                    // During dispatch 1, the first handler removes the second, so the second never
                    // runs while the third still does.
                    second.Unsubscribe();
                }))
                .Add(second = EventBus.Subscribe<Pinged>(() => calls.Add("second")))
                .Add(EventBus.Subscribe<Pinged>(() => calls.Add("third")));
            EventBus.Subscribe<Pinged>(OnPinged);

            EventBus.Dispatch(new Pinged { Value = 1 });
            // A method group gives a new delegate here, yet it still removes the handler added
            // with OnPinged.
            EventBus.Unsubscribe<Pinged>(OnPinged);
            subscriptions.UnsubscribeAll();
            // Nothing is subscribed any more, so dispatch 2 adds no calls.
            EventBus.Dispatch(new Pinged { Value = 2 });

            Assert.Equal(new[] { "first 1", "third", "method 1" }, calls);
        }

        [Fact]
        public void FailingHandlerDoesNotStopTheOthers()
        {
            var subscriptions = new Subscriptions()
                .Add(EventBus.Subscribe<Pinged>(_ => throw new System.InvalidOperationException("boom")))
                .Add(EventBus.Subscribe<Pinged>(e => calls.Add("after " + e.Value)));

            // The first handler throws, yet Dispatch returns normally and the next handler still
            // receives 3.
            EventBus.Dispatch(new Pinged { Value = 3 });
            subscriptions.UnsubscribeAll();

            Assert.Equal(new[] { "after 3" }, calls);
        }
    }
}

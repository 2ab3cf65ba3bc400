/*
 * Tests of the observable helpers, run without the engine. One checks a cached value whose fetch
 * counter shows every refetch after invalidation or expiry. The other checks a mapped value that
 * recomputes when its mutable source changes.
 */
using System;
using System.Threading.Tasks;
using ElteVan.Mimicry.Utility.Observables;
using Xunit;

namespace Tests
{
    public class ObservableTests
    {
        [Fact]
        public async Task CachedValueIsFetchedAgainAfterExpiryOrInvalidation()
        {
            var fetches = 0;
            var cache = new CachedObservable<int>(() => Task.FromResult(++fetches), TimeSpan.FromMilliseconds(200));

            // A second read within the 200 ms expiry must reuse 1. Invalidate forces fetch 2, and
            // waiting 300 ms past the expiry gives fetch 3.
            Assert.Equal(1, await cache.GetValue());
            Assert.Equal(1, await cache.GetValue());
            await cache.Invalidate();
            Assert.Equal(2, await cache.GetValue());
            await Task.Delay(300);
            Assert.Equal(3, await cache.GetValue());
        }

        [Fact]
        public async Task MediatorRecomputesWhenASourceChanges()
        {
            var source = new MutableObservable<int>(2);
            var doubled = source.Map(value => value * 2);
            var seen = new TaskCompletionSource<int>();
            var subscription = doubled.Subscribe(value =>
            {
                // Only the value 10 (the source set to 5, then doubled) completes the task, so the
                // initial 4 is ignored.
                if (value == 10)
                {
                    seen.TrySetResult(value);
                }
            }, false);

            Assert.Equal(4, await doubled.GetValue());
            source.SetValue(5);

            // Up to 5 s are allowed for the recomputed value to reach the subscriber. GetValue
            // must then agree with it.
            Assert.Equal(10, await seen.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.Equal(10, await doubled.GetValue());
            subscription.Unsubscribe();
        }
    }
}

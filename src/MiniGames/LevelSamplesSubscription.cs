using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;

namespace ElteVan.Mimicry.MiniGames
{
    /// <summary>
    /// Attaches one checked handler to every level sample and detaches it in one call.
    /// </summary>
    public class LevelSamplesSubscription : ISubscription
    {
        private readonly Action<LevelSample> onLevelSampleChecked;

        private readonly LevelSample[] levelSamples;

        public LevelSamplesSubscription(LevelSample[] levelSamples, Action<LevelSample> onLevelSampleChecked)
        {
            this.levelSamples = levelSamples;
            this.onLevelSampleChecked = onLevelSampleChecked;

            foreach (var ls in levelSamples)
            {
                ls.OnLevelSampleChecked += this.onLevelSampleChecked;
            }
        }

        /// <summary>
        /// Removes the handler from the same samples it was added to.
        /// </summary>
        public void Unsubscribe()
        {
            foreach (var ls in levelSamples)
            {
                ls.OnLevelSampleChecked -= onLevelSampleChecked;
            }
        }
    }
}

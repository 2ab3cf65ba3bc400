/*
 * Forwards one TakeSamplesLevel's OnSampleClicked event, which passes the clicked LevelSample, to
 * a handler. Unsubscribe removes that stored handler from the level.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;

namespace ElteVan.Mimicry.MiniGames
{
    public class TakeSamplesLevelsSubscription : ISubscription
    {
        private readonly Action<LevelSample> onSampleClicked;

        private readonly TakeSamplesLevel takeSamplesLevel;

        public TakeSamplesLevelsSubscription(TakeSamplesLevel takeSamplesLevel, Action<LevelSample> onSampleClicked)
        {
            this.takeSamplesLevel = takeSamplesLevel;
            this.onSampleClicked = onSampleClicked;

            this.takeSamplesLevel.OnSampleClicked += this.onSampleClicked;
        }
        
        public void Unsubscribe()
        {
            takeSamplesLevel.OnSampleClicked -= onSampleClicked;
        }
    }
}

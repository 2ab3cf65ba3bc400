/*
 * Attaches one level-end handler, which receives a bool result, to every RepairElectricBoxLevel in
 * an array. Unsubscribe removes it from each of them, so one object holds and releases all the
 * level listeners.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;

namespace ElteVan.Mimicry.MiniGames
{
    public class ElectricBoxLevelsSubscription : ISubscription
    {
        private readonly Action<bool> onLevelEnd;

        private readonly RepairElectricBoxLevel[] repairElectricBoxLevels;

        public ElectricBoxLevelsSubscription(RepairElectricBoxLevel[] repairElectricBoxLevels, Action<bool> onLevelEnd)
        {
            this.repairElectricBoxLevels = repairElectricBoxLevels;
            this.onLevelEnd = onLevelEnd;

            foreach (var r in repairElectricBoxLevels)
            {
                r.OnLevelEnd += onLevelEnd;
            }
        }

        public void Unsubscribe()
        {
            foreach (var r in repairElectricBoxLevels)
            {
                r.OnLevelEnd -= onLevelEnd;
            }
        }
    }
}

/*
 * Serializable state of one task instance: its name, pickup and apply locations, how many actions
 * it needs and have been completed, and its current state.
 */
using System;
using System.Diagnostics;

namespace ElteVan.Mimicry.Game.Tasks
{

    [Serializable]
    [DebuggerDisplay("{name} ({pickupLocation}) - {state}")]
    public class GameTask
    {

        public string name;
        public string pickupLocation;
        public string applyLocation;
        public int actionCount;
        public int completedActionCount;
        public GameTaskState state;

    }
}

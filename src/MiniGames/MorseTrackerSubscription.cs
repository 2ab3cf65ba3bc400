/*
 * Connects the given handlers to one MorseTracker's OnCheck event, which passes a bool and the
 * checked MorseTrackObject, and to its OnChecking event. Unsubscribe disconnects both using the
 * stored delegates.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;

namespace ElteVan.Mimicry.MiniGames
{
    public class MorseTrackerSubscription : ISubscription
    {
        private readonly MorseTracker morseTracker;
        private readonly Action<bool, MorseTrackObject> onCheck;
        private readonly Action<MorseTrackObject> onChecking;
        
        public MorseTrackerSubscription(MorseTracker morseTracker, Action<bool, MorseTrackObject> onCheck, 
                                        Action<MorseTrackObject> onChecking)
        {
            this.morseTracker = morseTracker;
            this.onCheck = onCheck;
            this.onChecking = onChecking;
            
            morseTracker.OnCheck += this.onCheck;
            morseTracker.OnChecking += this.onChecking;
        }

        public void Unsubscribe()
        {
            morseTracker.OnCheck -= onCheck;
            morseTracker.OnChecking -= onChecking;
        }
    }
}

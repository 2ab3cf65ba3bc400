/*
 * Attaches four handlers to one MorseTrack: track end with a bool result, failure with an int, and
 * both successful segment and checking start with a MorseSymbols value. Unsubscribe removes the
 * same four delegates. They are stored in fields because removing a handler requires the instance
 * that was added.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;

namespace ElteVan.Mimicry.MiniGames
{
    public class MorseTrackSubscription : ISubscription
    {
        private readonly MorseTrack morseTrack;
        private readonly Action<bool> onTrackEnd;
        private readonly Action<int> onFail;
        private readonly Action<MorseTrack.MorseSymbols> onSuccessSegment;
        private readonly Action<MorseTrack.MorseSymbols> onCheckingStart;
        
        public MorseTrackSubscription(MorseTrack morseTrack, Action<bool> onTrackEnd, Action<int> onFail, 
                                        Action<MorseTrack.MorseSymbols> onSuccessSegment, Action<MorseTrack.MorseSymbols> onCheckingStart)
        {
            this.morseTrack = morseTrack;
            this.onTrackEnd = onTrackEnd;
            this.onFail = onFail;
            this.onSuccessSegment = onSuccessSegment;
            this.onCheckingStart = onCheckingStart;
            
            morseTrack.OnTrackEnd += this.onTrackEnd;
            morseTrack.OnFail += this.onFail;
            morseTrack.OnSuccessSegment += this.onSuccessSegment;
            morseTrack.OnCheckingStart += this.onCheckingStart;
        }

        public void Unsubscribe()
        {
            morseTrack.OnTrackEnd -= onTrackEnd;
            morseTrack.OnFail -= onFail;
            morseTrack.OnSuccessSegment -= onSuccessSegment;
            morseTrack.OnCheckingStart -= onCheckingStart;
        }
    }
}

/*
 * An event bus message carrying the Sound to play; SoundOnValueChange dispatches one when a UI
 * control's value changes.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Audio.Events
{
    public class SoundRequested : IEvent
    {
        public readonly Sound sound;

        public SoundRequested(Sound sound)
        {
            this.sound = sound;
        }
    }
}

using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>The light glitch effect started or stopped.</summary>
    public class LightGlitchChanged : IEvent
    {
        public readonly bool active;

        public LightGlitchChanged(bool active)
        {
            this.active = active;
        }
    }
}

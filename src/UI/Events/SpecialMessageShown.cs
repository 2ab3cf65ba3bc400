using ElteVan.Mimicry.UI.Game.Messages;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>A special banner; a null message keeps the banner's own text.</summary>
    public class SpecialMessageShown : IEvent
    {
        public readonly SpecialMessageType type;
        public readonly string message;

        public SpecialMessageShown(SpecialMessageType type, string message)
        {
            this.type = type;
            this.message = message;
        }
    }
}

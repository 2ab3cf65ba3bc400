using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>The name shown for the watched player changed.</summary>
    public class PlayerNameChanged : IEvent
    {
        public readonly string currentName;

        public PlayerNameChanged(string currentName)
        {
            this.currentName = currentName;
        }
    }
}

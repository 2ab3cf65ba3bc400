using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>A flag was picked in the flag menu.</summary>
    public class FlagSelected : IEvent
    {
        public readonly string name;

        public FlagSelected(string name)
        {
            this.name = name;
        }
    }
}

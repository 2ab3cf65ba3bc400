using ElteVan.Mimicry.Utility.Events;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>A hair colour was picked in the character editor.</summary>
    public class HairColorChanged : IEvent
    {
        public readonly Color color;

        public HairColorChanged(Color color)
        {
            this.color = color;
        }
    }
}

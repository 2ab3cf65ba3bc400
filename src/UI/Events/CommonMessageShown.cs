using ElteVan.Mimicry.Utility.Events;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>A common HUD message: a localization term, the number for its placeholder and its colour.</summary>
    public class CommonMessageShown : IEvent
    {
        public readonly string term;
        public readonly int count;
        public readonly Color color;

        public CommonMessageShown(string term, Color color) : this(term, 0, color)
        {
        }

        public CommonMessageShown(string term, int count, Color color)
        {
            this.term = term;
            this.count = count;
            this.color = color;
        }
    }
}

using ElteVan.Mimicry.Utility.Events;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>A main HUD message: a localization term and its colour.</summary>
    public class MainMessageShown : IEvent
    {
        public readonly string term;
        public readonly Color color;

        public MainMessageShown(string term, Color color)
        {
            this.term = term;
            this.color = color;
        }
    }
}

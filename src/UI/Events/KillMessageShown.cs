using ElteVan.Mimicry.Utility.Events;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>A kill message with both nick names and the weapon icon.</summary>
    public class KillMessageShown : IEvent
    {
        public readonly string killer;
        public readonly string victim;
        public readonly Sprite icon;

        public KillMessageShown(string killer, string victim, Sprite icon)
        {
            this.killer = killer;
            this.victim = victim;
            this.icon = icon;
        }
    }
}

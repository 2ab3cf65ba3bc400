/*
 * Immutable event that holds the killer and the victim as SpawnedCharacter objects plus an icon
 * Sprite, all three fixed once by the constructor.
 */
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility.Events;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>A deathmatch kill-feed line.</summary>
    public class KillMessageDeathmatchShown : IEvent
    {
        public readonly SpawnedCharacter killer;
        public readonly SpawnedCharacter victim;
        public readonly Sprite icon;

        public KillMessageDeathmatchShown(SpawnedCharacter killer, SpawnedCharacter victim, Sprite icon)
        {
            this.killer = killer;
            this.victim = victim;
            this.icon = icon;
        }
    }
}

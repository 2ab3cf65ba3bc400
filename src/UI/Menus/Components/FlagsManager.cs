/*
 * Holds inspector-assigned flag sprites, finds one by sprite name with a default sprite as
 * fallback, and can pick a random common flag.
 */
using System;
using System.Linq;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus.Components
{
    public class FlagsManager : MonoBehaviour
    {
        [SerializeField]
        private Sprite[] flags;

        [SerializeField]
        private Sprite[] specialFlags;

        [SerializeField]
        private Sprite defaultFlag;

        public Sprite[] CommonFlags => flags;

        public Sprite[] SpecialFlags => specialFlags;

        /// <summary>
        /// Common flags are searched before special ones, so a name found in both resolves to the
        /// common sprite. No match returns defaultFlag.
        /// </summary>
        public Sprite GetOrDefault(string flagName) =>
            flags.Concat(this.specialFlags).TryGetFirst(sprite => sprite.name == flagName, out var flag)
                ? flag
                : defaultFlag;

        public Sprite GetRandomFlag() => flags.Random();
    }
}

using System.Collections.Generic;
using ElteVan.Mimicry.Character.Abilities;
using Opsive.UltimateCharacterController.Character.Abilities;

namespace Host
{
    public static partial class Data
    {
        /// <summary>
        /// The character abilities' tuning: freezing, stunning.
        /// </summary>
        public static IEnumerable<(string, object)> AbilityValues(Ability ability)
        {
            return ability switch
            {
                Freezing => new (string, object)[] { ("freezingTime", 4f), ("unfreezingTime", 2f), ("freezingDamage", 5f), ("frequencyDamage", 1f) },
                Stunning => new (string, object)[] { ("bonusTime", 0.5f) },
                _ => new (string, object)[0]
            };
        }
    }
}

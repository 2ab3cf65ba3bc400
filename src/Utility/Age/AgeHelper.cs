using System;
using System.Collections.Generic;

namespace ElteVan.Mimicry.Utility.Age
{
    /// <summary>
    /// Age groups for matchmaking: under 13 children, 13 to 17 teenagers, then adults.
    /// </summary>
    public static class AgeHelper
    {
        public static AgeCategory GetCategory(this int age) =>
            age < 13 ? AgeCategory.Children : age < 18 ? AgeCategory.Teenagers : AgeCategory.Adults;

        /// <summary>
        /// The player's own group gets the full weight, the next group half, the farthest none.
        /// </summary>
        public static Dictionary<AgeCategory, float> GetWeightsForAge(int age, float weight)
        {
            var own = (int)age.GetCategory();
            var weights = new Dictionary<AgeCategory, float>();
            foreach (AgeCategory category in Enum.GetValues(typeof(AgeCategory)))
            {
                weights[category] = weight * (1f - Math.Abs((int)category - own) / 2f);
            }

            return weights;
        }
    }
}

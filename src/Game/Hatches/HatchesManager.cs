/*
 * Picks which hatches are open in each round and closes them all again on reset. A shuffled order
 * decides which hatches are open.
 */
using System.Linq;
using ElteVan.Mimicry.Objects;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ElteVan.Mimicry.Game.Hatches
{
    public class HatchesManager : SceneSingleton<HatchesManager>, IResettable
    {
        [SerializeField] private int hatchCount = 1;
        [SerializeField] private Hatch[] hatches;

        /// <summary>
        /// Walks the shuffled hatches and enables the first hatchCount of them. For example, with 3
        /// hatches and hatchCount 1, exactly one random hatch opens. If hatchCount is equal to or
        /// larger than the array length, every hatch opens.
        /// </summary>
        public void EnableRandomHatches()
        { 
            var index = 0;            
            foreach (var hatch in hatches.Shuffle())
                hatch.enabled = index++ < hatchCount;
        }
        
        /// <summary>
        /// Returns the first enabled hatch in inspector order, or null when none is open.
        /// </summary>
        public Hatch GetActiveHatch() => hatches.FirstOrDefault(x => x.enabled);
        
        public void Reset()
        {
            foreach (var hatch in hatches)
                hatch.enabled = false;
        }
    }
}

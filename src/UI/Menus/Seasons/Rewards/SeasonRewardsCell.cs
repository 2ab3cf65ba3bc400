/*
 * Groups one season level's free and premium reward slots with a label showing that level.
 * SeasonRewardsMenu sets the level to the index plus one, so the first row reads 1.
 */
using TMPro;
using UnityEngine;
#nullable enable

namespace ElteVan.Mimicry.UI.Menus.Seasons.Rewards
{
#pragma warning disable IDE1006 // Naming Styles
    public class SeasonRewardsCell : MonoBehaviour
    {
        [SerializeField] private TMP_Text levelText = default!;
        [SerializeField] private SeasonRewardCell freeCell = default!;
        [SerializeField] private SeasonRewardCell premiumCell = default!;

        public SeasonRewardCell FreeCell => freeCell;
        public SeasonRewardCell PremiumCell => premiumCell;

        public void SetLevel(int level)
        {
            levelText.text = $"{level}";
        }
    }
#pragma warning restore IDE1006 // Naming Styles
}

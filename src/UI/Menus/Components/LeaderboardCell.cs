/*
 * View holder for one leaderboard row: place, player name, flag image, level and XP fields.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Components
{
    public class LeaderboardCell : MonoBehaviour
    {
        public TMP_Text placeText;
        public TMP_Text nameText;
        public Image flagImage;
        public TMP_Text levelText;
        public TMP_Text xpText;
    }
}

/*
 * Deathmatch leaderboard row whose properties pass name, flag sprite, kill count, death count and
 * XP straight through to serialized text and image components. It keeps no state of its own.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Game.Screens
{
    public class LeaderboardDeathmatchCell : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text playerName;
        [SerializeField]
        private Image country;
        [SerializeField]
        private TMP_Text killings;
        [SerializeField]
        private TMP_Text death;
        [SerializeField]
        private TMP_Text xpCount;

        public string PlayerName
        {
            set => playerName.text = value;
            get => playerName.text;
        }
        public Sprite Flag
        {
            set => country.sprite = value;
            get => country.sprite;
        }
        /// <summary>
        /// Kill and death counts exist only as the displayed text, so reading them returns the last
        /// string set, not a number.
        /// </summary>
        public string Killings
        {
            set => killings.text = value;
            get => killings.text;
        }
        public string Death
        {
            set => death.text = value;
            get => death.text;
        }
        public string XpCount
        {
            set => xpCount.text = value;
            get => xpCount.text;
        }
    }
}

/*
 * Exposes one leaderboard row's name, flag, level and XP widgets as properties that read and write
 * the UI components directly. Callers set display strings and a sprite without reaching the
 * widgets themselves.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Game.Screens
{
    public class LeaderboardCell : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text playerName;
        [SerializeField]
        private Image country;
        [SerializeField]
        private TMP_Text level;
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
        /// Level and XP are held only as displayed text, so any number formatting is left to the
        /// caller.
        /// </summary>
        public string Level
        {
            set => level.text = value;
            get => level.text;
        }
        public string XpCount
        {
            set => xpCount.text = value;
            get => xpCount.text;
        }
    }
}

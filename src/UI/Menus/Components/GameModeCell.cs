/*
 * Plain view holder pairing a game mode with the toggle that selects it and a button for its
 * rules.
 */
using ElteVan.Mimicry.Game.Modes;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Components
{
    public class GameModeCell : MonoBehaviour
    {
        public GameMode mode;
        public Toggle toggle;
        public Button rulesButton;
    }
}

/*
 * View holder pairing a map and a game mode with the toggle that selects that combination and a
 * button for its info.
 */
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Components
{
    public class MapModeCell : MonoBehaviour
    {
        public SceneType map;
        public GameMode mode;
        public Toggle toggle;
        public Button infoButton;
    }
}

/*
 * An asset that pairs a map's gameplay scene with its team menu scene, along with a localized
 * title, a localized description and a cover image.
 */
using I2.Loc;
using UnityEngine;

namespace ElteVan.Mimicry.Game.Levels
{
    [CreateAssetMenu(menuName = "Mimicry/Map Info", fileName = "Map")]
    public class MapInfo : ScriptableObject
    {
        public SceneType mapScene;
        public SceneType teamMenuScene;
        public LocalizedString title;
        public LocalizedString description;
        public Sprite cover;
    }
}

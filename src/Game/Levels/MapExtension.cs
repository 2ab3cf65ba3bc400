/*
 * Turns a scene value into its Addressables scene names by reading the SceneNameAttribute on its
 * enum field. The scenes array lists the maps used for random picks.
 */
using ElteVan.Mimicry.Utility.Extensions;

namespace ElteVan.Mimicry.Game.Levels
{
    public static class MapExtension
    {
        /// <summary>
        /// Pool for random map choice in Deathmatch and unrecognised modes. It is kept separately
        /// from the maps configured on LevelManager.
        /// </summary>
        public static readonly SceneType[] scenes =
        {
            SceneType.PolarBase,
            SceneType.School,
            SceneType.Space
        };
        
        /// <summary>
        /// Each SceneType value passed here is expected to carry a SceneNameAttribute.
        /// </summary>
        public static string GetPrimarySceneName(this SceneType scene) => 
            scene.GetAttribute<Attributes.SceneNameAttribute>().PrimarySceneName;
        
        public static string[] GetSecondarySceneNames(this SceneType scene) => 
            scene.GetAttribute<Attributes.SceneNameAttribute>().SecondarySceneNames;
    }
}

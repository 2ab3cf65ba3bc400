/*
 * A field attribute that ties a scene value to one main scene name and any number of extra scene
 * names that load alongside it.
 */
using System;

namespace ElteVan.Mimicry.Game.Levels.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SceneNameAttribute : Attribute
    {
        public string PrimarySceneName { get; }
        public string[] SecondarySceneNames { get; }

        /// <summary>
        /// With no extra names, params leaves SecondarySceneNames as an empty array, not null.
        /// </summary>
        public SceneNameAttribute(string primarySceneName, params string[] secondarySceneNames)
        {
            PrimarySceneName = primarySceneName;
            SecondarySceneNames = secondarySceneNames;
        }
    }
}

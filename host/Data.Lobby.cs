using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Shop;
using UnityEngine;

namespace Host
{
    public static partial class Data
    {
        /// <summary>
        /// One map entry per playable map, with its team-menu scene.
        /// </summary>
        public static MapInfo[] Maps()
        {
            return new[]
            {
                Map(SceneType.PolarBase, SceneType.PolarBaseTeamMenu),
                Map(SceneType.School, SceneType.SchoolTeamMenu),
                Map(SceneType.Space, SceneType.SpaceTeamMenu)
            };
        }

        private static MapInfo Map(SceneType map, SceneType teamMenu)
        {
            return Asset<MapInfo>(map.ToString(), m =>
            {
                (m.mapScene, m.teamMenuScene) = (map, teamMenu);
                m.title = new I2.Loc.LocalizedString { mTerm = map.ToString() };
                m.description = new I2.Loc.LocalizedString { mTerm = map + "Description" };
            });
        }

        /// <summary>
        /// The plainest wardrobe a bot draws from: a head and hair per gender, each in the given
        /// category (the scene's categories are one placeholder asset).
        /// </summary>
        public static ShopItemInfo[] BotSkins(ShopCategoryInfo category)
        {
            return new ShopItemInfo[]
            {
                Asset<HeadInfo>("HeadMan", s => (s.gender, s.category) = (Gender.Man, category)),
                Asset<HairInfo>("HairMan", s => (s.gender, s.category) = (Gender.Man, category)),
                Asset<HeadInfo>("HeadWoman", s => (s.gender, s.category) = (Gender.Woman, category)),
                Asset<HairInfo>("HairWoman", s => (s.gender, s.category) = (Gender.Woman, category))
            };
        }
    }
}

using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Shop;
using System.Linq;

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

        public static ElteVan.Mimicry.Game.Modes.GameModeInfo[] Modes()
        {
            return System.Enum.GetValues<ElteVan.Mimicry.Game.Modes.GameMode>()
                .Select(mode => Asset<ElteVan.Mimicry.Game.Modes.GameModeInfo>(mode.ToString(), m => (m.mode, m.title) = (mode, new I2.Loc.LocalizedString { mTerm = mode.ToString() })))
                .ToArray();
        }

        /// <summary>
        /// What a bot draws its look from: a head and hair per gender where the wardrobe has none,
        /// and one piece in each clothing category.
        /// </summary>
        public static void BotSkins(SkinManager manager)
        {
            if (!manager.Skins.OfType<HeadInfo>().Any())
            {
                foreach (var gender in new[] { Gender.Man, Gender.Woman })
                {
                    manager.Skins.Add(Asset<HeadInfo>("Head" + gender, h => (h.category, h.gender) = (manager.HeadCategory, gender)));
                    manager.Skins.Add(Asset<HairInfo>("Hair" + gender, h => (h.category, h.gender) = (manager.HairCategory, gender)));
                }
            }
            foreach (var category in ClothingCategories(manager))
            {
                manager.Skins.Add(Asset<ClothingItemInfo>("Bot" + category.name, i => i.category = category));
            }
        }

        /// <summary>
        /// The categories a bot wears, without repeats (unset categories share one placeholder).
        /// </summary>
        public static ShopCategoryInfo[] ClothingCategories(SkinManager manager)
        {
            return new[]
            {
                manager.SuitCategory, manager.BodyCategory, manager.LegsCategory, manager.FootCategory, manager.MaskCategory,
                manager.HatCategory, manager.GlassesCategory
            }.Distinct().ToArray();
        }
    }
}

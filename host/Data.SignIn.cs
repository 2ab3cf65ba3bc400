using System.Collections.Generic;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.Utility.Localization;
using I2.Loc;

namespace Host
{
    public static partial class Data
    {
        /// <summary>
        /// The plainest wardrobe SkinManager needs for a default look: head and hair categories, a
        /// head and a hair for each gender and a second woman's hair; the man's head and both hairs (each gender's default) are the default skins.
        /// </summary>
        public static void Skins(SkinManager manager)
        {
            var head = Asset<ShopCategoryInfo>("Head", _ => { });
            var hair = Asset<ShopCategoryInfo>("Hair", _ => { });
            var items = new List<ShopItemInfo>();
            foreach (var gender in new[] { Gender.Man, Gender.Woman })
            {
                items.Add(Asset<HeadInfo>("Head" + gender, h => (h.category, h.gender) = (head, gender)));
                items.Add(Asset<HairInfo>("Hair" + gender, h => (h.category, h.gender) = (hair, gender)));
            }
            items.Add(Asset<HairInfo>("HairWomanLong", h => (h.category, h.gender) = (hair, Gender.Woman)));
            Scenes.Set(manager, "headCategory", head);
            Scenes.Set(manager, "hairCategory", hair);
            Scenes.Set(manager, "skins", items);
            Scenes.Set(manager, "defaultSkins", new[] { items[0], items[1], items[3] });
        }

        /// <summary>
        /// Each player-facing string without a term reads as its field's name (a term with no
        /// translation reads as itself).
        /// </summary>
        public static void Terms(LocalizedStrings strings)
        {
            foreach (var field in typeof(LocalizedStrings).GetFields())
            {
                if (field.GetValue(strings) is LocalizedString text && string.IsNullOrEmpty(text.mTerm))
                {
                    text.mTerm = field.Name;
                }
            }
        }
    }
}

using System.Collections.Generic;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Shop;

namespace Host
{
    public static partial class Data
    {
        /// <summary>
        /// The plainest wardrobe SkinManager needs for a default look: head and hair categories, a
        /// head and a hair for each gender; the man's are the default skins.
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
            Scenes.Set(manager, "headCategory", head);
            Scenes.Set(manager, "hairCategory", hair);
            Scenes.Set(manager, "skins", items);
            Scenes.Set(manager, "defaultSkins", items.GetRange(0, 2).ToArray());
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Seasons.Rewards;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.UI.Menus.SpecialOffers;
using UnityEngine;

namespace Host
{
    public static partial class Data
    {
        /// <summary>
        /// The shop's plainest data, matching the catalog in TitleData.json: one item per wardrobe
        /// category, the monsters, premium, the monster coupon, a chest, an offer and a coin bundle
        /// per currency. Categories are named after the shop menu's tabs.
        /// </summary>
        public sealed class ShopData
        {
            public readonly Dictionary<string, ShopCategoryInfo> Categories = new();
            public readonly List<ShopItemInfo> Items = new();
            public ShopItemInfo Item(string name) => Items.Single(item => item.name == name);
        }

        public static ShopData Shop(SkinManager skins)
        {
            var shop = new ShopData();
            ShopCategoryInfo Category(string name, ShopCategoryInfo parent = null) =>
                shop.Categories[name] = Asset<ShopCategoryInfo>(name, c => c.parentCategory = parent);
            var cloth = Category("TabCloth");
            foreach (var name in new[] { "Suit", "Hat", "Mask", "Glasses", "Body", "Legs", "Foot" })
            {
                Category(name, cloth);
            }
            foreach (var name in new[] { "TabMonster", "TabGame", "TabChest", "TabOffer", "silver", "gold" })
            {
                Category(name);
            }
            foreach (var skin in skins.Skins)
            {
                shop.Categories[skin.category.name] = skin.category;
            }
            foreach (var category in shop.Categories.Values.Where(c => c.parentCategory && !shop.Categories.ContainsValue(c.parentCategory)))
            {
                category.parentCategory = null;
            }
            T Item<T>(string name, string category) where T : ShopItemInfo
            {
                var item = Asset<T>(name, i => (i.category, i.shopIcon) = (shop.Categories[category], new Sprite { name = name }));
                shop.Items.Add(item);
                return item;
            }
            foreach (var (name, category) in new[]
            {
                ("Shirt", "Body"), ("Jeans", "Legs"), ("Sneakers", "Foot"), ("Hoodie", "Body"), ("Cowboy", "Hat"),
                ("Bandana", "Mask"), ("Shades", "Glasses"), ("Tuxedo", "Suit")
            })
            {
                Item<ClothingItemInfo>(name, category);
            }
            foreach (var name in new[] { "Strong", "Fast", "Tenacious", "Insectum" })
            {
                Item<ShopItemInfo>(name, "TabMonster");
            }
            foreach (var (name, category) in new[]
            {
                ("Premium", "TabGame"), ("MonsterCoupon", "TabGame"), ("Bronze", "TabChest"), ("offer_gold_50_silver_500", "TabOffer"),
                ("SilverPack", "silver"), ("GoldPack", "gold"), ("GoldOffer", "TabOffer")
            })
            {
                Item<ShopItemInfo>(name, category);
            }
            return shop;
        }

        /// <summary>
        /// The wardrobe: the sign-in path's heads and hair with the clothing items; shirt, jeans and
        /// sneakers are worn by default.
        /// </summary>
        public static void Wardrobe(SkinManager manager, ShopData shop)
        {
            var clothing = shop.Items.OfType<ClothingItemInfo>().ToList();
            manager.Skins.AddRange(clothing);
            Scenes.Set(manager, "defaultSkins", manager.DefaultSkins.Concat(clothing.Take(3)).ToArray());
            Scenes.Set(manager, "clothingCategory", shop.Categories["TabCloth"]);
            // Head and hair are worn as clothing is (the skin controller passes the clothing's children on).
            manager.HeadCategory.parentCategory = manager.HairCategory.parentCategory = shop.Categories["TabCloth"];
            foreach (var name in new[] { "Suit", "Hat", "Mask", "Glasses", "Body", "Legs", "Foot", "Monster" })
            {
                Scenes.Set(manager, char.ToLowerInvariant(name[0]) + name.Substring(1) + "Category", shop.Categories[name == "Monster" ? "TabMonster" : name]);
            }
        }

        /// <summary>
        /// Rules pages per mode: each section's term and page terms.
        /// </summary>
        public static ElteVan.Mimicry.UI.Menus.RuleInfo[] Rules(params (string section, string page)[] pages) => pages
            .Select(page => new ElteVan.Mimicry.UI.Menus.RuleInfo
            {
                section = new I2.Loc.LocalizedString { mTerm = page.section }, description = new I2.Loc.LocalizedString { mTerm = page.page }
            })
            .ToArray();

        /// <summary>
        /// One reward info per reward kind; chests per chest type, skins per skin (the season's Tuxedo).
        /// </summary>
        public static List<RewardInfo> Rewards() => new[] { RewardType.Silver, RewardType.Gold, RewardType.XpSeason, RewardType.Jeton }
            .Select(type => (type, (string)null)).Concat(new[] { "Free", "Bronze" }.Select(id => (RewardType.Chest, id))).Append((RewardType.Skin, "unknown")).Append((RewardType.Skin, "Tuxedo"))
            .Select(reward => Asset<RewardInfo>(reward.Item1.ToString(), info => (info.type, info.id, info.icon) = (reward.Item1, reward.Item2, new Sprite { name = reward.Item1 + "Icon" })))
            .ToList();

        /// <summary>
        /// The gold offer: the gold pack for less, as the server's current offer names it.
        /// </summary>
        public static GoldOfferConfig[] GoldOffers(ShopData shop)
        {
            shop.Item("GoldOffer").storeId = "GoldOffer";
            return new[] { new GoldOfferConfig { offerItemInfo = shop.Item("GoldOffer"), originalItemInfo = shop.Item("GoldPack") } };
        }

        public static SpecialOfferConfig[] Offers(ShopData shop) => new[] { new SpecialOfferConfig { info = shop.Item("offer_gold_50_silver_500"), profit = 3, rewardOverrides = new SpecialOfferRewardOverride[0] } };
    }
}

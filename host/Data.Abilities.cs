using ElteVan.Mimicry.Shop;
using Opsive.Shared.Inventory;

namespace Host
{
    public static partial class Data
    {
        /// <summary>
        /// The items, weapons and suits the human abilities spend, wield or wear; one set per map, shared by its characters.
        /// </summary>
        public class AbilityItems
        {
            public ItemDefinitionBase AidKit = Asset<Opsive.UltimateCharacterController.Inventory.ItemType>("AidKit", _ => { });
            public ItemDefinitionBase EnergyDrink = Asset<Opsive.UltimateCharacterController.Inventory.ItemType>("EnergyDrink", _ => { });
            public Opsive.UltimateCharacterController.Inventory.ItemType[] Weapons = WeaponItems();
            public Opsive.UltimateCharacterController.Inventory.ItemType[] Rounds = WeaponItems("Ammo");
            public ItemDefinitionBase Flamethrower => Weapons[2];
            public ItemDefinitionBase Pistol => Weapons[0];
            public ShopItemInfo Suit = Asset<ShopItemInfo>("SpaceSuit", _ => { });
            public ShopItemInfo PremiumSuit = Asset<ShopItemInfo>("SpaceSuitGlow", _ => { });
        }
    }
}

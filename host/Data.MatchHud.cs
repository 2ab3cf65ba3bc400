using System.Linq;
using Opsive.UltimateCharacterController.Inventory;

namespace Host
{
    public static partial class Data
    {
        /// <summary>
        /// The weapons' item definitions, named as the holders' pickups (their rounds' with the suffix "Ammo").
        /// </summary>
        public static ItemType[] WeaponItems(string suffix = "")
        {
            return new[] { "pistol", "shotgun", "flamethrower", "rifle" }.Select(name => Asset<ItemType>(name + suffix, _ => { })).ToArray();
        }
    }
}

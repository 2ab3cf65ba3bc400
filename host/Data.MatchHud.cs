using System.Linq;
using Opsive.UltimateCharacterController.Inventory;

namespace Host
{
    public static partial class Data
    {
        /// <summary>
        /// The weapons' item definitions, named as the holders' pickups.
        /// </summary>
        public static ItemType[] WeaponItems()
        {
            return new[] { "pistol", "shotgun", "flamethrower", "rifle" }.Select(name => Asset<ItemType>(name, _ => { })).ToArray();
        }
    }
}

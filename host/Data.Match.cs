using System.Linq;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.Objects.Weapons;
using I2.Loc;

namespace Host
{
    public static partial class Data
    {
        public static GameModeInfo[] Modes()
        {
            return new[] { GameMode.Default, GameMode.Deathmatch }
                .Select(mode => Asset<GameModeInfo>(mode.ToString(), info => (info.mode, info.title) = (mode, new LocalizedString { mTerm = mode.ToString() }))).ToArray();
        }

        /// <summary>
        /// The weapons a classic round places, one row per character count.
        /// </summary>
        public static WeaponConfigItem[] Weapons()
        {
            return Enumerable.Range(1, 9).Select(count => new WeaponConfigItem
            {
                playerCount = count, pistolCount = (count + 1) / 2, shotgunCount = count / 3, flamethrowerCount = count / 4, rifleCount = count / 5
            }).ToArray();
        }

        public static TaskInfo[] Tasks()
        {
            return Enumerable.Range(1, 6).Select(i => Asset<TaskInfo>("Task" + i, task =>
            {
                task.pickupDescription = new LocalizedString { mTerm = "Tasks/Pickup" + i };
                task.activateDescription = new LocalizedString { mTerm = "Tasks/Activate" + i };
            })).ToArray();
        }
    }
}

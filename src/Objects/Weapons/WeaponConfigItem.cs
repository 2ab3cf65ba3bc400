/*
 * Inspector-editable counts of pistols, shotguns, flamethrowers and rifles for a given player
 * count.
 */
using System;

namespace ElteVan.Mimicry.Objects.Weapons
{
    [Serializable]
    public class WeaponConfigItem
    {
        public int playerCount;

        public int pistolCount;
        
        public int shotgunCount;
        
        public int flamethrowerCount;
        
        public int rifleCount;
    }
}

/*
 * Keeps a capped, repeating supply of random weapons in the deathmatch holders. GenerateWeapons
 * restarts the "DeathmatchWeapon" timer, and the tick handler calls GenerateWeapons again when
 * that timer reaches zero, so the cycle repeats every weaponGenerateTime. Only the master then
 * tops up the holders with random weapon types. Start and HideAll empty every holder.
 */
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Timer;
using Photon.Pun;
using System.Linq;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Weapons
{
    public class WeaponManagerDeathmatch : SceneSingleton<WeaponManagerDeathmatch>
    {
        [SerializeField] private WeaponHolder[] holders;
        [SerializeField] private int maxWeaponsCount;

        private readonly Subscriptions subscriptions = new();
        private TimerManager TimerManager => SceneSingleton<TimerManager>.Instance;

        private void Awake()
        {
            subscriptions.Add(TimerManager.OnTick("DeathmatchWeapon", OnDeathmatchWeaponTimer));
        }

        private void Start()
        {
            holders.ForEach(x => x.DeactivateAll());
        }

        private void OnDeathmatchWeaponTimer(int time)
        {
            if (time == 0)
            {
                GenerateWeapons();
            }
        }

        public void HideAll()
        {
            holders.ForEach(x => x.DeactivateAll());
        }

        public void GenerateWeapons()
        {
            // The timer restarts before the master check, so clients that are not the master keep
            // the same countdown running.
            TimerManager.StartTimer("DeathmatchWeapon", Configuration.weaponGenerateTime);
            if (!PhotonNetwork.IsMasterClient)
            {
                return;
            }

            // Example: with maxWeaponsCount 6 and 4 active holders, up to 2 randomly chosen empty
            // holders get a weapon; if fewer holders are empty, Take returns only those.
            int count = holders.Count(x => x.IsActiveWeapon);

            if (count < maxWeaponsCount)
            {
                // Pistols are never spawned here, because only these three types can be drawn.
                string[] types = new[] { "shotgun", "rifle", "flamethrower" };
                foreach (WeaponHolder holder in holders.Where(x => !x.IsActiveWeapon).Shuffle().Take(maxWeaponsCount - count))
                {
                    string randomType = types.Random();
                    switch (randomType)
                    {
                        case "shotgun":
                            holder.ActivateShotgun();
                            break;
                        case "rifle":
                            holder.ActivateRifle();
                            break;
                        case "flamethrower":
                            holder.ActivateFlamethrower();
                            break;
                    }
                }
            }
        }
    }
}

/*
 * Places weapons for a match in randomly chosen holders, on the master client only. The public
 * GenerateWeapons counts players plus bots, clamps the total to between 1 and maxCharacterCount,
 * and uses the first config whose playerCount matches it, or logs an error. The private overload
 * shuffles the holders and fills them in order: pistols, then shotguns, flamethrowers and rifles.
 * It then deactivates every holder left over.
 */
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Security;
using Photon.Pun;
using System;
using System.Linq;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Weapons
{
    public class WeaponManager : SceneSingleton<WeaponManager>
    {
        [SerializeField] private WeaponConfigItem[] configuration;
        [SerializeField] private WeaponHolder[] holders;

        private void Awake()
        {
            foreach (WeaponConfigItem item in configuration)
            {
                int totalWeapons = item.pistolCount + item.shotgunCount + item.flamethrowerCount;
            }
        }

        public void GenerateWeapons()
        {
            if (!PhotonNetwork.IsMasterClient)
            {
                return;
            }

            int botCount = SpawnManager.Instance.BotCount;
            int playerCount = PhotonNetworkExtension.ActivePlayers.Length;
            // Example: 3 players and 2 bots give 5; with no players or bots counted, the clamp
            // still yields 1.
            int characterCount = Math.Clamp(playerCount + botCount, 1, (int)Configuration.maxCharacterCount);
            if (configuration.TryGetFirst(item => item.playerCount == characterCount, out WeaponConfigItem config))
            {
                GenerateWeapons(config);
            }
            else
                Debug.LogError($"Can't find config for {characterCount} players");
        }

        private void GenerateWeapons(WeaponConfigItem config)
        {
            DirectCallDetector.Check();

            // A fresh shuffle on each call gives a new placement. One index, id, runs across all
            // four loops, so no holder gets two weapons. Example: 2 pistols and 1 shotgun fill
            // holders 0 and 1 with pistols and holder 2 with a shotgun.
            WeaponHolder[] randomHolders = holders.Shuffle().ToArray();
            int id = 0;
            for (int i = 0; i < config.pistolCount; ++i)
            {
                randomHolders[id].ActivatePistol();
                ++id;
            }
            for (int i = 0; i < config.shotgunCount; ++i)
            {
                randomHolders[id].ActivateShotgun();
                ++id;
            }
            for (int i = 0; i < config.flamethrowerCount; ++i)
            {
                randomHolders[id].ActivateFlamethrower();
                ++id;
            }
            for (int i = 0; i < config.rifleCount; ++i)
            {
                randomHolders[id].ActivateRifle();
                ++id;
            }
            // Continues from the first unused holder, so every holder not given a weapon is
            // emptied.
            for (; id < randomHolders.Length; ++id)
            {
                randomHolders[id].DeactivateAll();
            }
        }
    }
}

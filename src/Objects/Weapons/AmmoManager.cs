/*
 * The master client picks a subset of weapon pickups sized by the number of characters and sends
 * the chosen indices to all clients by RPC. Each client activates the chosen pickups, respawning
 * them through any Respawner, and deactivates the rest. This runs on Start and again on Reset.
 * CountForPlayers maps a character count to a number of items.
 */
using System;
using System.Linq;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using Opsive.UltimateCharacterController.Traits;
using Photon.Pun;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Weapons
{
    public class AmmoManager : MonoBehaviourPun, IResettable
    {
        [SerializeField] private GameObject[] weapons;

        [SerializeField] private CountForPlayers[] countForPlayers;

        private void Start()
        {
            SetAmmo();
        }

        private void SetAmmo()
        {
            if (PhotonNetwork.IsMasterClient)
            {
                var botCount = SpawnManager.Instance.BotCount;
                var playerCount = PhotonNetworkExtension.ActivePlayers.Length;
                // Example: 0 players and 0 bots clamp to 1; counts above
                // Configuration.maxCharacterCount clamp down to it.
                var characterCount = Math.Clamp(playerCount + botCount, 1, Configuration.maxCharacterCount);
                // With no matching entry the count is 3; two entries with the same players value
                // make SingleOrDefault throw.
                var count = countForPlayers.SingleOrDefault(x => x.players == characterCount)?.count ?? 3;
                
                Debug.Log($"{nameof(AmmoManager)} [{name}]: generate {count} items for {characterCount} players");

                // Indices 0 to n-1 pass through Shuffle and the first count are kept; a count
                // above the weapon count keeps all of them.
                var itemIndices = weapons.Select((o, index) => index).Shuffle().Take(count).ToArray();
                photonView.RPC(nameof(SetAmmoRPC), RpcTarget.All, itemIndices);
            }
        }

        [PunRPC]
        private void SetAmmoRPC(int[] itemIndices)
        {
            for (int i = 0; i < weapons.Length; i++)
            {
                if (itemIndices.Contains(i))
                {
                    weapons[i].SetActive(true);
                    // The true argument also searches inactive children.
                    var respawner = weapons[i].GetComponentInChildren<Respawner>(true);
                    if (respawner != null)
                    {
                        respawner.Respawn();
                    }
                }
                else
                {
                    weapons[i].SetActive(false);
                }
            }
        }

        public void Reset()
        {
            SetAmmo();
        }
    }

    [Serializable]
    public class CountForPlayers
    {
        public int players;
        public int count;
    }
}

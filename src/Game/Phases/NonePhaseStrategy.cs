/*
 * Handles the None phase: if the master client has not taken over and the match is not finished,
 * each other client waits 5 seconds and then picks the lowest-numbered active, non-AFK player who
 * is not the master. Each client makes the same choice, and only the client that picks itself
 * makes itself the master client.
 */
using System.Collections;
using System.Linq;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using Photon.Pun;
using UnityEngine;

namespace ElteVan.Mimicry.Game.Phases
{
    public class NonePhaseStrategy : BasePhaseStrategy
    {
        public override GamePhase Phase => GamePhase.None;

        protected override void StartStrategy()
        {
            if (PhotonNetwork.IsMasterClient || Singleton<GameManager>.Instance.IsMatchFinished) return;

            StartCoroutine(WaitLootPhase());
        }

        private IEnumerator WaitLootPhase()
        {
            yield return new WaitForSeconds(5f);

            var player = PhotonNetworkExtension.ActivePlayers
                .Where(x => x.ActorNumber != PhotonNetwork.MasterClient.ActorNumber && !x.IsAfk())
                .OrderBy(x => x.ActorNumber)
                .FirstOrDefault();

            if (player != null && player.IsLocal)
            {
                PhotonNetwork.CurrentRoom.SetMasterClient(player);
            }
        }

        public override void OnDisable()
        {
            base.OnDisable();
            // Stopping the coroutine keeps the master handover from running after this phase has
            // ended.
            StopAllCoroutines();
        }
    }
}

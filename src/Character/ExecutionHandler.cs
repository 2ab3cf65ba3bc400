/*
 * Reacts to a player being marked executed in Photon properties. Every client that holds the
 * executed player's character shows the execution particle effect for effectDelay seconds. Only
 * the owning local client runs an asynchronous check and, if it passes, damages its own character
 * in two steps. Awake caches the health component that the damage routine uses.
 */
using ElteVan.Mimicry.User.RemoteConfig;
using ElteVan.Mimicry.Utility;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.User;
using Opsive.UltimateCharacterController.Traits;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ElteVan.Mimicry.Character
{
    public class ExecutionHandler : MonoBehaviourPunCallbacks
    {
        [SerializeField]
        private ParticleSystem executionEffect;

        [SerializeField]
        private float effectDelay;

        private MimicryHealth health;

        private void Awake()
        {
            health = GetComponent<MimicryHealth>();
        }

        public override async void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
        {
            if (!changedProps.IsExecuted())
                return;

            // This runs on every client for the character owned by the target player, so the
            // effect is visible to everyone.
            if (targetPlayer.ActorNumber == photonView.OwnerActorNr)
                StartCoroutine(EffectRoutine());

            if (targetPlayer.IsLocal && photonView.IsMine)
            {
                // The method is async void, so the check resumes later, and the damage routine
                // starts only if it returns true.
                var isExecutionValid = await IsExecutionValid();

                if (isExecutionValid)
                    StartCoroutine(ExecutionRoutine());
            }
        }

        private async Task<bool> IsExecutionValid()
        {
            // All four conditions must hold: the room is in Default mode, the local player is
            // executed, the killer's Id equals the local UserId, and the human kill count has
            // reached the remote config maxHumanKill.
            if (PhotonNetwork.CurrentRoom.GetMode() == Game.Modes.GameMode.Default)
                if (PhotonNetwork.LocalPlayer.IsExecuted(out var player))
                    if (Equals(player.GetKiller()?.Id, PhotonNetwork.LocalPlayer.UserId))
                        if (await UserService.HumanHumanKillCount.GetValue() >= SceneSingleton<RemoteConfigManager>.Instance.CurrentConfig.maxHumanKill)
                            return true;
            return false;
        }

        private IEnumerator EffectRoutine()
        {
            executionEffect.gameObject.SetActive(true);
            yield return new WaitForSeconds(effectDelay);
            executionEffect.gameObject.SetActive(false);
        }

        private IEnumerator ExecutionRoutine()
        {
            // Halfway through the delay, half of the current health is removed. At the full delay,
            // damage equal to max health finishes the character, so the death lines up with the
            // effect's length.
            yield return new WaitForSeconds(effectDelay / 2);
            health.Damage(health.Value / 2);
            yield return new WaitForSeconds(effectDelay / 2);
            health.Damage(health.HealthAttribute.MaxValue);
        }
    }
}

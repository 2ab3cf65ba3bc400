/*
 * Broadcasts a quick command over Photon and shows it on each receiving client's panel, filtered
 * by distance. SendQuickCommand raises SendMessageRPC on all clients. Each client checks that its
 * local player is alive and that the sender is itself or within sendingRadius. It then translates
 * the term and adds it to the standalone or mobile panel.
 */
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using I2.Loc;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

#nullable enable
namespace ElteVan.Mimicry.UI.Game.QuickCommands
{
    public class QuickCommandSender : MonoBehaviourPun
    {
        [SerializeField] private QuickCommandsPanel quickCommandsPanelMobile = null!;
        [SerializeField] private QuickCommandsPanel quickCommandsPanelSteam = null!;

        [SerializeField] private float sendingRadius;

        public void SendQuickCommand(string message)
        {
            photonView.RPC(nameof(SendMessageRPC), RpcTarget.All, PhotonNetwork.LocalPlayer, message);
        }

        [PunRPC]
        protected void SendMessageRPC(Player player, string message, PhotonMessageInfo info = default)
        {
            // When the call arrives through Photon, the sender recorded by the network replaces
            // the player argument; with a default info the argument is kept.
            if (info.Sender != null)
            {
                player = info.Sender;
            }

            if (PhotonNetwork.LocalPlayer.IsAlive())
            {
                if (player.IsLocal || IsValidDistance(player))
                {
                    string? messageTranslate = LocalizationManager.GetTranslation(message);

                    // Free text typed into the list has no translation entry, so the raw message
                    // is shown instead.
                    if (string.IsNullOrEmpty(messageTranslate))
                    {
                        messageTranslate = message;
                    }

                    if (GameManager.Instance.Platform == Platform.Standalone)
                    {
                        quickCommandsPanelSteam.AddMessage(player, messageTranslate);
                    }
                    else
                    {
                        quickCommandsPanelMobile.AddMessage(player, messageTranslate);
                    }
                }
            }
        }

        private bool IsValidDistance(Player targetPlayer)
        {
            SpawnedCharacter localCharacter = SpawnManager.Instance.GetLocalCharacter();
            SpawnedCharacter targetCharacter = SpawnManager.Instance.GetCharacter(targetPlayer);

            // The check is inclusive: with a radius of 10, a character exactly 10 units away still
            // receives the message.
            return Vector3.Distance(localCharacter.Position, targetCharacter.Position) <= sendingRadius;
        }
    }
}

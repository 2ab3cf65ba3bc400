/*
 * Turns a Photon player-property change into a game event. When the properties of this view's
 * owner report a gate or hatch escape, it looks up the spawned character for this game object and
 * dispatches CharacterEscaped on the EventBus, so escape handling elsewhere is driven by property
 * updates rather than local collisions.
 */
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Reward;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.GameReport;
using ElteVan.Mimicry.Gameplay.Data;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Quest;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ExitGames.Client.Photon;
using Firebase.Analytics;
using Opsive.UltimateCharacterController.AddOns.Multiplayer.PhotonPun.Character;
using Photon.Pun;
using Photon.Realtime;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ElteVan.Mimicry.Character
{
    [RequireComponent(typeof(PunCharacter))]
    public class EscapeDissolving : MonoBehaviourPunCallbacks
    {

        public override void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
        {
            // Every instance receives property updates for all players, so updates about anyone
            // other than this view's owner are ignored.
            if (!Equals(photonView.Owner, targetPlayer))
                return;

            if (changedProps.IsGateEscaped() || changedProps.IsHatchEscaped())
            {
                var character = SpawnManager.Instance.GetCharacter(gameObject);
                EventBus.Dispatch(new CharacterEscaped(character));
            }
        }
    }
}

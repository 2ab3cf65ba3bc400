/*
 * Handles a living human character entering this trigger. It marks the character as escaped,
 * teleports it to pointAfterEscape and dispatches CharacterGateEscaped. The local player moves
 * itself and may switch to an escape camera, clearing the remote character on the spawn camera.
 * Bots are handled only by the master client, which disables their nav-mesh movement before moving
 * them. A CameraSwitched event turns the escape camera back off. That subscription is made in
 * Awake and released in OnDestroy.
 */
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Character.Abilities.AI;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.Objects
{
    [RequireComponent(typeof(Collider))]
    public class SafeZone : MonoBehaviourPunCallbacks
    {
        [SerializeField] private Transform pointAfterEscape;

        [SerializeField] private Camera cameraAfterEscape;

        private Logger logger;

        private new Collider collider;
        
        private readonly Subscriptions subscriptions = new();

        private void Awake()
        {
            logger = Logger.Create(this, LogLevel.Info);
            
            collider = GetComponent<Collider>();
            subscriptions.Add(EventBus.Subscribe<CameraSwitched>(OnCameraSwitched));
        }

        private void OnCameraSwitched()
        {
            if (cameraAfterEscape)
            {
                cameraAfterEscape.enabled = false;
            }
        }

        public override void OnPlayerPropertiesUpdate(Player targetPlayer, ExitGames.Client.Photon.Hashtable changedProps)
        {
        }

        private void OnTriggerEnter(Collider other)
        {
            if (TryGetCharacter(other, out var character) && character.IsAliveHuman())
            {
                // Making the character's own collider a trigger means it no longer collides
                // physically from here on.
                other.isTrigger = true;
                
                // The owning client handles its own player; remote humans are only reported
                // through the event below.
                if (character.IsLocalPlayer)
                {
                    character.SetGateEscaped();
                    
                    other.GetComponentInParent<UltimateCharacterLocomotion>().SetPositionAndRotation(pointAfterEscape.position, Quaternion.identity); 

                    if (cameraAfterEscape)
                    {
                        SpawnManager.Instance.CharacterCamera.SetRemoteCharacter(null);
                        cameraAfterEscape.enabled = true;
                    }
                }
                else if (PhotonNetwork.IsMasterClient && character.IsBot)
                {
                    character.SetGateEscaped();               
                    var localPlayer = other.GetComponentInParent<UltimateCharacterLocomotion>();
                    localPlayer.GetAbility<NavMeshAgentMovement>().Enabled = false;
                    localPlayer.SetPositionAndRotation(pointAfterEscape.position, Quaternion.identity); 
                }
                
                // Dispatched on every client that sees a qualifying entry, including remote humans
                // and, on non-master clients, bots that were not moved here.
                EventBus.Dispatch(new CharacterGateEscaped(character));
            }
        }

        /// <summary>
        /// Any collider tagged Player or Bot counts; the character is looked up in SpawnManager by
        /// the GameObject of its parent UltimateCharacterLocomotion.
        /// </summary>
        private static bool TryGetCharacter(Collider collider, out SpawnedCharacter character)
        {
            if (collider.CompareTag("Player") || collider.CompareTag("Bot"))
            {
                var characterLocomotion = collider.GetComponentInParent<UltimateCharacterLocomotion>();
                character = SpawnManager.Instance.GetCharacter(characterLocomotion.gameObject);
                return true;
            }

            character = null;
            return false;
        }

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}

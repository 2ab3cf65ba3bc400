/*
 * Tracks which local-player and bot characters are inside the gateway trigger and switches the
 * Spacewalk suit for them when UpdateSuit is called. Each character maps to a flag: entering sets
 * it true, and leaving sets it false without removing the entry, so UpdateSuit only acts on
 * characters currently inside. Suiting the local player also sets the camera far clip and fog end
 * to 30 and moves audio to the space snapshot; unsuiting sets them to 20 and returns to the base
 * snapshot. Reset, also run on disable, clears the table.
 */
using ElteVan.Mimicry.Character.Abilities;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility;
using Opsive.UltimateCharacterController.Character;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace ElteVan.Mimicry.Objects.SpaceGateway
{
    [RequireComponent(typeof(Collider))]
    public class SpaceGatewayZone : MonoBehaviour, IResettable
    {
        [SerializeField] private AudioMixerSnapshot baseSnapshot;
        [SerializeField] private AudioMixerSnapshot spaceSnapshot;

        private readonly Dictionary<SpawnedCharacter, bool> charactersInZone = new();

        private void OnTriggerEnter(Collider other)
        {
            if (TryGetCharacter(other, out SpawnedCharacter character))
            {
                // Only the local player and bots are tracked on this client; other remote
                // characters never enter the table.
                if (character.IsLocalPlayer || character.IsBot)
                {
                    // A character re-entering after an exit already has an entry holding false, so
                    // TryAdd fails and the flag is overwritten instead.
                    if (!charactersInZone.TryAdd(character, true))
                    {
                        charactersInZone[character] = true;
                    }
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (TryGetCharacter(other, out SpawnedCharacter character))
            {
                if (character.IsLocalPlayer || character.IsBot)
                {
                    // The indexer adds an entry when none exists, so an exit without a recorded
                    // entry simply stores false.
                    charactersInZone[character] = false;
                }
            }
        }

        private static bool TryGetCharacter(Collider collider, out SpawnedCharacter character)
        {
            if (collider.CompareTag("Player") || collider.CompareTag("Bot"))
            {
                // Tagged colliders can sit on child objects, so the lookup climbs to the
                // locomotion component's object to find the spawned character.
                UltimateCharacterLocomotion characterLocomotion = collider.GetComponentInParent<UltimateCharacterLocomotion>();
                character = SceneSingleton<SpawnManager>.Instance.GetCharacter(characterLocomotion.gameObject);
                return true;
            }
            character = null;
            return false;
        }

        public void UpdateSuit(bool wearSuit)
        {
            foreach (KeyValuePair<SpawnedCharacter, bool> character in charactersInZone)
            {
                if (character.Value)
                {
                    SpawnedCharacter spawnedCharacter = character.Key;
                    Spacewalk spacewalk = spawnedCharacter.CharacterLocomotion.GetAbility<Spacewalk>();
                    if (wearSuit)
                    {
                        if (spacewalk.IsActive)
                        {
                            // Characters already in a suit are skipped; later characters in the
                            // dictionary are still handled.
                            continue;
                        }
                        spacewalk.StartAbility();
                        if (spawnedCharacter.IsLocalPlayer)
                        {
                            SceneSingleton<SpawnManager>.Instance.CharacterCamera.Camera.farClipPlane = 30f;
                            RenderSettings.fogEndDistance = 30f;
                            spaceSnapshot.TransitionTo(0.01f);
                        }
                    }
                    else
                    {
                        // Only characters with an active suit are unsuited, so the local camera
                        // and audio revert only when a suit was actually removed.
                        if (spacewalk.IsActive)
                        {
                            spacewalk.StopAbility();
                            if (spawnedCharacter.IsLocalPlayer)
                            {
                                SceneSingleton<SpawnManager>.Instance.CharacterCamera.Camera.farClipPlane = 20f;
                                RenderSettings.fogEndDistance = 20f;
                                baseSnapshot.TransitionTo(0.01f);
                            }
                        }
                    }
                }
            }
        }

        private void OnDisable()
        {
            Reset();
        }

        public void Reset()
        {
            charactersInZone.Clear();
            // Returns audio to the base mix even if a suited player was still inside when the zone
            // was disabled or reset.
            baseSnapshot.TransitionTo(0.01f);
        }
    }
}

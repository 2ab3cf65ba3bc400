/*
 * Keeps a list of other player and bot characters inside this object's trigger collider. Trigger
 * events add and remove entries. Event bus subscriptions made in Awake drop entries when a
 * character dies or is removed, and OnDestroy releases them. The owning character is found from
 * the parent hierarchy and is never listed.
 */
using System.Collections.Generic;
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Spawn.Events;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using Opsive.UltimateCharacterController.Character;
using UnityEngine;

namespace ElteVan.Mimicry.Character.AI
{
    public class DetectEnemies : MonoBehaviour
    {
        public List<SpawnedCharacter> Enemies { get; } = new();
        
        private readonly Subscriptions _subscriptions = new();
        
        private UltimateCharacterLocomotion _character;
        
        private void Awake()
        {
            _subscriptions
                .Add(EventBus.Subscribe<CharacterDead>(OnCharacterDead))
                .Add(EventBus.Subscribe<CharacterRemoved>(OnCharacterRemoved));
        }
        
        private void OnCharacterDead(CharacterDead args)
        {
            // When the owner itself dies, every tracked enemy is forgotten at once.
            if (_character == args.character.CharacterLocomotion)
            {
                Enemies.Clear();
                return;
            }
            
            if (Enemies.Contains(args.character))
            {
                // RemoveAll drops every occurrence of the dead character, not just the first.
                Enemies.RemoveAll(enemy => enemy == args.character);
            }
        }
        
        private void OnCharacterRemoved(CharacterRemoved args)
        {
            if (Enemies.Contains(args.character))
            {
                Enemies.Remove(args.character);
            }
        }
        
        private void OnTriggerEnter(Collider other)
        {
            if (TryGetCharacter(other, out var character))
            {
                Enemies.Add(character);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (TryGetCharacter(other, out var character))
            {
                Enemies.Remove(character);
            }
        }
        
        private bool TryGetCharacter(Collider collider, out SpawnedCharacter character)
        {
            if (collider.CompareTag("Player") || collider.CompareTag("Bot"))
            {
                // The character is taken from the collider's parent locomotion, so a child
                // collider resolves to its whole character.
                var characterLocomotion = collider.GetComponentInParent<UltimateCharacterLocomotion>();

                // The owner is cached on the first tagged collider and reused afterwards.
                if (_character == null)
                {
                    _character = GetComponentInParent<UltimateCharacterLocomotion>();
                }
                
                // Colliders belonging to the owner itself are skipped.
                if (_character != characterLocomotion)
                {
                    // The spawn manager maps the character's game object to its SpawnedCharacter.
                    character = SceneSingleton<SpawnManager>.Instance.GetCharacter(characterLocomotion.gameObject);
                    
                    return true;
                }
            }

            character = null;
            
            return false;
        }
        
        private void OnDestroy()
        {
            _subscriptions.UnsubscribeAll();
        }
    }
}

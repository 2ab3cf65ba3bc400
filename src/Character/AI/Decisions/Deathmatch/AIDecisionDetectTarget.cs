/*
 * Picks a deathmatch target for the bot and forgets it when that character dies or is removed.
 * Decide refuses while the weapon has no bullets and keeps an existing target. Otherwise it takes
 * the first detected enemy whose ray from eye height hits a player or bot. Death and removal
 * events are subscribed in Awake and released in OnDestroy, and they clear the target when it, or
 * the bot itself, is the character concerned.
 */
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Spawn.Events;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using Opsive.UltimateCharacterController.Character;
using UnityEngine;

namespace ElteVan.Mimicry.Character.AI.Decisions.Deathmatch
{
    public class AIDecisionDetectTarget : AIDecision
    {
        [SerializeField]
        private DetectEnemies detectEnemies;
        [SerializeField]
        private float maxDistance;
        [SerializeField]
        private LayerMask layerMask;

        private UltimateCharacterLocomotion _character;
        private ItemController _itemController;
        private Vector3 _originPosition;
        private Vector3 _direction;

        private readonly Subscriptions _subscriptions = new Subscriptions();

        protected override void Awake()
        {
            base.Awake();

            _subscriptions
                .Add(EventBus.Subscribe<CharacterDead>(e => OnCharacterDead(e.character)))
                .Add(EventBus.Subscribe<CharacterRemoved>(e => OnCharacterDead(e.character)));
        }

        public override void Initialization()
        {
            _character = _brain.Owner.CharacterLocomotion;
            _itemController = _brain.Owner.ItemController;

            base.Initialization();
        }

        public override bool Decide()
        {
            // An empty weapon makes this false, but an existing target stays on the brain.
            if (_itemController.GetWeaponBullets() == 0)
            {
                return false;
            }

            if (_brain.HasTarget())
            {
                return true;
            }

            foreach (var item in detectEnemies.Enemies)
            {
                // Entries whose character object is gone are skipped.
                if (item == null || item.GameObject == null)
                {
                    continue;
                }

                _originPosition = _character.transform.position + 1.7f * Vector3.up;
                _direction = item.Position + 1.7f * Vector3.up - _originPosition;

                if (Physics.Raycast(_originPosition, _direction, out var hit, maxDistance, layerMask, QueryTriggerInteraction.Ignore))
                {
                    if (hit.collider.CompareTag("Player") || hit.collider.CompareTag("Bot"))
                    {
                        // The hit may be any player or bot in the way, yet the enemy being tested
                        // is the one taken as target.
                        _brain.Target = item;
                        break;
                    }
                }
            }

            return _brain.HasTarget();
        }

        private void OnCharacterDead(SpawnedCharacter spawnedCharacter)
        {
            // The bot's own death also clears its target.
            if (_brain.Target == spawnedCharacter || _brain.Owner == spawnedCharacter)
            {
                _brain.Target = null;
            }
        }

        private void OnDestroy()
        {
            _subscriptions.UnsubscribeAll();
        }
    }
}

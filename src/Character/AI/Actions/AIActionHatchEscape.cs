/*
 * Walks a bot to the active hatch and, after a random delay, marks it as escaped through the
 * hatch. PerformAction finds the active hatch once, snaps its position onto the nav mesh and moves
 * there. On arrival it stops and starts EscapeRoutine, and _isEscape keeps that coroutine from
 * starting twice. The escape is recorded only on the master client and only if the character is
 * still alive.
 */
using System.Collections;
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Game.Hatches;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Win;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Character.Abilities;
using Opsive.UltimateCharacterController.Character.Abilities.AI;
using Photon.Pun;
using UnityEngine;

namespace ElteVan.Mimicry.Character.AI.Actions
{
    public class AIActionHatchEscape : AIAction
    {
        /// <summary>
        /// Bounds, in seconds, of the pause between reaching the hatch and escaping.
        /// </summary>
        [SerializeField] private float minEscapeDelay;
        [SerializeField] private float maxEscapeDelay;

        private UltimateCharacterLocomotion _character;
        
        private Vector3 _targetPosition;
        private PunNavMeshAgentMovement _navMeshAgent;
        private bool _isEscape;

        public override void Initialization()
        {
            _character = _brain.Owner.CharacterLocomotion;
            _navMeshAgent = _character.GetAbility<PunNavMeshAgentMovement>();
            base.Initialization();
        }
        
        public override void PerformAction()
        {
            if (_brain.Owner.IsHatchEscaped() || _isEscape)
            {
                return;
            }

            // A zero target means no hatch has been found yet, so the lookup repeats each tick
            // until a hatch is active.
            if (_targetPosition == Vector3.zero)
            {
                Hatch activeHatch = SceneSingleton<HatchesManager>.Instance.GetActiveHatch();
                if (activeHatch != null)
                {
                    // Searches up to 2.5 units around the hatch for a nav mesh position and writes
                    // it into _targetPosition.
                    _navMeshAgent.TryGetNavMeshPoint(activeHatch.transform.position, 
                        out _targetPosition, 2.5f);
                    _navMeshAgent.SetDestination(_targetPosition);
                }
            }
            
            if (_targetPosition != Vector3.zero && _navMeshAgent.NearPoint(_targetPosition, 1f))
            {
                _isEscape = true;
                _navMeshAgent.StopMovement();
                StartCoroutine(EscapeRoutine());
            }
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            
            if (_targetPosition != Vector3.zero)
            {
                _navMeshAgent.SetDestination(_targetPosition);
            }
        }
        
        private IEnumerator EscapeRoutine()
        {
            // The float overload of Random.Range can return either bound, so bounds of 1 and 3
            // give a delay from 1 to 3 seconds.
            float delay = Random.Range(minEscapeDelay, maxEscapeDelay);
            yield return new WaitForSeconds(delay);

            SpawnedCharacter spawnedCharacter = SceneSingleton<SpawnManager>.Instance.GetCharacter(_character.GameObject);
            // Checked after the delay, so a character that died while waiting does not escape.
            if (PhotonNetwork.IsMasterClient && spawnedCharacter.IsAlive())
            {
                spawnedCharacter.SetHatchEscaped();
                EventBus.Dispatch(new UserEvent("bot_action", "hatch_escape"));
            }
        }
        
    }
}

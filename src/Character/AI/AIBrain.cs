using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility;
using Opsive.UltimateCharacterController.Traits;
using UnityEngine;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.Character.AI
{
    /// <summary>
    /// A bot's state machine: runs the actions of the current state each frame, then checks its
    /// transitions and moves to the true or false state of the first transition that names one.
    /// </summary>
    public class AIBrain : MonoBehaviour
    {
        private readonly Logger logger = Logger.Create<AIBrain>();

        // Inspector

        [SerializeField]
        private List<AIState> states = new();

        // Fields

        private AIState _currentState;
        private SpawnedCharacter _owner;

        public SpawnedCharacter Owner => _owner ??= SceneSingleton<SpawnManager>.Instance.GetCharacter(gameObject);

        public SpawnedCharacter Target { get; set; }

        public Interactable Interactable { get; set; }

        // Methods

        public bool HasTarget()
        {
            return Target != null && Target.GameObject != null;
        }

        private void Start()
        {
            Initialize();
            if (states.Count > 0)
            {
                TransitionToState(states[0].StateName);
            }
        }

        private void Update()
        {
            if (_currentState == null)
            {
                return;
            }

            // A dead bot stops walking and leaves its state until its respawn starts it again.
            if (!Owner.IsAlive())
            {
                Owner.CharacterLocomotion.GetAbility<PunNavMeshAgentMovement>().StopMovement();
                ResetBrain();
                return;
            }

            var state = _currentState;
            state.Actions.ForEach(x => x.PerformAction());
            foreach (var transition in state.Transitions)
            {
                var next = transition.Decision.Decide() ? transition.TrueState : transition.FalseState;
                if (!string.IsNullOrEmpty(next))
                {
                    TransitionToState(next);
                    if (_currentState != state)
                    {
                        break;
                    }
                }
            }
        }

        public void TransitionToState(string stateName)
        {
            if (_currentState != null && _currentState.StateName == stateName)
            {
                return;
            }

            var newState = states.FirstOrDefault(x => x.StateName == stateName);
            if (newState == null)
            {
                logger.Warn($"No state {stateName} on {name}");
                return;
            }

            _currentState?.ExitState();
            _currentState = newState;
            _currentState.EnterState();
        }

        /// <summary>
        /// Leaves the current state and forgets the target, so the next transition starts afresh.
        /// </summary>
        public void ResetBrain()
        {
            _currentState?.ExitState();
            _currentState = null;
            Target = null;
            Interactable = null;
            Initialize();
        }

        private void Initialize()
        {
            foreach (var state in states)
            {
                state.Actions.ForEach(x => x.Initialization());
                state.Transitions.ForEach(x => x.Decision.Initialization());
            }
        }
    }
}

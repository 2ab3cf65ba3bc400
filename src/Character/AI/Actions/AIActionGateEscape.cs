/*
 * Drives a bot through the gate escape. While the gate is closed the bot goes to a panel point and
 * opens the nearest panel; once the gate is open it heads through. OnEnterState samples fresh
 * positions inside the three marker circles and resumes any saved destination. PerformAction
 * checks the shared Gate instance's state against the current target on each tick and redirects
 * the nav mesh agent. A zero _targetPosition means no target has been chosen yet.
 */
using System.Linq;
using ElteVan.Mimicry.AI;
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Objects.Doors;
using ElteVan.Mimicry.Objects.Interactive;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Character.Abilities;
using Opsive.UltimateCharacterController.Character.Abilities.AI;
using Opsive.UltimateCharacterController.Traits;
using UnityEngine;

namespace ElteVan.Mimicry.Character.AI.Actions
{
    public class AIActionGateEscape : AIAction
    {
        private Vector3 _targetPosition;
        private Vector3 _gatePanelPoint;
        private Vector3 _beforeGatePoint;
        private Vector3 _gatePoint;

        private UltimateCharacterLocomotion _character;
        private PunNavMeshAgentMovement _navMeshAgent;

        public override void Initialization()
        {
            _character = _brain.Owner.CharacterLocomotion;
            _navMeshAgent = _character.GetAbility<PunNavMeshAgentMovement>();
            base.Initialization();
        }

        public override void PerformAction()
        {
            // Nothing more to do once the owner has already escaped through the gate.
            if (_brain.Owner.IsGateEscaped())
            {
                return;
            }
            
            // First tick: head for the panel if the gate is closed, otherwise wait in front of it.
            if (_targetPosition == Vector3.zero)
            {
                _targetPosition = Gate.Instance.State == SwitchState.CLOSED ? 
                    _gatePanelPoint : _beforeGatePoint;
                _navMeshAgent.SetDestination(_targetPosition);
            }

            // With the gate open, the bot goes straight to the gate point if a path reaches it.
            // Otherwise it falls back to the point before the gate, and the destination is set
            // only when the target actually changes.
            if (Gate.Instance.State != SwitchState.CLOSED && _targetPosition != _gatePoint)
            {
                if (_navMeshAgent.HasPathConnecting(_gatePoint))
                {
                    _targetPosition = _gatePoint;
                    _navMeshAgent.SetDestination(_targetPosition);
                }
                else if (_targetPosition != _beforeGatePoint)
                {
                    _targetPosition = _beforeGatePoint;
                    _navMeshAgent.SetDestination(_targetPosition);
                }
            }
            
            // Arriving within 1 unit stops movement. The panel is used only while the gate is
            // still closed, so reaching either gate point just halts the bot.
            if (_targetPosition != Vector3.zero && _navMeshAgent.NearPoint(_targetPosition, 1f))
            {
                _navMeshAgent.StopMovement();
                if (Gate.Instance.State == SwitchState.CLOSED)
                {
                    
                    GatePanel gatePanel = GetGatePanel();
                    // The interaction and its analytics event happen only when the panel accepts
                    // this character.
                    if (gatePanel.CanInteract(_character.GameObject))
                    {
                        gatePanel.Interact(_character.GameObject);
                        EventBus.Dispatch(new UserEvent("bot_action", "open_gate"));
                    }
                }
                
            }
        }
        
        public override void OnEnterState()
        {
            base.OnEnterState();
            // New positions are sampled on every entry, but _targetPosition is not reset here, so
            // a target chosen on an earlier entry is resumed.
            _gatePanelPoint = SceneSingleton<AIMovePointManager>.Instance.GatePanelPoint.GetPointInsideCircle();
            _beforeGatePoint = SceneSingleton<AIMovePointManager>.Instance.BeforeGatePoint.GetPointInsideCircle();
            _gatePoint = SceneSingleton<AIMovePointManager>.Instance.GatePoint.GetPointInsideCircle();
            
            if (_targetPosition != Vector3.zero)
            {
                _navMeshAgent.SetDestination(_targetPosition);
            }
        }

        private GatePanel GetGatePanel()
        {
            GatePanel[] panels = Gate.Instance.Panels;
            // Picks the panel closest to the bot in straight-line distance; First throws if the
            // gate has no panels.
            return panels.OrderBy(x => Vector3.Distance(_character.transform.position, x.transform.position)).First();
        }
    }
}

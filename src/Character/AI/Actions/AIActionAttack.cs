/*
 * Drives a bot's shooting while the attack state is active. PerformAction checks whether the
 * target is in the line of fire and stores the result in _canAttack. Update reads that flag each
 * frame on the master client, moves the look-source target onto the enemy and keeps trying the Use
 * ability. ChangeAimAbility switches the Aim ability, rotation override and motor rotation speed
 * together. Entering the state clears the cached aim offset so it is read again; leaving it puts
 * the look target back at its saved local position and stops aiming.
 */
using ElteVan.Mimicry.Utility;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Character.Abilities;
using Opsive.UltimateCharacterController.Character.Abilities.AI;
using Opsive.UltimateCharacterController.Character.Abilities.Items;
using UnityEngine;
using Photon.Pun;
using ElteVan.Mimicry.Character.Camera;
using ElteVan.Mimicry.User.RemoteConfig;
using ElteVan.Mimicry.Game.Modes;

namespace ElteVan.Mimicry.Character.AI.Actions
{
    public class AIActionAttack : AIAction
    {
        /// <summary>
        /// When false, no ray is cast and the bot may always attack.
        /// </summary>
        [SerializeField]
        private bool useRaycast = true;
        [SerializeField]
        private float maxDistance;
        [SerializeField]
        private LayerMask layerMask;

        private UltimateCharacterLocomotion _character;
        private NavMeshAgentMovement _navMeshMovement;
        private Abilities.Aim _aim;
        private Use _use;

        private LocalLookSource _localLookSource;

        private AimAssistOffset _aimOffset;

        /// <summary>
        /// Local position of the look target, captured at initialization and restored on state exit
        /// so the bot's gaze returns to rest.
        /// </summary>
        private Vector3 _defaultTargetPosition;
        private Vector3 _originPosition;
        private Vector3 _direction;

        private bool _canAttack;
        private float _aimSpeed;
        private bool _isDeathmacth;

        private RemoteConfigManager RemoteConfig => SceneSingleton<RemoteConfigManager>.Instance;

        public override void Initialization()
        {
            _character = _brain.Owner.CharacterLocomotion;
            _navMeshMovement = _character.GetAbility<NavMeshAgentMovement>();
            _aim = _character.GetAbility<Abilities.Aim>();
            _use = _character.GetAbility<Use>();
            // The cast requires the look source to be a LocalLookSource; any other kind throws an
            // InvalidCastException here.
            _localLookSource = (LocalLookSource)_character.LookSource;
            _defaultTargetPosition = _localLookSource.Target.localPosition;

            // Read once here; Update uses this cached value for the easing speed.
            _aimSpeed = RemoteConfig.CurrentConfig.botAimSpeed;

            _isDeathmacth = GameModeObjectsManager.IsDeathmatch;

            base.Initialization();
        }

        public override void PerformAction()
        {
            if (!_brain.HasTarget())
            {
                return;
            }

            if (useRaycast)
            {
                // Both ends are raised 1.7 units. With the bot at (0,0,0) and the target at
                // (3,0,4), the ray starts at (0,1.7,0) with direction (3,0,4), length 5, so it
                // reaches the target only when maxDistance exceeds 5.
                _originPosition = _character.transform.position + 1.7f * Vector3.up;
                _direction = _brain.Target.Position + 1.7f * Vector3.up - _originPosition;

                // Reset first so that a miss, or a hit on scenery, leaves the bot unable to
                // attack.
                _canAttack = false;

                if (Physics.Raycast(_originPosition, _direction, out var hit, maxDistance, layerMask, QueryTriggerInteraction.Ignore))
                {
                    // Only the first collider in layerMask counts, so a wall in between blocks the
                    // shot, while a hit on any player or bot, not only the target, allows it.
                    _canAttack = hit.collider.CompareTag("Player") || hit.collider.CompareTag("Bot");
                }
            }
            else
            {
                _canAttack = true;
            }

            ChangeAimAbility(_canAttack);
        }

        private void Update()
        {
            // Aiming and firing run only on the master client, and only while this action is in
            // progress with a live target.
            if (!PhotonNetwork.IsMasterClient || !ActionInProgress || !_brain.HasTarget())
            {
                return;
            }

            if (_aimOffset == null)
            {
                _aimOffset = _brain.Target.GameObject.GetComponent<AimAssistOffset>();
            }

            if (_isDeathmacth && _aimSpeed > 0.0f)
            {
                // In deathmatch with a positive aim speed, the look target eases toward the aim
                // point. With _aimSpeed 5 and a 0.02 s frame, t is 0.1, so each frame it closes a
                // tenth of the remaining gap. Otherwise it snaps straight there.
                _localLookSource.Target.position = Vector3.Lerp(_localLookSource.Target.position, _brain.Target.Position + _aimOffset.Offset, Time.deltaTime * _aimSpeed);
            }
            else
            {
                _localLookSource.Target.position = _brain.Target.Position + _aimOffset.Offset;
            }

            if (_canAttack)
            {
                // Called every frame while _canAttack holds, which keeps the Use ability firing.
                _character.TryStartAbility(_use);
            }
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            _aimOffset = null;
        }

        public override void OnExitState()
        {
            base.OnExitState();

            _localLookSource.Target.localPosition = _defaultTargetPosition;
            ChangeAimAbility(false);
        }

        /// <summary>
        /// Starting aim acts only when Aim is not already active, so repeated calls from
        /// PerformAction don't reapply the settings; stopping is applied every time.
        /// </summary>
        private void ChangeAimAbility(bool state)
        {
            if (state)
            {
                if (!_aim.IsActive)
                {
                    _character.TryStartAbility(_aim);
                    // While aiming, the character turns itself toward the look direction instead
                    // of following the nav-mesh path, and it turns at 15 rather than 5.
                    _navMeshMovement.RotationOverride = NavMeshAgentMovement.RotationOverrideMode.Character;
                    _character.MotorRotationSpeed = 15.0f;
                }
            }
            else
            {
                _character.TryStopAbility(_aim);
                _navMeshMovement.RotationOverride = NavMeshAgentMovement.RotationOverrideMode.NoOverride;
                _character.MotorRotationSpeed = 5.0f;
            }
        }
    }
}

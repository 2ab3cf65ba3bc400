/*
 * Reshapes the character's capsule collider and a child trigger capsule in response to Opsive
 * ability, death and respawn events. Height, radius and center changes are animated by coroutines
 * instead of being applied at once. Only the locally owned copy runs the Insectum per-frame center
 * offset and the trigger push-up, and only that copy can have the trigger active. The stun state
 * saves the radius and center on entry and restores them on exit. While AlignToGround is active,
 * radius requests are only recorded in lastRadius and are applied when it ends.
 */
using ElteVan.Mimicry.Character.Monsters;
using ElteVan.Mimicry.Objects;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility.Diagnostics;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using Opsive.Shared.Events;
using System;
using System.Collections;
using Opsive.Shared.Game;
using UnityEngine;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Character.Abilities;
using Opsive.UltimateCharacterController.Game;
using Abilities_Crouch = ElteVan.Mimicry.Character.Abilities.Crouch;
using Abilities_MonsterForm = ElteVan.Mimicry.Character.Abilities.MonsterForm;
using Abilities_Stunning = ElteVan.Mimicry.Character.Abilities.Stunning;
using EventHandler = Opsive.Shared.Events.EventHandler;

namespace ElteVan.Mimicry.Character
{
    [RequireComponent(typeof(CapsuleCollider))]
    public class CapsuleColliderController : MonoBehaviour
    {
        /// <summary>
        /// Child trigger whose CapsuleCollider tracks the main collider's center, and whose stay
        /// callback lifts the character out of overlapping geometry.
        /// </summary>
        [SerializeField] private TriggerZoneStay triggerZone;
        [SerializeField] private float standHeight;
        [SerializeField] private float crouchHeight;
        [SerializeField] private Vector3 standCenter;
        [SerializeField] private Vector3 crouchCenter;
        [SerializeField] private Vector3 stunningCenter;
        [SerializeField] private float stunningRadius;
        [SerializeField] private float defaultRadius;
        /// <summary>
        /// Sideways and forward shift applied to the center while an Insectum monster moves; it
        /// replaces the x or z of standCenter rather than adding to it.
        /// </summary>
        [SerializeField] private float insectumOffset; 

        public float DefaultRadius => defaultRadius;

        private readonly Subscriptions subscriptions = new();
        private CapsuleCollider capsuleCollider;
        private CapsuleCollider capsuleTrigger;
        private UltimateCharacterLocomotion characterLocomotion;
        private UltimateCharacterLocomotionHandler characterLocomotionHandler;
        private global::Photon.Pun.PhotonView photonView;

        /// <summary>
        /// Radius and center saved when Stunning starts, so they can be restored when it ends.
        /// </summary>
        private float monsterRadius;
        private Vector3 monsterCenter;
        /// <summary>
        /// Last center that Update sent to SetCenter, so the same center is not animated again on
        /// every frame.
        /// </summary>
        private Vector3 currentCenter;
        private int originalLayer;
        /// <summary>
        /// Most recent radius requested through SetRadius, including requests made during
        /// AlignToGround; it is restored when AlignToGround ends.
        /// </summary>
        private float lastRadius;

        private bool isAlignToGround;
        private bool isStunning;
        private bool isMonsterForm;

        /// <summary>
        /// Handle of the running center animation, so a new SetCenter call can cancel it instead of
        /// having two coroutines fight over the center.
        /// </summary>
        private Coroutine _setCenterRoutine;
        
        /// <summary>
        /// Caches the colliders and the parent locomotion components, then subscribes to the
        /// trigger and to the character's events; OnDestroy removes them with matching signatures.
        /// </summary>
        private void Awake()
        {
            capsuleCollider = GetComponent<CapsuleCollider>();
            capsuleTrigger = triggerZone.GetComponent<CapsuleCollider>();
            characterLocomotion = gameObject.GetCachedParentComponent<UltimateCharacterLocomotion>();
            characterLocomotionHandler = gameObject.GetCachedParentComponent<UltimateCharacterLocomotionHandler>();
            photonView = characterLocomotion.GetComponent<global::Photon.Pun.PhotonView>();
            lastRadius = defaultRadius;

            subscriptions.Add(triggerZone.onTriggerStay.Subscribe(OnTriggerZoneStay));

            EventHandler.RegisterEvent<Ability, bool>(characterLocomotion.GameObject, "OnCharacterAbilityActive", OnAbilityActive);
            EventHandler.RegisterEvent<Vector3, Vector3, GameObject>(characterLocomotion.GameObject, "OnDeath", OnDeath);
            EventHandler.RegisterEvent(characterLocomotion.GameObject, "OnRespawn", OnRespawn);
        }

        private void Start()
        {
            triggerZone.gameObject.layer = LayerManager.Default;
            // The trigger zone is shown only on the owning client, so remote copies never push
            // themselves upward.
            SetActiveCapsuleTrigger(photonView.IsMine);
        }

        private void Update()
        {
            if (!photonView.IsMine) return;

            // The x and z offsets are chosen separately from the movement input, for example with
            // standCenter (0,1,0), insectumOffset 0.3, horizontal > 0 and forward < 0 the result
            // is (0.3,1,-0.3); with no input, during AlignToGround, or outside MonsterForm it
            // stays at standCenter.
            if (photonView.Owner.IsMonsterForm() && photonView.Owner.GetMonsterSkin() == MonsterType.Insectum)
            {
                var centerWithOffset = standCenter;
                if (isMonsterForm && !isAlignToGround)
                {
                    if (characterLocomotionHandler.HorizontalMovement > 0)
                        centerWithOffset = new Vector3(insectumOffset, centerWithOffset.y, centerWithOffset.z);
                    else if (characterLocomotionHandler.HorizontalMovement < 0)
                        centerWithOffset = new Vector3(-insectumOffset, centerWithOffset.y, centerWithOffset.z);

                    if (characterLocomotionHandler.ForwardMovement > 0)
                        centerWithOffset = new Vector3(centerWithOffset.x, centerWithOffset.y, insectumOffset);
                    else if (characterLocomotionHandler.ForwardMovement < 0)
                        centerWithOffset = new Vector3(centerWithOffset.x, centerWithOffset.y, -insectumOffset);
                }
                // Stunning owns the center while it is active, so the offset is not applied; the
                // inequality check also keeps SetCenter from restarting its coroutine every frame.
                if (!isStunning && currentCenter != centerWithOffset)
                {
                    currentCenter = centerWithOffset;
                    SetCenter(centerWithOffset);
                }
            }
        }

        private void OnTriggerZoneStay(Collider other)
        {
            // Only a local, non-stunned character reacts, and only to solid colliders, so other
            // trigger volumes are ignored.
            if (!photonView.IsMine || other.isTrigger || isStunning) return;

            if (other.gameObject.layer == LayerManager.Default || other.gameObject.layer == LayerManager.TransparentFX){
                var position = characterLocomotion.GameObject.transform.position;
                // Each stay callback raises the character by 0.1 units, so it keeps climbing while
                // the trigger still overlaps a Default or TransparentFX collider.
                characterLocomotion.SetPosition(
                    new Vector3(position.x, position.y + 0.1f, position.z), force: false);
            }
        }

        private void OnAbilityActive(Ability ability, bool activated)
        {
            if (ability is Abilities_MonsterForm) isMonsterForm = activated;

            if (ability is Abilities_Crouch) SetHeight(activated);

            if (ability is Abilities_Stunning)
            {
                isStunning = activated;
                if (activated)
                {
                    // The values are read from the collider at the moment the stun starts, before
                    // the stunning shape replaces them.
                    monsterRadius = capsuleCollider.radius;
                    monsterCenter = capsuleCollider.center;
                    SetRadius(stunningRadius);
                    SetCenter(stunningCenter);
                
                    // The character is moved to the Default layer for the duration of the stun,
                    // and its previous layer is put back when the stun ends.
                    originalLayer = characterLocomotion.GameObject.layer;
                    characterLocomotion.GameObject.layer = LayerManager.Default;
                }
                else
                {
                    SetRadius(monsterRadius);
                    SetCenter(monsterCenter);
                    characterLocomotion.GameObject.layer = originalLayer;
                }
            }else if (ability is AlignToGround)
            {
                isAlignToGround = activated;
                // The radius changes instantly here, because SetRadius skips its animation while
                // aligned; on exit it returns to whatever SetRadius last requested.
                capsuleCollider.radius = isAlignToGround ? defaultRadius : lastRadius;
            }
        }
    
        private void OnDeath(Vector3 position, Vector3 force, GameObject attacker)
        {
            // Disabling the component stops Update.
            enabled = false;
            SetActiveCapsuleTrigger(false);
        }

        private void OnRespawn()
        {
            // The flags are cleared before SetRadius, because SetRadius would otherwise skip its
            // animation if AlignToGround had been active at death.
            isAlignToGround = false;
            isStunning = false;
            enabled = true;
            SetActiveCapsuleTrigger(true);
            SetRadius(defaultRadius);
        }

        void SetHeight(bool crouch) => StartCoroutine(SetHeightDelayed(crouch));

        /// <summary>
        /// Blends height and center over 0.2 s; counter / duration can go above 1 on the last
        /// frame, but Lerp clamps it, so the collider ends exactly on the crouch or stand values.
        /// </summary>
        private IEnumerator SetHeightDelayed(bool crouch)
        {
            var duration = 0.2f;
            var counter = 0f;
            var startHeight = capsuleCollider.height;
            var startCenter = capsuleCollider.center;
            var endHeight = crouch ? crouchHeight : standHeight;
            var endCenter = crouch ? crouchCenter : standCenter;
            
            while (counter < duration)
            {
                counter += Time.deltaTime;
                capsuleCollider.height = Mathf.Lerp(startHeight, endHeight, counter / duration);
                capsuleCollider.center = Vector3.Lerp(startCenter, endCenter, counter / duration);
                
                // The trigger is kept at two thirds of the collider height, for example 1.8
                // becomes 1.2, and shares its center.
                capsuleTrigger.height = capsuleCollider.height / 1.5f;
                capsuleTrigger.center = capsuleCollider.center;
                
                yield return null;
            }
        }
        
        public void SetRadius(float radius)
        {
            // The value is recorded even when it is not applied, so ending AlignToGround can
            // restore it.
            lastRadius = radius;
            
            if (isAlignToGround)
            {
                return;
            }
            
            StartCoroutine(SetRadiusDelayed(radius));
        }
        
        /// <summary>
        /// Blends the radius from its current value to the target over 0.5 s, clamped by Lerp in
        /// the same way as the height.
        /// </summary>
        private IEnumerator SetRadiusDelayed(float radius)
        {
            var duration = 0.5f;
            var counter = 0f;
            var startRadius = capsuleCollider.radius;
      
            while (counter < duration)
            {
                counter += Time.deltaTime;
                capsuleCollider.radius = Mathf.Lerp(startRadius, radius, counter / duration);
                yield return null;
            }
        }

        private void SetCenter(Vector3 center)
        {
            if (_setCenterRoutine != null)
            {
                StopCoroutine(_setCenterRoutine);
            }
            
            _setCenterRoutine = StartCoroutine(SetCenterDelayed(center));
        }

        /// <summary>
        /// Moves the center over 0.5 s, copies it to the trigger each frame, and clears the handle
        /// when it finishes.
        /// </summary>
        private IEnumerator SetCenterDelayed(Vector3 center)
        {
            var duration = 0.5f;
            var counter = 0f;
            var startCenter = capsuleCollider.center;

            while (counter < duration)
            {
                counter += Time.deltaTime;
                capsuleCollider.center = Vector3.Lerp(startCenter, center, counter / duration);
                capsuleTrigger.center = capsuleCollider.center;
                yield return null;
            }

            _setCenterRoutine = null;
        }

        /// <summary>
        /// The active flag is combined with IsMine, so the trigger can be on only for the owner.
        /// </summary>
        private void SetActiveCapsuleTrigger(bool active) => triggerZone.gameObject.SetActive(photonView.IsMine & active);
        
        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
            EventHandler.UnregisterEvent<Ability, bool>(characterLocomotion.GameObject, "OnCharacterAbilityActive", OnAbilityActive);
            EventHandler.UnregisterEvent<Vector3, Vector3, GameObject>(characterLocomotion.GameObject, "OnDeath", OnDeath);
            EventHandler.UnregisterEvent(characterLocomotion.GameObject, "OnRespawn", OnRespawn);
        }
    }
}

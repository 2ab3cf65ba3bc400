/*
 * Finds which networked remote character the player is currently looking at, and broadcasts it
 * every frame. Detection comes from the base class. ValidateObject narrows hits to objects on the
 * remote-character layer that have a PhotonView in a parent. It also records that view and its
 * distance as a side effect. Update then polls CanStartAbility each frame, which dispatches the
 * result and starts or stops the ability to match it.
 */
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Utility.Events;
using Opsive.Shared.Game;
using Opsive.UltimateCharacterController.Character.Abilities;
using Opsive.UltimateCharacterController.Game;
using Photon.Pun;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Abilities
{
    [DefaultStartType(AbilityStartType.Automatic)]
    [DefaultStopType(AbilityStopType.Manual)]
    public class LookAtRemoteCharacter : DetectObjectAbilityBase
    {
        /// <summary>
        /// One event instance is created in Awake and reused for every dispatch, so listeners
        /// receive the same object each time with only Character changed.
        /// </summary>
        private global::ElteVan.Mimicry.Character.Events.LookAtCharacter lookAtCharacterEvent;
        public PhotonView RemoteCharacter { get; private set; }
        public float Distance { get; private set; }

        public override void Awake()
        {
            base.Awake();

            lookAtCharacterEvent = new global::ElteVan.Mimicry.Character.Events.LookAtCharacter();
        }

        /// <summary>
        /// Dispatches on every call, whether or not a target was found. On failure the stored
        /// target is cleared first, so listeners get a null Character. On success they get whatever
        /// ValidateObject last stored.
        /// </summary>
        public override bool CanStartAbility()
        {
            var result = true;

            if (!base.CanStartAbility())
            {
                RemoteCharacter = null;
                Distance = 0;

                result = false;
            }

            lookAtCharacterEvent.Character = RemoteCharacter;
            EventBus.Dispatch(lookAtCharacterEvent);

            return result;
        }

        /// <summary>
        /// Manual stop means nothing else ends the ability, so this per-frame poll is what stops it
        /// once no remote character is detected.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (CanStartAbility())
            {
                StartAbility();
            }
            else
            {
                StopAbility();
            }
        }

        protected override bool ValidateObject(GameObject obj, RaycastHit? raycastHit)
        {
            if (!base.ValidateObject(obj, raycastHit))
            {
                return false;
            }

            // Only objects on the remote-character layer qualify, which rules out the local
            // character and scenery.
            if (obj.layer != LayerManager.RemoteCharacter)
            {
                return false;
            }

            var photonView = obj.GetCachedParentComponent<PhotonView>();

            if (photonView != null)
            {
                RemoteCharacter = photonView;
                // Measured from this character's transform to the hit object's transform, not to
                // the ray's hit point.
                Distance = Vector3.Distance(m_Transform.position, obj.transform.position);

                return true;
            }

            return false;
        }
    }
}

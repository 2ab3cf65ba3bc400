/*
 * Per-monster configuration and ambient sound for a model under a character with
 * UltimateCharacterLocomotion. The getters hand the serialized monster data to other code, with
 * Health choosing the deathmatch value when that mode is on. While enabled, breathing loops and
 * Photon events are received; only the owner of the character's PhotonView times idle sounds,
 * raising MonsterIdle to the other clients and playing the clip itself, while receivers play it
 * from OnEvent.
 */
using ElteVan.Mimicry.Character.Abilities;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Photon;
using Opsive.Shared.Inventory;
using Opsive.UltimateCharacterController.Audio;
using Opsive.UltimateCharacterController.Character;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Monsters
{
    public class Monster : MonoBehaviour, IOnEventCallback
    {
        [SerializeField] private MonsterType type;
        [SerializeField] private ItemDefinitionBase bodyItem;
        [SerializeField] private RuntimeAnimatorController animatorController;
        [SerializeField] private Avatar animatorAvatar;
        [SerializeField] private float colliderRadius;
        [SerializeField] private float speedMultiplier;
        [SerializeField] private float health;
        [SerializeField] private float healthDeathmatch;
        [SerializeField] private AudioClipSet transformToMonsterSound;
        [SerializeField] private AudioClipSet transformToHumanSound;
        [SerializeField] private AudioClipSet stunAudioClipSet;
        [SerializeField] private AudioClipSet regenerationAudioClipSet;
        [SerializeField] private AudioClipSet resurrectionAudioClipSet;
        [SerializeField] private AudioClipSet takeDamageAudioClipSet = new AudioClipSet();
        [SerializeField] private AudioClipSet breathingAudioClipSet;
        [SerializeField] private AudioClipSet idleAudioClipSet;
        [SerializeField] private float idleMinDelay;
        [SerializeField] private float idleMaxDelay;
        
        /// <summary>
        /// Time.time after which the owner may next play an idle clip.
        /// </summary>
        private float nextIdleTime;
        private PhotonView photonView;
        private Stunning stunning;
        
        public MonsterType Type => type;
        public ItemDefinitionBase BodyItem => bodyItem;
        public RuntimeAnimatorController AnimatorController => animatorController;
        public Avatar AnimatorAvatar => animatorAvatar;
        public float ColliderRadius => colliderRadius;
        public float SpeedMultiplier => speedMultiplier;
        /// <summary>
        /// Read on every access, so a mode change is picked up without re-enabling the monster.
        /// </summary>
        public float Health => GameModeObjectsManager.IsDeathmatch ? healthDeathmatch : health;
        
        public AudioClipSet TransformToMonsterSound => transformToMonsterSound;
        public AudioClipSet TransformToHumanSound => transformToHumanSound;
        public AudioClipSet StunAudioClipSet => stunAudioClipSet;
        public AudioClipSet RegenerationAudioClipSet => regenerationAudioClipSet;
        public AudioClipSet ResurrectionAudioClipSet => resurrectionAudioClipSet;
        public AudioClipSet TakeDamageAudioClipSet => takeDamageAudioClipSet;

        private void OnEnable()
        {
            // Update uses both cached references, so the controller must carry a Stunning ability
            // and a PhotonView.
            var controller = GetComponentInParent<UltimateCharacterLocomotion>();
            stunning = controller.GetAbility<Stunning>();
            photonView = controller.GetComponent<PhotonView>();

            breathingAudioClipSet.PlayAudioClip(gameObject, true);
            nextIdleTime = CreateNextIdleTime();

            PhotonNetwork.AddCallbackTarget(this);
        }

        private void Update()
        {
            if (!photonView.IsMine)
                return;
            
            // While stunned the timer is not moved, so an overdue idle plays on the first frame
            // after the stun ends.
            if (Time.time >= nextIdleTime && !stunning.IsActive)
            {
                nextIdleTime = CreateNextIdleTime();

                // RaiseEventOptions.Default sends to the other clients only, hence the local
                // PlayIdle call below; with unreliable delivery a lost idle is simply not heard
                // remotely.
                PhotonNetwork.RaiseEvent(PhotonEventID.MonsterIdle, null, RaiseEventOptions.Default, 
                    ExitGames.Client.Photon.SendOptions.SendUnreliable);
                
                PlayIdle();
            }
        }

        public void OnEvent(ExitGames.Client.Photon.EventData e)
        {
            // Only the event code is checked and there is no payload, so each enabled Monster on
            // the receiving client plays its idle clip.
            if (e.Code == PhotonEventID.MonsterIdle)
                PlayIdle();
        }

        private void PlayIdle()
        {
            idleAudioClipSet.PlayAudioClip(gameObject);
        }

        /// <summary>
        /// Random.Range on floats includes both ends: with delays 5 and 10 at Time.time 100, the
        /// next idle falls between 105 and 110.
        /// </summary>
        private float CreateNextIdleTime()
        {
            return Time.time + Random.Range(idleMinDelay, idleMaxDelay);
        }
        
        private void OnDisable()
        {
            // Undoes OnEnable: stops the looping breathing and stops receiving Photon events.
            breathingAudioClipSet.Stop(gameObject);
            
            PhotonNetwork.RemoveCallbackTarget(this);
        }
    }
}

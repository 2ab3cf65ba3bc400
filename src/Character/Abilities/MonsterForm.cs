/*
 * Switches a monster player's character between human and monster form as a two-phase
 * transformation. Starting the ability, or calling TransformToHuman, begins a change. It locks
 * gameplay input, sets an animator transition index and plays sound. transformationCompleted is
 * cleared while the change is in progress. Events raised on the character's GameObject later call
 * TransformationComplete, which applies the final form. That covers speed, damage sounds, movement
 * type, items, foot effects and the voice speaker. It then re-enables input, and on the way back
 * to human it also stops the ability. OnRespawn forces everything back to human if the monster
 * body is still shown. A trigger zone provides the short-lived CanAttack flag used in deathmatch.
 */
using ElteVan.Mimicry.Character.Audio;
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Character.Monsters;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Monster;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Objects;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.UI.Input;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using Opsive.Shared.Events;
using Opsive.Shared.Game;
using Opsive.UltimateCharacterController.Audio;
using Opsive.UltimateCharacterController.Character.Abilities;
using Opsive.UltimateCharacterController.Character.Abilities.Items;
using Opsive.UltimateCharacterController.Game;
using System.Collections;
using Opsive.UltimateCharacterController.ThirdPersonController.Character.MovementTypes;
using UnityEngine;
using CharacterFootEffects = Opsive.UltimateCharacterController.Character.CharacterFootEffects;

namespace ElteVan.Mimicry.Character.Abilities
{
    [DefaultStartType(AbilityStartType.ButtonDown)]
    [DefaultStopType(AbilityStopType.Manual)]
    [DefaultInputName("MonsterForm")]
    [DefaultState("Monster")]
    public class MonsterForm : Ability
    {
        [SerializeField] private GameObject humanObject;
        [SerializeField] private CapsuleColliderController colliderController;
        [SerializeField] private AudioSource speaker;
        [SerializeField] private TriggerZoneStay monsterAttackZone;
        /// <summary>
        /// True while a remote character keeps touching the attack zone. It drops back to false 0.3
        /// seconds after the last trigger-stay callback.
        /// </summary>
        public bool CanAttack { get; private set; }

        private Animator animator;
        private readonly Subscriptions subscriptions = new Subscriptions();
        private SpawnedCharacter character;
        private SpeedController speedController;
        private ItemController itemController;
        private CharacterFootEffects humanFootEffects;
        private Monster monster;

        /// <summary>
        /// Human-form animator settings, captured in Awake so they can be restored after the
        /// monster's controller and avatar replace them.
        /// </summary>
        private RuntimeAnimatorController defaultAnimatorController;
        private Avatar defaultAnimatorAvatar;
        private float defaultColliderRadius;
        /// <summary>
        /// Filled at each transformation start and restored on return to human or on respawn.
        /// </summary>
        private AudioClipSet humanTakeDamageAudioClipSet;
        /// <summary>
        /// Computed once, from the monster's multiplier adjusted by the speed skill, on the first
        /// start. It is reused for later transformations.
        /// </summary>
        private float monsterSpeed;

        /// <summary>
        /// Starts true so the first transformation is allowed. It is cleared when a transformation
        /// begins and set again by TransformationComplete, which is how repeated completion events
        /// are ignored.
        /// </summary>
        private bool transformationCompleted = true;

        /// <summary>
        /// The handlers are kept in fields because OnDestroy must unregister the exact same
        /// delegate instances. A fresh lambda would not match and would stay registered.
        /// </summary>
        private System.Action onTransformationIntoMonsterComplete;
        private System.Action onTransformationIntoHumanComplete;

        /// <summary>
        /// Resolved from the spawn manager on first access and cached.
        /// </summary>
        private SpawnedCharacter Character
        {
            get
            {
                if (character == null)
                {
                    character = SceneSingleton<SpawnManager>.Instance.GetCharacter(m_GameObject);
                }

                return character;
            }
        }

        public override bool IsConcurrent => true;

        public override void Awake()
        {
            base.Awake();

            animator = m_GameObject.GetCachedComponent<Animator>();
            defaultAnimatorController = animator.runtimeAnimatorController;
            defaultAnimatorAvatar = animator.avatar;

            speedController = m_GameObject.GetCachedComponent<SpeedController>();
            itemController = m_GameObject.GetCachedComponent<ItemController>();
            humanFootEffects = m_GameObject.GetCachedComponent<CharacterFootEffects>();
            defaultColliderRadius = colliderController.DefaultRadius;
            monsterAttackZone.gameObject.SetActive(false);

            onTransformationIntoMonsterComplete = () => { TransformationComplete(true); };
            onTransformationIntoHumanComplete = () => { TransformationComplete(false); };
            EventHandler.RegisterEvent(m_GameObject, "OnTransformationIntoMonsterComplete", onTransformationIntoMonsterComplete);
            EventHandler.RegisterEvent(m_GameObject, "OnTransformationIntoHumanComplete", onTransformationIntoHumanComplete);
            EventHandler.RegisterEvent(m_GameObject, "OnRespawn", OnRespawn);
            subscriptions.Add(monsterAttackZone.onTriggerStay.Subscribe(OnMonsterAttackZoneStay));
        }

        private void OnMonsterAttackZoneStay(Collider other)
        {
            if (other.gameObject.layer == LayerManager.RemoteCharacter)
            {
                CanAttack = true;
                // Restarting the timer on each stay callback keeps CanAttack true while the target
                // remains. Only the newest 0.3-second wait can clear it.
                monsterAttackZone.StopAllCoroutines();
                monsterAttackZone.StartCoroutine(WaitAttack());
            }
        }

        private IEnumerator WaitAttack()
        {
            yield return new WaitForSeconds(0.3f);

            CanAttack = false;
        }

        public override bool CanStartAbility()
        {
            // Only characters whose player is a monster can transform. For the local player, a
            // transformation already in progress also blocks a new start, while remote copies are
            // not gated by that flag.
            return Character.Player.IsMonster() && (!Character.IsLocalPlayer || transformationCompleted) && base.CanStartAbility();
        }

        /// <summary>
        /// Applies the form directly. Because of the early return in TransformationComplete, it
        /// only has an effect while a transformation is in progress.
        /// </summary>
        public void SetTransformation(bool isMonster)
        {
            TransformationComplete(isMonster);
        }

        protected override void AbilityStarted()
        {
            base.AbilityStarted();

            if (!monster)
            {
                // The monster body is looked up lazily on the first transformation and kept for
                // later ones.
                monster = MonsterManager.GetCharacterMonster(Character);

                monsterSpeed = monster.SpeedMultiplier;
                Character.SkillController.UpgradeSkill(CharacterType.Monster, "speed", ref monsterSpeed);
            }

            SetGameplayInput(false);

            transformationCompleted = false;

            monster.gameObject.SetActive(true);
            humanObject.SetActive(false);

            humanTakeDamageAudioClipSet = Character.Health.TakeDamageAudioClipSet;

            // The monster's controller and avatar are swapped in right away, and
            // TransformationIndex 1 tells the animator to play the into-monster transition.
            animator.runtimeAnimatorController = monster.AnimatorController;
            animator.avatar = monster.AnimatorAvatar;
            animator.SetTrigger("TransformationChange");
            animator.SetInteger("TransformationIndex", 1);

            colliderController.SetRadius(monster.ColliderRadius);

            monster.TransformToMonsterSound.PlayAudioClip(m_GameObject);

            // Held items are dropped 0.2 seconds after the transformation starts rather than
            // immediately.
            SchedulerBase.Schedule(0.2f, () =>
            {
                itemController.DropItems();
            });

            PlayVibration();
        }

        private void PlayVibration()
        {
            if (Character.IsLocalPlayer)
            {
                Singleton<GameManager>.Instance.VibrationManager.PlayMediumVibration();
            }
        }

        private void TransformationComplete(bool isMonsterForm)
        {
            if (transformationCompleted)
            {
                return;
            }

            var player = Character.Player;
            // Resets the animator index to 0 once the transition has finished.
            animator.SetInteger("TransformationIndex", 0);
            transformationCompleted = true;
            humanFootEffects.enabled = !isMonsterForm;
            // The voice speaker is always muted in monster form. In human form it follows the
            // voice manager's mute setting for this character.
            speaker.mute = isMonsterForm || Singleton<GameManager>.Instance.VoiceManager.IsMuted(Character);
            // The attack zone is only enabled in deathmatch while in monster form.
            monsterAttackZone.gameObject.SetActive(GameModeObjectsManager.IsDeathmatch & isMonsterForm);

            // Only the local player writes its monster-form state on the player object.
            if (player.IsLocal)
            {
                player.SetMonsterForm(isMonsterForm);
            }

            if (isMonsterForm)
            {
                speedController.SetSpeedMultiplier(monsterSpeed);
                Character.Health.TakeDamageAudioClipSet = monster.TakeDamageAudioClipSet;
                Character.CharacterLocomotion.SetMovementType(typeof(Combat));
                if (GameModeObjectsManager.IsDeathmatch)
                {
                    // In deathmatch, monster-form health switches to auto-increase. Only OnRespawn
                    // switches it back to None.
                    Character.Health.HealthAttribute.AutoUpdateValueType = Opsive.UltimateCharacterController.Traits.Attribute.AutoUpdateValue.Increase;
                }

                if (player.IsLocal)
                {
                    // The monster body item is added only by the local player, but it is removed
                    // on every copy when returning to human form.
                    Character.ItemController.AddItem(monster.BodyItem);
                }
            }
            else
            {
                animator.runtimeAnimatorController = defaultAnimatorController;
                animator.avatar = defaultAnimatorAvatar;

                speedController.SetDefaultSpeedMultiplier();
                monster.gameObject.SetActive(false);
                humanObject.SetActive(true);
                Character.Health.TakeDamageAudioClipSet = humanTakeDamageAudioClipSet;
                Character.ItemController.RemoveItem(monster.BodyItem, false);
                Character.CharacterLocomotion.SetMovementType(typeof(Adventure));

                // Returning to human form ends the ability. Since the stop type is manual, this is
                // the normal way it stops.
                StopAbility();
            }

            SetGameplayInput(true);
        }

        public override void Update()
        {
            base.Update();

            // Voluntary reverting is local-only and disabled in deathmatch, so there a monster
            // stays in monster form until respawn.
            if (!Character.IsLocalPlayer || GameModeObjectsManager.IsDeathmatch)
            {
                return;
            }

            if (RewiredController.GetButtonDown("HumanForm") && !Character.Player.IsStunned() && Character.Player.IsMonsterForm() && transformationCompleted)
            {
                TransformToHuman();
            }
        }

        /// <summary>
        /// Starts the reverse transition with TransformationIndex 2. The collider returns to human
        /// size immediately, while animator, speed and items are restored only when the completion
        /// event arrives.
        /// </summary>
        public void TransformToHuman()
        {
            SetGameplayInput(false);

            monster.TransformToHumanSound.PlayAudioClip(m_GameObject);

            if (Character.IsLocalPlayer)
            {
                // Only the local player notifies the monster manager. Remote copies just play the
                // transition.
                SceneSingleton<MonsterManager>.Instance.TransformToHuman();
            }

            transformationCompleted = false;

            animator.SetTrigger("TransformationChange");
            animator.SetInteger("TransformationIndex", 2);
            colliderController.SetRadius(defaultColliderRadius);

            PlayVibration();
        }

        private void SetGameplayInput(bool active)
        {
            EventBus.Dispatch(new GameplayInputChanged(m_GameObject, active));
        }

        /// <summary>
        /// Acts only if the monster body exists and is showing. It restores the same human state as
        /// a completed reverse transition, plus collider radius, health auto-update and the attack
        /// flag, without waiting for any animation.
        /// </summary>
        private void OnRespawn()
        {
            if (monster && monster.gameObject.activeSelf)
            {
                humanFootEffects.enabled = true;
                speaker.mute = Singleton<GameManager>.Instance.VoiceManager.IsMuted(Character);
                animator.runtimeAnimatorController = defaultAnimatorController;
                animator.avatar = defaultAnimatorAvatar;

                speedController.SetDefaultSpeedMultiplier();
                monster.gameObject.SetActive(false);
                humanObject.SetActive(true);
                colliderController.SetRadius(defaultColliderRadius);
                Character.Health.TakeDamageAudioClipSet = humanTakeDamageAudioClipSet;
                Character.ItemController.RemoveItem(monster.BodyItem, false);
                Character.Health.HealthAttribute.AutoUpdateValueType = Opsive.UltimateCharacterController.Traits.Attribute.AutoUpdateValue.None;
                Character.CharacterLocomotion.SetMovementType(typeof(Adventure));
                monsterAttackZone.gameObject.SetActive(false);
                CanAttack = false;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            EventHandler.UnregisterEvent(m_GameObject, "OnTransformationIntoMonsterComplete", onTransformationIntoMonsterComplete);
            EventHandler.UnregisterEvent(m_GameObject, "OnTransformationIntoHumanComplete", onTransformationIntoHumanComplete);
            EventHandler.UnregisterEvent(m_GameObject, "OnRespawn", OnRespawn);
            subscriptions.UnsubscribeAll();
        }
    }
}

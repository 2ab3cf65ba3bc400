/*
 * Extends the character health component with game rules for humans, monsters and escaped
 * characters. Awake caches sibling components and registers for ability and attribute events.
 * Start sets the health maximum, raised by the hp skill upgrade for players, and picks gendered
 * audio clips. OnDamage sorts each hit by victim and attacker: monsters are kept above their
 * minimum and can die only through DieMonsterDelayed while stunned, and humans hit by a monster in
 * monster form need a clear line of sight and gain a speed boost. Die holds back the local monster
 * owner's death until the delayed routine sets monsterIsDead, and OnRespawn reapplies the upgrade
 * and clears both death flags.
 */
namespace ElteVan.Mimicry.Character
{
    using ElteVan.Mimicry.Audio.Events;
    using ElteVan.Mimicry.Character.Abilities;
    using ElteVan.Mimicry.Character.Events;
    using ElteVan.Mimicry.Character.Monsters;
    using ElteVan.Mimicry.Character.Skins;
    using ElteVan.Mimicry.Character.Upgrade;
    using ElteVan.Mimicry.Game.Modes;
    using ElteVan.Mimicry.Game.Spawn;
    using ElteVan.Mimicry.Photon;
    using ElteVan.Mimicry.Utility;
    using ElteVan.Mimicry.Utility.Events;
    using Opsive.Shared.Events;
    using Opsive.Shared.Game;
    using Opsive.Shared.Inventory;
    using Opsive.UltimateCharacterController.Audio;
    using Opsive.UltimateCharacterController.Character.Abilities;
    using Opsive.UltimateCharacterController.Traits;
    using global::Photon.Pun;
    using System.Collections;
    using UnityEngine;

    public class MimicryHealth : CharacterHealth
    {
        [SerializeField] protected bool isAI;
        [SerializeField] protected ItemDefinitionBase weaponToKillMonster;
        /// <summary>
        /// Minimum seconds between accepted monster hits on this character; OnDamage enforces it
        /// only for attackers whose monster skin is Strong.
        /// </summary>
        [SerializeField] protected float monsterAttackDelay;
        /// <summary>
        /// Length of the window in which hits on this character in monster form are summed into one
        /// damage animation.
        /// </summary>
        [SerializeField] protected float monsterDamageDelay;
        /// <summary>
        /// Seconds waited after the stunned monster has fallen before Die is called.
        /// </summary>
        [SerializeField] protected float monsterDieDelay;
        [SerializeField] protected AudioClipSet manDamageClipSet;
        [SerializeField] protected AudioClipSet womanDamageClipSet;
        [SerializeField] protected AudioClipSet manHealClipSet;
        [SerializeField] protected AudioClipSet womanHealClipSet;
        [SerializeField] protected LayerMask monsterDamageLayers;

        private PhotonView photonView;
        private Attribute healthAttribute;
        private SpeedController speed;
        private SkillController skillController;
        private Animator animator;
        /// <summary>
        /// Sum of raw hit amounts in the current monster-form window, read and cleared by
        /// ShowMonsterDamage.
        /// </summary>
        private float damage;
        private float timeLastDamageFromMonster;
        private float timeLastDamageMonster;
        /// <summary>
        /// Set by DieMonsterDelayedRoutine just before Die, so Die's guard for the local monster
        /// owner lets that call through.
        /// </summary>
        private bool monsterIsDead;
        /// <summary>
        /// Guards DieMonsterDelayed so a second kill hit cannot start another routine; cleared on
        /// respawn.
        /// </summary>
        private bool dieMonsterDelayed;

        /// <summary>
        /// True while BoostRoutine runs, so a later monster hit cannot stack a second boost.
        /// </summary>
        public bool IsBoosted { get; private set; }
        public Attribute HealthAttribute => healthAttribute;

        #region Unity lifecycle

        protected override void Awake()
        {
            base.Awake();

            photonView = gameObject.GetCachedComponent<PhotonView>();
            var attributeManager = gameObject.GetCachedComponent<AttributeManager>();
            healthAttribute = attributeManager.GetAttribute(HealthAttributeName);
            speed = gameObject.GetCachedComponent<SpeedController>();
            skillController = gameObject.GetCachedComponent<SkillController>();
            animator = gameObject.GetCachedComponent<Animator>();

            // Both registrations are removed again in OnDestroy.
            EventHandler.RegisterEvent<Ability, bool>(m_GameObject, "OnCharacterAbilityActive", OnAbilityActive);
            EventHandler.RegisterEvent<Attribute>(m_GameObject, "OnAttributeUpdateValue", OnAttributeUpdateValue);
        }

        private void Start()
        {
            SpawnedCharacter spawnedCharacter = SpawnManager.Instance.GetCharacter(gameObject);
            SkinData skinData = spawnedCharacter.GetHumanSkin();
            // Starts from the configured maximum; UpgradeSkill may change it through the ref
            // argument, so non-player characters keep the configured value.
            float amount = healthAttribute.MaxValue;

            if (spawnedCharacter.IsPlayer)
            {
                skillController.UpgradeSkill(CharacterType.Human, "hp", ref amount);
            }    

            healthAttribute.MaxValue = amount;
            // Value is set to the new maximum so the character starts at full health.
            healthAttribute.Value = amount;
            // Turns off the attribute's automatic value updates, so it no longer changes value on
            // its own.
            healthAttribute.AutoUpdateValueType = Attribute.AutoUpdateValue.None;
            SetAudioClipsByGender(skinData.gender);
        }

        private void OnAbilityActive(Ability ability, bool activated)
        {
            // Clips are picked again when a skin change ends, because the new skin may have
            // another gender.
            if (ability is SkinChange && activated == false)
            {
                var skin = ((SkinChange)ability).CurrentSkin;
                SetAudioClipsByGender(skin.gender);
            }
        }

        private void OnAttributeUpdateValue(Attribute attribute)
        {
            if (attribute != healthAttribute) return;
            EventBus.Dispatch(new CharacterHealthChanged(photonView.Owner, attribute.Value));
        }

        private void SetAudioClipsByGender(Gender gender)
        {
            bool isMan = gender == Gender.Man;
            TakeDamageAudioClipSet = isMan ? manDamageClipSet : womanDamageClipSet;
            HealAudioClipSet = isMan ? manHealClipSet : womanHealClipSet;
        }

        #endregion

        public override void OnDamage(float amount, Vector3 position, Vector3 direction, float forceMagnitude, int frames, float radius, GameObject attackerCharacter, object attackerObject, Collider hitCollider)
        {
            var hasAnyDamage = false;
            var attacker = SpawnManager.Instance.GetCharacter(attackerCharacter);
            var characterSpawned = SpawnManager.Instance.GetCharacter(gameObject);

            // Characters that escaped through a gate or hatch ignore every hit and raise no
            // CharacterDamaged event.
            if (characterSpawned.IsGateEscaped() || characterSpawned.IsHatchEscaped())
            {
                return;
            }

            // A hit from the character itself is ignored; a null attacker, such as an environment
            // source, passes on.
            if (attacker != null && attacker.Id == characterSpawned.Id)
            {
                return;
            }

            if (characterSpawned.IsMonster())
            {
                // In classic mode a stunned monster takes no damage at all; death starts only when
                // the attacker's active weapon is weaponToKillMonster, with force built as
                // direction times magnitude.
                if (characterSpawned.IsStunned() && GameModeObjectsManager.IsClassic)
                {
                    if (attacker != null)
                    {
                        var characterItems = attackerCharacter.GetCachedComponent<ItemController>();

                        if (characterItems.GetActiveWeapon().ItemDefinition == weaponToKillMonster)
                        {
                            var force = direction * forceMagnitude;
                            DieMonsterDelayed(position, force, attackerCharacter, monsterDieDelay);
                        }
                    }

                    return;
                }

                // Caps the hit so health stays one above the minimum: with value 100, min 0 and a
                // hit of 150, the cap is 99 and health ends at 1.
                var monsterDamage = Mathf.Min(amount, healthAttribute.Value - healthAttribute.MinValue - 1);

                base.OnDamage(monsterDamage, position, direction, forceMagnitude, frames, radius, attackerCharacter, attackerObject, hitCollider);
                hasAnyDamage = true;

                // The first hit after the window expires clears the sum, stamps the time and
                // schedules the animation. Later hits only add to damage, which is cleared when
                // the next window opens.
                if (characterSpawned.IsMonsterForm())
                {
                    if (Time.time > timeLastDamageMonster + monsterDamageDelay)
                    {
                        damage = 0;
                        timeLastDamageMonster = Time.time;
                        StartCoroutine(ShowMonsterDamage());
                    }

                    // The raw amount is summed, not the capped monsterDamage.
                    damage += amount;
                }
            }
            else if (attacker != null && attacker.IsMonster() && attacker.IsMonsterForm())
            {
                // Only Strong monsters are rate limited; the timestamp below is updated even when
                // the raycast then blocks the hit.
                if (Time.time < timeLastDamageFromMonster + monsterAttackDelay && attacker.Player.GetMonsterSkin() == MonsterType.Strong) return;
                timeLastDamageFromMonster = Time.time;

                // Casts from 1.2 units above this character toward the same height on the
                // attacker, up to 5 units, ignoring triggers. Damage applies only when the first
                // collider hit is tagged Player or Bot, so an obstacle in between blocks it.
                Vector3 monsterOrigin = m_Transform.position + 1.2f * m_Transform.up;
                Vector3 playerTarget = attackerCharacter.transform.position + 1.2f * attackerCharacter.transform.up;
                var ray = new Ray(monsterOrigin, (playerTarget - monsterOrigin));

                if (Physics.Raycast(ray, out RaycastHit hit, 5f, monsterDamageLayers, QueryTriggerInteraction.Ignore))
                {
                    if (hit.collider.CompareTag("Player") || hit.collider.CompareTag("Bot"))
                    {
                        base.OnDamage(amount, position, direction, forceMagnitude, frames, radius, attackerCharacter, attackerObject, hitCollider);
                        hasAnyDamage = true;

                        // The boost runs in classic mode only, once at a time; chase music starts
                        // only for a local human player who is still alive.
                        if (IsBoosted == false && GameModeObjectsManager.IsClassic)
                        {
                            StartCoroutine(BoostRoutine());

                            if (isAI == false && photonView.IsMine && IsAlive())
                            {
                                EventBus.Dispatch(new ChaseMusicStarted());
                            }
                        }
                    }
                }
            }
            else
            {
                base.OnDamage(amount, position, direction, forceMagnitude, frames, radius, attackerCharacter, attackerObject, hitCollider);
                hasAnyDamage = true;
            }

            // Raised for non-AI characters whenever base damage was applied on any branch.
            if ((isAI == false) && hasAnyDamage)
            {
                EventBus.Dispatch(new CharacterDamaged(photonView.Owner));
            }
        }

        public void DieMonsterDelayed(Vector3 position, Vector3 force, GameObject attacker, float dieDelay = 0)
        {
            if (dieMonsterDelayed) return;
            dieMonsterDelayed = true;
            StartCoroutine(DieMonsterDelayedRoutine(position, force, attacker, dieDelay));
        }

        private IEnumerator DieMonsterDelayedRoutine(Vector3 position, Vector3 force, GameObject attacker, float dieDelay)
        {
            // Waits until the Stunning ability reports the fall, marks it dead, then waits
            // dieDelay before calling Die.
            var stunning = m_CharacterLocomotion.GetAbility<Stunning>();

            yield return new WaitUntil(() => stunning.IsFall);

            stunning.IsDead = true;
            yield return new WaitForSeconds(dieDelay);
            monsterIsDead = true;
            Die(position, force, attacker);
        }

        public override void Die(Vector3 position, Vector3 force, GameObject attacker)
        {
            if (isAI == false)
            {
                // For a local, non-AI monster owner, any death before the delayed routine sets
                // monsterIsDead is cancelled.
                if (photonView.IsMine && photonView.Owner.IsMonster() && monsterIsDead == false)
                {
                    // We have to set minimum value to be able to kill monster when it's stunned.
                    healthAttribute.Value = 1;
                    return;
                }
            }

            // A null attacker is credited to the FireEffect on this object when one exists.
            if (attacker == null)
            {
                if (TryGetComponent(out FireEffect fireEffect))
                {
                    attacker = fireEffect.Attacker;
                }
            }

            base.Die(position, force, attacker);
        }

        private IEnumerator ShowMonsterDamage()
        {
            // Waiting for the end of the frame lets all hits in that frame be summed first; a
            // total above 25 selects damage index 2, otherwise 1.
            yield return new WaitForEndOfFrame();
            animator.SetTrigger("DamageIndexChange");
            animator.SetInteger("DamageIndex", damage > 25 ? 2 : 1);
            damage = 0;
        }

        private IEnumerator BoostRoutine()
        {
            IsBoosted = true;
            speed.AddBoost(Configuration.boostSpeedMultiplier);
            EventBus.Dispatch(new BoostStarted(gameObject));
            // The int cast drops the fraction, so a boost time of 3.7 waits 3 seconds.
            yield return new WaitForSeconds((int)Configuration.boostTime);
            speed.RemoveBoost(Configuration.boostSpeedMultiplier);
            IsBoosted = false;
            EventBus.Dispatch(new BoostStopped(gameObject));
        }

        public void HealToMaxValue()
        {
            // Heals the missing amount: at 40 of 100 it heals 60.
            Heal(healthAttribute.MaxValue - healthAttribute.Value);
        }

        protected override void OnRespawn()
        {
            base.OnRespawn();
            // Unlike Start, this takes the value left by the base respawn as the starting amount
            // and applies the hp upgrade for every character before setting both maximum and
            // value.
            float newMaxFAmount = healthAttribute.Value;
            skillController.UpgradeSkill(CharacterType.Human, "hp", ref newMaxFAmount);
            healthAttribute.MaxValue = newMaxFAmount;
            healthAttribute.Value = newMaxFAmount;
            monsterIsDead = false;
            dieMonsterDelayed = false;
        }

        private void OnDestroy()
        {
            EventHandler.UnregisterEvent<Ability, bool>(m_GameObject, "OnCharacterAbilityActive", OnAbilityActive);
            EventHandler.UnregisterEvent<Attribute>(m_GameObject, "OnAttributeUpdateValue", OnAttributeUpdateValue);
        }
    }
}

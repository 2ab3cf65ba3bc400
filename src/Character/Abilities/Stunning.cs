/*
 * Implements a monster's stun-and-regenerate state on top of the character controller. On the
 * owning client, damage that leaves health within one point of its minimum starts the ability,
 * switching to monster form first if needed. In classic mode the attacker is recorded as the
 * stunner; in deathmatch the monster is then made to die. While the stun is active, the local
 * player can press a button to bring the end time closer. Once StunningEndTime passes,
 * StopStunning heals to full and plays the recovery animation. The OnStunningFall and
 * OnStunningComplete events then drive the regeneration sound and finally end the ability.
 */
using System.Collections;

using Opsive.Shared.Game;
using Opsive.Shared.Utility;
using Opsive.Shared.Events;
using Opsive.UltimateCharacterController.Character.Abilities;
using UnityEngine;

using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Monster;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.UI.Input;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Character.Abilities
{
	[DefaultStartType(AbilityStartType.Manual)]
	[DefaultStopType(AbilityStopType.Manual)]
	[DefaultState("Stunning")]
	[DefaultAllowPositionalInput(false)]
	[DefaultAllowRotationalInput(false)]
	public class Stunning : Ability
	{
		[SerializeField]
		private float bonusTime;

		private SpawnedCharacter character;
		/// <summary>
		/// Looked up from the spawn manager on first use and cached; the lookup is repeated while
		/// it returns null.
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

		private float stunningDuration;
		private bool isStunned;

		public override bool IsConcurrent => true;

		private Animator animator;
		private MonsterForm monsterForm;
		private Monsters.Monster monster;
		private ItemController itemController;
		public bool IsFall { get; private set; }

		private bool isDead;
		public bool IsDead
		{
			get
			{
				return isDead;
			}
			// Setting true stops the regeneration sound and, for the local player, dispatches
			// StunningChanged(false); setting false only stores the flag.
			set
			{
				isDead = value;
				if (value)
				{
					monster.RegenerationAudioClipSet.Stop(m_GameObject);

					if (Character.IsLocalPlayer)
					{
						EventBus.Dispatch(new StunningChanged(false));
					}
				}
			}
		}

		public float StunningCounter { get; set; }
		/// <summary>
		/// Absolute Time.time at which Update ends the stun; it is set at start and moved earlier
		/// by each speed-up press.
		/// </summary>
		public float StunningEndTime { get; private set; }

		public override void Awake()
		{
			base.Awake();

			// The int cast truncates the configured duration to whole seconds, so 7.9 becomes 7.
			stunningDuration = (int)Configuration.stunningDuration;
			animator = m_GameObject.GetCachedComponent<Animator>();
			monsterForm = m_CharacterLocomotion.GetAbility<MonsterForm>();
			itemController = m_GameObject.GetCachedComponent<ItemController>();

			// OnRespawn is registered on every client, unlike the handlers in Start.
			EventHandler.RegisterEvent(m_GameObject, "OnRespawn", OnRespawn);
		}
		public override void Start()
		{
			base.Start();

			// Damage and animation-event handlers run only where this client owns the PhotonView,
			// so stun decisions happen on a single client.
			if (m_GameObject.GetCachedComponent<global::Photon.Pun.PhotonView>().IsMine)
			{
				EventHandler.RegisterEvent<float, Vector3, Vector3, GameObject, Collider>(m_GameObject, "OnHealthDamage", OnDamage); 
				EventHandler.RegisterEvent(m_GameObject, "OnStunningFall", StunningFall);
				EventHandler.RegisterEvent(m_GameObject, "OnStunningComplete", StunningComplete);
			}
		}

		public override bool CanStartAbility()
		{
			return Character.Player.IsMonster() && base.CanStartAbility();
		}

		protected override void AbilityStarted()
		{
			base.AbilityStarted();

			// The monster and the regeneration upgrade are resolved on the first start only, so
			// stunningDuration, passed by ref, is upgraded once.
			if (!monster)
			{
				monster = MonsterManager.GetCharacterMonster(Character);
				Character.SkillController.UpgradeSkill(CharacterType.Monster, "regeneration", ref stunningDuration);
			}

			monsterForm.SetTransformation(true);

			// Re-arms Update so that StopStunning runs once for this stun.
			isStopStunning = false;

			StunningCounter = 0f;
			StunningEndTime = Time.time + stunningDuration;


			monster.StunAudioClipSet.PlayAudioClip(m_GameObject);

			itemController.DropAllAmmo();

			animator.SetBool("Stunning", true);
			animator.SetTrigger("StunningChange");

			PlayVibration();
		}

		public override void Update()
		{
			if (!Character.IsLocalPlayer)
			{
				return;
			}

			// Each press moves the end earlier by bonusTime. For example, a stun started at time
			// 100 with duration 10 and bonusTime 2 ends at 104 after three presses.
			if (RewiredController.GetButtonDown("SpeedUpStunning"))
			{
				StunningCounter += bonusTime;
				StunningEndTime -= bonusTime;
			}

			// The flag keeps StopStunning from running every frame after the end time.
			if (Time.time > StunningEndTime
				&& !isStopStunning)
			{
				StopStunning();
			}
		}

		bool isStopStunning;
		public void StopStunning()
		{
			// The flag is set before the early return, so a dead or animator-less character is not
			// retried either.
			isStopStunning = true;

			if (animator == null || IsDead)
			{
				return;
			}

			if (Character.IsLocalPlayer)
			{
				SceneSingleton<MonsterManager>.Instance.StopStunning();
				EventBus.Dispatch(new StunningChanged(false));
			}

			animator.SetInteger("DamageIndex", 0);
			animator.SetTrigger("StunningChange");
			animator.SetBool("Stunning", false);

			// Recovery always restores full health, whatever was taken.
			Character.Health.HealToMaxValue();

			monster.RegenerationAudioClipSet.Stop(m_GameObject);
			monster.ResurrectionAudioClipSet.PlayAudioClip(m_GameObject);
		}

		private void PlayVibration()
		{
			if (Character.IsLocalPlayer)
			{
				Singleton<GameManager>.Instance.VibrationManager.PlayMediumVibration();
			}
		}

		private void StunningFall()
		{
			// Called by the OnStunningFall event; marks that the fall has happened.
			IsFall = true;

			if (Character.IsLocalPlayer)
			{
				// After one second the local player gets the regeneration sound and
				// StunningChanged(true), unless IsDead was set in the meantime.
				SchedulerBase.Schedule(1f, () =>
				{
					if (!IsDead)
					{
						monster.RegenerationAudioClipSet.PlayAudioClip(m_GameObject, true);
						EventBus.Dispatch(new StunningChanged(true));
					}
				});
			}
		}

		private void StunningComplete()
		{
			// Clearing isStunned lets ShouldBeStunned trigger again on later damage; then the
			// player is unstunned and the ability ends.
			isStunned = false;
			Character.Player.Unstun();

			IsFall = false;
			StopAbility();
		}

		private void OnDamage(float amount, Vector3 position, Vector3 force, GameObject attacker, Collider hitCollider)
		{
			if (CanStartAbility()
				&& ShouldBeStunned())
			{
				// Set at once so further damage during the form switch does not start a second
				// coroutine.
				isStunned = true;

				if (GameModeObjectsManager.IsClassic)
				{
					SpawnedCharacter stunner = SceneSingleton<SpawnManager>.Instance.GetCharacter(attacker);
					Character.Player.Stun(stunner);
				}

				// Runs as a coroutine on the locomotion component so the start can wait for the
				// transformation.
				m_CharacterLocomotion.StartCoroutine(StartAbilityInMonsterForm(position, force, attacker));
			}
		}

		private IEnumerator StartAbilityInMonsterForm(Vector3 position, Vector3 force, GameObject attacker)
		{
			// A character not yet in monster form is switched first and given half a second before
			// the stun begins.
			if (!Character.Player.IsMonsterForm())
			{
				monsterForm.StartAbility();
				yield return new WaitForSeconds(0.5f);
			}

			base.StartAbility();

			if (GameModeObjectsManager.IsDeathmatch)
			{
				Character.Health.DieMonsterDelayed(position, force, attacker, 0f);
			}
		}

		private bool ShouldBeStunned()
        {
			// Within one point of the minimum counts as down. With MinValue 0, a Value of 1 or
			// less qualifies, unless a stun is already in progress.
			return
				Character.Health.HealthAttribute.Value <= Character.Health.HealthAttribute.MinValue + 1 &&
				!isStunned;
		}

		private void OnRespawn()
		{
			isStunned = false;
			IsFall = false;
			// Assigning false only clears the flag; the setter's side effects happen for true
			// alone.
			IsDead = false;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			// All four handlers are unregistered, including the three that Start registers only on
			// the owner.
			EventHandler.UnregisterEvent<float, Vector3, Vector3, GameObject, Collider>(m_GameObject, "OnHealthDamage", OnDamage);
			EventHandler.UnregisterEvent(m_GameObject, "OnStunningFall", StunningFall);
			EventHandler.UnregisterEvent(m_GameObject, "OnStunningComplete", StunningComplete);
			EventHandler.UnregisterEvent(m_GameObject, "OnRespawn", OnRespawn);
		}
	}
}

// Opsive UCC health, respawner and interactable stand-in — plain stand-in: health arithmetic over the attribute, with
// damage/heal/death/respawn events; a respawn places the character at a spawn point.
using System.Linq;
using Opsive.Shared.Events;
using Opsive.UltimateCharacterController.Audio;
using Opsive.UltimateCharacterController.Character;
using UnityEngine;

namespace Opsive.UltimateCharacterController.Traits
{
    public class Health : MonoBehaviour
    {
        [SerializeField] protected bool m_Invincible;
        [SerializeField] protected string m_HealthAttributeName = "Health";
        [SerializeField] protected AudioClipSet m_TakeDamageAudioClipSet = new AudioClipSet();
        [SerializeField] protected AudioClipSet m_HealAudioClipSet = new AudioClipSet();
        [SerializeField] protected AudioClipSet m_DeathAudioClipSet = new AudioClipSet();

        [System.NonSerialized] protected GameObject m_GameObject;
        [System.NonSerialized] protected Transform m_Transform;
        [System.NonSerialized] protected AttributeManager m_AttributeManager;
        [System.NonSerialized] protected Attribute m_HealthAttribute;

        public bool Invincible { get => m_Invincible; set => m_Invincible = value; }
        public string HealthAttributeName { get => m_HealthAttributeName; set => m_HealthAttributeName = value; }
        public AudioClipSet TakeDamageAudioClipSet { get => m_TakeDamageAudioClipSet; set => m_TakeDamageAudioClipSet = value; }
        public AudioClipSet HealAudioClipSet { get => m_HealAudioClipSet; set => m_HealAudioClipSet = value; }
        public float Value => m_HealthAttribute != null ? m_HealthAttribute.Value : 0;

        protected virtual void Awake()
        {
            m_GameObject = gameObject;
            m_Transform = transform;
            m_AttributeManager = GetComponent<AttributeManager>();
            m_HealthAttribute = m_AttributeManager?.GetAttribute(m_HealthAttributeName);
        }

        public bool IsAlive() => m_HealthAttribute == null || m_HealthAttribute.Value > m_HealthAttribute.MinValue;

        public void Damage(float amount) => Damage(amount, m_Transform.position, Vector3.zero, 0, null);

        public void Damage(float amount, Vector3 position, Vector3 direction, float forceMagnitude, GameObject attacker)
        {
            OnDamage(amount, position, direction, forceMagnitude, 1, 0, attacker, null, null);
        }

        public virtual void OnDamage(float amount, Vector3 position, Vector3 direction, float forceMagnitude, int frames, float radius, GameObject attacker, object attackerObject, Collider hitCollider)
        {
            if (m_Invincible || !IsAlive() || amount <= 0 || m_HealthAttribute == null)
            {
                return;
            }
            // Only the health attribute takes the damage here. This stub has no shield attribute,
            // unlike the library's Health, which can spend a shield before health.
            m_HealthAttribute.Value -= amount;
            var force = direction * forceMagnitude;
            EventHandler.ExecuteEvent(m_GameObject, "OnHealthDamage", amount, position, force, attacker, hitCollider);
            if (IsAlive())
            {
                m_TakeDamageAudioClipSet?.PlayAudioClip(m_GameObject);
            }
            else
            {
                Die(position, force, attacker);
            }
        }

        public virtual void Die(Vector3 position, Vector3 force, GameObject attacker)
        {
            m_DeathAudioClipSet?.PlayAudioClip(m_GameObject);
            EventHandler.ExecuteEvent(m_GameObject, "OnDeath", position, force, attacker);
        }

        public virtual bool Heal(float amount)
        {
            if (m_HealthAttribute == null || amount <= 0 || m_HealthAttribute.Value >= m_HealthAttribute.MaxValue)
            {
                return false;
            }
            m_HealthAttribute.Value += amount;
            m_HealAudioClipSet?.PlayAudioClip(m_GameObject);
            EventHandler.ExecuteEvent(m_GameObject, "OnHealthHeal", amount);
            return true;
        }
    }

    public class CharacterHealth : Health
    {
        [System.NonSerialized] protected UltimateCharacterLocomotion m_CharacterLocomotion;

        protected override void Awake()
        {
            base.Awake();
            m_CharacterLocomotion = m_GameObject.GetComponent<UltimateCharacterLocomotion>();
            EventHandler.RegisterEvent(m_GameObject, "OnRespawn", OnRespawn);
        }

        protected virtual void OnRespawn()
        {
            m_HealthAttribute?.ResetValue();
        }
    }

    public class Respawner : MonoBehaviour
    {
        public enum SpawnPositioningMode { None, SpawnPoint }

        public delegate bool Placement(ref Vector3 position, ref Quaternion rotation);

        // The spawn points' placement: the game keeps its own spawn point manager, which the host names here.
        public static Placement SpawnPointPlacement;

        [SerializeField] protected SpawnPositioningMode m_PositioningMode;
        [SerializeField] protected bool m_ScheduleRespawnOnDeath;
        [SerializeField] protected float m_MinRespawnTime = 2;
        [SerializeField] protected float m_MaxRespawnTime = 2;

        protected virtual void Awake()
        {
            EventHandler.RegisterEvent<Vector3, Vector3, GameObject>(gameObject, "OnDeath", OnDeath);
        }

        protected virtual void OnDestroy()
        {
            EventHandler.UnregisterEvent<Vector3, Vector3, GameObject>(gameObject, "OnDeath", OnDeath);
        }

        private void OnDeath(Vector3 position, Vector3 force, GameObject attacker)
        {
            if (m_ScheduleRespawnOnDeath)
            {
                Opsive.Shared.Game.SchedulerBase.Schedule(Random.Range(m_MinRespawnTime, m_MaxRespawnTime), Respawn);
            }
        }

        /// <summary>
        /// The owner's respawn: at a spawn point in that mode, told to the other clients through the network monitor.
        /// </summary>
        public void Respawn()
        {
            var position = transform.position;
            var rotation = transform.rotation;
            var change = m_PositioningMode == SpawnPositioningMode.SpawnPoint && SpawnPointPlacement != null && SpawnPointPlacement(ref position, ref rotation);
            Respawn(position, rotation, change);
            GetComponent<Opsive.UltimateCharacterController.Networking.Traits.INetworkRespawnerMonitor>()?.Respawn(position, rotation, change);
        }

        public virtual void Respawn(Vector3 position, Quaternion rotation, bool transformChange)
        {
            if (transformChange)
            {
                transform.position = position;
                transform.rotation = rotation;
            }
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            EventHandler.ExecuteEvent(gameObject, "OnRespawn");
        }
    }

    public interface IInteractableTarget
    {
        bool CanInteract(GameObject character);
        void Interact(GameObject character);
    }

    public class Interactable : MonoBehaviour
    {
        [SerializeField] protected MonoBehaviour[] m_Targets = new MonoBehaviour[0];

        [System.NonSerialized] private bool checking;

        public MonoBehaviour[] Targets { get => m_Targets; set => m_Targets = value; }

        protected virtual void Awake()
        {
            // With no targets wired, the interactable targets of its own object are used.
            if (m_Targets == null || m_Targets.Length == 0)
            {
                m_Targets = GetComponents<IInteractableTarget>().OfType<MonoBehaviour>().ToArray();
            }
        }

        public virtual bool CanInteract(GameObject character)
        {
            // An interactable that is its own target with no check of its own (its CanInteract is this one) can't be
            // interacted with: the check it would start again answers no.
            if (checking)
            {
                return false;
            }
            if (m_Targets.Length == 0)
            {
                Awake();
            }
            checking = true;
            try
            {
                return m_Targets.All(target => target is not IInteractableTarget interactable || interactable.CanInteract(character));
            }
            finally
            {
                checking = false;
            }
        }

        public virtual void Interact(GameObject character)
        {
            if (m_Targets.Length == 0)
            {
                Awake();
            }
            foreach (var target in m_Targets)
            {
                (target as IInteractableTarget)?.Interact(character);
            }
        }
    }
}
